using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using com.ibm.ws.xs.xio.protobuf;
using System.Diagnostics;
using Google.ProtocolBuffers;
using System.Reflection;
using IBM.VeltaNor.Caching.Map;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using IBM.VeltaNor.Caching;

namespace IBM.Ws.Caching.Xio
{

    /**
     * Contains methods to convert Exceptions to and from serializable IDLs
     */
    internal class XIOExceptionConverter
    {

        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.Xio", "XIOExceptionConverter");

        /** A process-global and monotonically increasing counter that 
	     * counts all the exceptions ever created.  Note that this data is
	     * never null and is always be set consistently to the time that 
	     * the corresponding Exception was created.  This data is unique
	     * across all XIO processes since we seed this int with the time
	     * this server was booted. */
        public static AtomicInteger exceptionCount = new AtomicInteger();


        private static System.Type[] STANDARD_CONSTRUCTOR_ARGS = new Type[] { typeof(Boolean) };

        /** Holds the bidirectional mapping between IDL exception types
        * and Java types */
        static BidirectionalTranslationTable<ExceptionMessage.Types.ExceptionType, System.Type> table = new BidirectionalTranslationTable<ExceptionMessage.Types.ExceptionType, Type>(true);

        private static readonly HashSet<ExceptionMessage.Types.ExceptionType> specialTypes = new HashSet<ExceptionMessage.Types.ExceptionType>();


        /** A map containing all the namespaces or packages containing public .NET class used on the client.  This map is
         *  used to look in known namespaces when we mapping names of server-side
         *  Java exceptions to .NET Exceptions. */
        private static readonly Dictionary<string, Object> dotNetClientPublicNamespace = new Dictionary<string, Object>();

        /** A map contaning the name of special .NET exception classes to be used for XIO server expceptions. */
        private static readonly Dictionary<string, string> dotNetSpecialExceptionClassMap = new Dictionary<string, string>();



        /// <summary>
        /// Builds every lookup table once per process. Any failure here throws InternalException,
        /// which leaves the type unusable, so each table entry must stay consistent with the enum.
        /// </summary>
        static XIOExceptionConverter()
        {

            // Setup the stock XIO exception translation mappings (see PDT Java XIOExceptionConverter code )
            table.putDefault(ExceptionMessage.Types.ExceptionType.UNDEFINED, typeof(ObjectGridXIOException));
            table.put(ExceptionMessage.Types.ExceptionType.ALREADY_BOUND, typeof(AlreadyBoundException));
            table.put(ExceptionMessage.Types.ExceptionType.INVALID_XIO_REF, typeof(InvalidXIORefException));
            table.put(ExceptionMessage.Types.ExceptionType.ACTOR_NOT_FOUND, typeof(ActorNotFoundException));
            table.put(ExceptionMessage.Types.ExceptionType.ALREADY_REGISTERED, typeof(AlreadyRegisteredException));
            table.put(ExceptionMessage.Types.ExceptionType.DUPLICATE_NAME, typeof(DuplicateNameException));
            table.put(ExceptionMessage.Types.ExceptionType.FUTURE_INTERRUPTED, typeof(FutureInterruptedException));
            table.put(ExceptionMessage.Types.ExceptionType.MESSAGE_TIME_OUT, typeof(MessageTimeOutException));
            table.put(ExceptionMessage.Types.ExceptionType.NO_MESSAGE_SUPPLIED, typeof(NoMessageSuppliedException));
            table.put(ExceptionMessage.Types.ExceptionType.UNKNOWN_MESSAGE_TYPE, typeof(UnknownMessageTypeException));
            table.put(ExceptionMessage.Types.ExceptionType.ENDPOINT_NOT_FOUND, typeof(EndpointNotFoundException));
            table.put(ExceptionMessage.Types.ExceptionType.CONNECTION_REFUSED, typeof(ConnectionRefusedException));
            table.put(ExceptionMessage.Types.ExceptionType.TRANSIENT, typeof(TransportException.Transient));
            table.put(ExceptionMessage.Types.ExceptionType.INTERNAL, typeof(TransportException.Internal));
            table.put(ExceptionMessage.Types.ExceptionType.BAD_OPERATION, typeof(TransportException.BadOperation));
            table.put(ExceptionMessage.Types.ExceptionType.BAD_PARAM, typeof(TransportException.BadParam));
            table.put(ExceptionMessage.Types.ExceptionType.MARSHAL, typeof(TransportException.Marshal));
            table.put(ExceptionMessage.Types.ExceptionType.NO_PERMISSION, typeof(TransportException.NoPermission));
            table.put(ExceptionMessage.Types.ExceptionType.NO_RESPONSE, typeof(TransportException.NoResponse));
            table.put(ExceptionMessage.Types.ExceptionType.OBJ_ADAPTER, typeof(TransportException.ObjectAdapter));
            table.put(ExceptionMessage.Types.ExceptionType.OBJECT_NOT_EXIST, typeof(TransportException.ObjectNotExist));
            table.put(ExceptionMessage.Types.ExceptionType.COMM_FAILURE, typeof(TransportException.CommFailure));

            table.put(ExceptionMessage.Types.ExceptionType.TRANSACTION_EXCEPTION, typeof(TransactionException));
            // Special types skip the constructor check below and the generic construction path.
            // constructException builds them with their own argument lists.
            specialTypes.Add(ExceptionMessage.Types.ExceptionType.TRANSACTION_EXCEPTION);
            table.put(ExceptionMessage.Types.ExceptionType.OPTIMISTIC_COLLISION, typeof(OptimisticCollisionException));
            specialTypes.Add(ExceptionMessage.Types.ExceptionType.OPTIMISTIC_COLLISION);
            table.put(ExceptionMessage.Types.ExceptionType.AVAILABILITY_EXCEPTION, typeof(AvailabilityException));
            specialTypes.Add(ExceptionMessage.Types.ExceptionType.AVAILABILITY_EXCEPTION);

            // XA_EXCEPTION shares ObjectGridXIOException with the UNDEFINED default. It is also
            // listed as special, so constructException does not build it through the generic table
            // path.
            table.put(ExceptionMessage.Types.ExceptionType.XA_EXCEPTION, typeof(ObjectGridXIOException));
            specialTypes.Add(ExceptionMessage.Types.ExceptionType.XA_EXCEPTION);

            // Every ExceptionType enum name must have a mapping, UNDEFINED included through
            // putDefault. Adding an enum value without a table entry makes type initialization
            // fail.
            if (table.size() != Enum.GetNames(typeof(ExceptionMessage.Types.ExceptionType)).Length)
            {
                throw new InternalException("XIOExceptionConverter: Missing exception types in mapping table.  table size = " + table.size() + " enumeration size = " + Enum.GetNames(typeof(ExceptionMessage.Types.ExceptionType)).Length);
            }

            var enumSet = table.keys();
            foreach (ExceptionMessage.Types.ExceptionType eType in enumSet)
            {
                try
                {
                    // Checks that each ordinary mapped type can be looked up with a single Boolean
                    // constructor. That is the signature the generic path in constructException
                    // invokes.
                    if (!specialTypes.Contains(eType))
                    {
                        System.Type eClass = table.get(eType);
                        // Generate UnknownException if the runtime class cannot be found
                        eClass.GetConstructor(STANDARD_CONSTRUCTOR_ARGS);
                    }
                }
                catch (Exception e)
                {
                    throw new InternalException("XIOExceptionConverter: " + e);
                }
            }

            // NOTE: not needed for EE 1.6.0 GA, because we limit the known .NET exceptions to what we know
            //       is supported on the cloud server side, but maybe in the future.

            // Find all the public namespaces used in the the .NET client API
            Assembly assemblyCache = System.Reflection.Assembly.GetExecutingAssembly();
            // Collects every namespace of public types under IBM.VeltaNor.Caching.
            // MakeDotNetClassName uses these namespaces to look for a .NET exception with the same
            // simple name as a server class.
            Type[] types = assemblyCache.GetTypes();
            for (int i = 0; i < types.Length; i++)
            {
                String className = types[i].FullName;
                int lastDot = className.LastIndexOf('.');
                // Types with no namespace have nothing to record, so they are traced and skipped.
                if (lastDot == -1)
                {
                    if (LOGGER.IsTraceEnabled)
                    {
                        LOGGER.Trace("XIOExceptionConverter init: class name without a namespace: " + className);
                    }
                    continue;
                }
                String packageName = className.Substring(0, lastDot);
                // Contains rather than StartsWith also matches nested namespaces. The ContainsKey
                // check keeps Add from throwing on a duplicate namespace.
                if ( types[i].IsPublic && 
                    packageName.Contains("IBM.VeltaNor.Caching") &&                       // C# namespace is "IBM.VeltaNor.Caching" (see Java package "com.ibm.veltanor.objectgrid")
                     !dotNetClientPublicNamespace.ContainsKey(packageName))
                {
                    dotNetClientPublicNamespace.Add(packageName, null);
                    if (LOGGER.IsDebugEnabled)
                    {
                        LOGGER.Debug("XIOExceptionConverter init: public namespace found: " + packageName);
                    }
                }
            }



            // dotNetSpecialExceptionClassMap adds {Java exception classname, .NET exception classname} 
            // pairs to handle complex Java SE and VeltaNor exceptions thrown on the server.
            // Any other Java exceptions that may be thrown on the Cloud server will be first checked to see
            // if they have a .NET equivalent, in a known publc namespace, and if that fails then they get an 
            // 'UnknownException'
            dotNetSpecialExceptionClassMap.Add("com.ibm.veltanor.objectgrid.KeyNotFoundException", typeof(IBM.VeltaNor.Caching.Map.CacheKeyNotFoundException).FullName);
            // Keys are server class names exactly as received. Both the qualified and the
            // unqualified AuthenticationException map to the same .NET type, so either form
            // resolves.
            dotNetSpecialExceptionClassMap.Add("com.ibm.veltanor.objectgrid.security.ObjectGridSecurityException", typeof(IBM.VeltaNor.Caching.Security.GridSecurityException).FullName);
            dotNetSpecialExceptionClassMap.Add("javax.security.sasl.AuthenticationException", typeof(IBM.VeltaNor.Caching.Security.GridSecurityException).FullName);
            dotNetSpecialExceptionClassMap.Add("AuthenticationException", typeof(IBM.VeltaNor.Caching.Security.GridSecurityException).FullName);

        }

        /**
            * Converts an Exception to a IDL-serializable ExceptionMessage
            * 
            * If the specified exception has a (non-null) cause that is also an 
            * Exception, then that cause is recursively converted to a ExceptionMessage
            * and included as the cause of the resulting ExceptionMessage.
            * 
            * Only certain 'serialization relevant' fields of the XIO exceptions are converted
            * to the ExceptionMessage - so not all of the Exception data is captured in this
            * ExceptionMessage.  If there is other data beyond the basic Exception data, then
            * (for instance) there will be an augmenting visitor used to completely represent
            * other Exception data and all the missing data would be put into another class with
            * new fields added to the IDL in order to transfer best effort.
            * 
            * @param e The Exception to convert to an ExceptionMessage
            * @return The resulting ExceptionMessage
            */
        public static ExceptionMessage ConvertExceptionToExceptionMessage(Exception e)
        {
            if (LOGGER.IsEntryEnabled)
            {
                LOGGER.Entry("ConvertExceptionToExceptionMessage {0}",e);
            }
            ExceptionMessage.Builder eBldr = ExceptionMessage.CreateBuilder();
            // No augment visitor is passed here, so only the base fields are written. The whole
            // InnerException chain is still included.
            mergeExceptionChainToBuilder(eBldr, e, null);
            ExceptionMessage em = eBldr.Build();
            if (LOGGER.IsExitEnabled)
            {
                LOGGER.Exit("ConvertExceptionToExceptionMessage {0}",em);
            }
            return em;
        }

        /**
         * Converts ExceptionMessage to the Java Exception
         * 
         * @param em The ExceptionMessage to convert
         * @return An instance of the Exception that corresponds to the specified
         * ExceptionMessage
         */
        public static Exception ConvertExceptionMessageToException(ExceptionMessage em)
        {
            if (LOGGER.IsEntryEnabled)
            {
                LOGGER.Entry("ConvertExceptionMessageToException: " + em);
            }
            // Each CausedBy is converted first, so the innermost cause exists before the exception
            // that wraps it.
            Exception e = convertExceptionMessageToExceptionRecursive(em);
            if (LOGGER.IsExitEnabled)
            {
                LOGGER.Exit("ConvertExceptionMessageToException: " + e);
            }
            return e;
        }

        /**
         * *recursive payload* of the ConvertExceptionMessageToException() method 
         * 
         * @param em
         * @return
         * @throws Exception
         */
        private static Exception convertExceptionMessageToExceptionRecursive(ExceptionMessage em)
        {
            Exception cause = null;
            // Recursion goes through the public entry point, so every nested level is also logged
            // on entry and exit.
            if (em.HasCausedBy)
            {
                cause = ConvertExceptionMessageToException(em.CausedBy);
            }

            ExceptionMessage.Types.ExceptionType exceptionType = em.ExceptionType;
            Exception result = constructException(em, cause);

            // Copies the XIO identity fields back onto the rebuilt exception. These only apply
            // when the result really is an ObjectGridXIOException or a subclass.
            if (result is ObjectGridXIOException)
            {
                ObjectGridXIOException ogX = (ObjectGridXIOException)result;
                // The guard tests HasExceptionId but reads EndpointId. An unset bytes field would
                // be read as its default value.
                if (em.HasExceptionId)
                {
                    ogX.setOriginatingEndpointId(em.EndpointId.ToByteArray());
                }
                if (em.HasCausedByEndpointId)
                {
                    ogX.setCausedByEndpointId(em.CausedByEndpointId.ToByteArray());
                }
                if (ogX is InvalidXIORefException)
                {
                    if (em.HasTargetActor)
                    {
                        ((InvalidXIORefException)ogX).setDestinationXIORef(em.TargetActor);
                    }
                }
                if (em.HasCausedByMessageId)
                {
                    ogX.setCausedByMessageId(em.CausedByMessageId);
                }
                // ExceptionId is assigned without a presence check, so an absent id arrives as the
                // message default.
                ogX.setExceptionId(em.ExceptionId);
                if (ogX is TransportException)
                {
                    TransportException tX = (TransportException)ogX;
                    tX.setCompleted(em.Completed);
                    tX.setMinorCode(em.MinorCode);
                }
            }
            else if (exceptionType == ExceptionMessage.Types.ExceptionType.TRANSACTION_EXCEPTION ||
                    exceptionType == ExceptionMessage.Types.ExceptionType.OPTIMISTIC_COLLISION)
            {

                // Not need to do anything related to LogicalExceptionChain
            }
            else if (exceptionType == ExceptionMessage.Types.ExceptionType.AVAILABILITY_EXCEPTION)
            {
                // Translate server availabilty state to client availability state.
                AvailabilityState newState = AvailabilityState.UNKNOWN;
                // Wire values 0 to 3 map to OFFLINE, PRELOAD, ONLINE and QUIESCE. Any other value,
                // such as a state added on the server later, becomes UNKNOWN rather than failing.
                switch (em.AvailabilityState)
                                    {
                    case 0: //AvailabilityStateMessage.AvailabilityStateMessage_OFFLINE:
                        newState = AvailabilityState.OFFLINE;
                        break;

                    case 1: //AvailabilityStateMessage.AvailabilityStateMessage_PRELOAD:
                        newState = AvailabilityState.PRELOAD;
                        break;

                    case 2: //AvailabilityStateMessage.AvailabilityStateMessage_ONLINE:
                        newState = AvailabilityState.ONLINE;
                        break;

                    case 3: //AvailabilityStateMessage.AvailabilityStateMessage_QUIESCE:
                        newState = AvailabilityState.QUIESCE;
                        break;

                    default:
                        newState = AvailabilityState.UNKNOWN;
                        break;

                    }
                ((AvailabilityException)result).NewAvailabilityState = newState;
            }
            return result;
        }


        /**
         * Determines the ExceptionType for any specified exception instance
         * based upon the contents of the exception mapping table, Exception
         * class hierarchy, and the set of special handling Exceptions.
         * 
         * @param e The Exception to determine the ExceptionType for, null
         * is allowed and equates to UNDEFINED. Exceptions that do not have
         * an exact or ancestor class mapping to the exception table are uncommon 
         * and logged as warnings.
         * @return The corresponding ExceptionType
         */
        public static ExceptionMessage.Types.ExceptionType GetExceptionTypeForException(Exception e)
        {
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("GetExceptionTypeForException: " + (e == null ? "null" : e.GetType().Name));
            }
            if (e == null)
            {
                return ExceptionMessage.Types.ExceptionType.UNDEFINED;
            }
            // Looks up the exact runtime type in the inverse table. Unmapped types are resolved by
            // the table's own default behaviour.
            return table.getInverse(e.GetType());
        }




        /** Makes a new exception using the data in the IDL message */
        // Changed the access from private to default such that
        // ExceptionMessageVisitors can call it to construct exceptions from
        // the augmentation data stored in a generic visitor
        /**
        * Constructs the Exception from the IDL ExceptionMessage
        * 
        * This recursive method is called to construct new exceptions from
        * a ExceptionMessage
        * 
        * @param em The exception message to build from
        * @param cause The exception cause
        * @return An Exception set with the information from the exception
        * message and with the Exception type matching the ExceptionMessage
        * type indicated in the message. 
        */
        public static Exception constructException(ExceptionMessage em, Exception cause)
        {
            ExceptionMessage.Types.ExceptionType exceptionType = em.ExceptionType;
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("constructException: " + exceptionType + " em.msg=" + em.ExceptionMessage_ + " cause=" + cause);
            }
            try
            {
                // Ordinary mapped types are created through their Boolean constructor, passing
                // false. No message or cause is given to the new exception.
                if (table.containsKey(exceptionType) && !specialTypes.Contains(exceptionType))
                {
                    System.Type exceptionClass = table.get(exceptionType);
                    Exception result = null;
                    // Unreachable while XA_EXCEPTION is in specialTypes, because the outer
                    // condition already excludes it.
                    if (exceptionType.Equals(ExceptionMessage.Types.ExceptionType.XA_EXCEPTION))
                    {
                        // XA exceptions are only used between Containers.
                        result = (Exception)Activator.CreateInstance(exceptionClass, new Object[] { em.ExceptionMessage_, false });
                    }
                    else
                    {
                        result = (Exception)Activator.CreateInstance(exceptionClass, new object[]{false});
                    }
                    return result;
                }
                else
                {

                    Exception result = null;
                    if (exceptionType == ExceptionMessage.Types.ExceptionType.TRANSACTION_EXCEPTION)
                    {
                        System.Type[] cnstrArgTypes = new Type[]{typeof(String), typeof(System.Exception), typeof(Boolean)};
                        System.Object[] cnstrArgs = new Object[]{em.ExceptionMessage_, cause, em.Completed};
                        result = tryConstructStackless(typeof(TransactionException), em, cause,
                        cnstrArgTypes, cnstrArgs);
                    }
                    else if (exceptionType == ExceptionMessage.Types.ExceptionType.OPTIMISTIC_COLLISION)
                    {
                        System.Type[] cnstrArgTypes = new System.Type[]{
                            typeof(String), typeof(String), typeof(String),typeof(Object)};
                        Object[] cnstrArgs = new Object[]{em.ExceptionMessage_, em.ObjectGridName,
                            em.MapName, null};
                        // One key is passed as a single object at index 3. With several keys,
                        // the keys are passed together as one array at index 3.
                        if (em.KeyCount > 0)
                        {
                            System.Collections.IList keyList = new System.Collections.ArrayList();
                            for (int i = 0; i < em.KeyCount; i++)
                            {
                                ByteString abKey = em.GetKey(i);
                                keyList.Add(abKey);
                            }
                            if (keyList.Count == 1)
                            {
                                cnstrArgs[3] = keyList[0];
                            }
                            else
                            {
                                // Example: two keys are passed together as one array in slot 3.
                                cnstrArgs[3] = ((System.Collections.ArrayList)keyList).ToArray();
                            }
                        }
                        result = tryConstructStackless(typeof(OptimisticCollisionException), em, cause,
    cnstrArgTypes, cnstrArgs);
                    }
                    else if (exceptionType == ExceptionMessage.Types.ExceptionType.AVAILABILITY_EXCEPTION)
                    {
                        System.Type[] cnstrArgTypes = new System.Type[]{typeof(String), typeof(System.Exception)};
                        Object[] cnstrArgs = new Object[]{em.ExceptionMessage_, cause};
                        result = tryConstructStackless(typeof(AvailabilityException), em, cause,
                            cnstrArgTypes, cnstrArgs);
                    }
                    else if (em.HasClassName)
                    {
                        // We do qualification based on class names from the earlier client side scanning
                        // for public .NET namespaces used in the client API.
                        string dotNetClassName = MakeDotNetClassName(em.ClassName);
                        if (dotNetClassName != null)
                        {

                            // Constructors are tried in order: (string, Exception), then (string),
                            // then (Exception). The first that succeeds wins, so the message and
                            // cause are kept whenever the type allows it.
                            result = tryConstructStacklessWithBoth(dotNetClassName, em, cause);
                            if (result == null)
                            {
                                result = tryConstructStacklessWithMessage(dotNetClassName, em, cause);
                            }
                            if (result == null)
                            {
                                result = tryConstructStacklessWithException(dotNetClassName, em, cause);
                            }
                        }
                    }
                    // A null result means either no .NET type was found or none of the
                    // constructors worked. Either way the server class name is preserved in
                    // UnknownException.
                    if (result != null)
                    {

                        if (LOGGER.IsDebugEnabled)
                        {
                            LOGGER.Debug("constructException: returning " + result.GetType().FullName + " t.msg=" + result.Message + "causedby=" + result.InnerException);
                        }
                        return result;
                    }
                    else
                    {
                        // The client side namespace caching determined this is NOT a .NET exception type, so we need
                        // to turn the Java exception message into an .NET Exception message...  
                        result = new UnknownException(em.ExceptionMessage_, em.ClassName, cause);
                        if (LOGGER.IsDebugEnabled)
                        {
                            LOGGER.Debug("constructException: returning " + result.GetType().FullName + " t.msg=" + result.Message + "causedby=" + result.InnerException);
                        }
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                Exception result = new ObjectGridXIOException(em.ExceptionMessage_, e);
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("constructException: caught exception during contruction; returning " + result.GetType().FullName + " t.msg=" + result.Message + "causedby=" + result.InnerException);
                }
                return result;
            }
        }

        /***
         * Recursively merges the specified exception and all causes onto a ExceptionMessage
         * Builder
         * 
         * @param eBldr
         * @param e
         * @param augment
         */
        public static void mergeExceptionChainToBuilder(ExceptionMessage.Builder eBldr, Exception e, Action<ExceptionMessage.Builder, Exception> augment)
        {
            ExceptionMessage.Builder cBldr = null;
            // Causes are built depth-first into their own builders and attached after this level's
            // fields are set. A very deep InnerException chain recurses once per link.
            if (e.InnerException != null)
            {
                cBldr = ExceptionMessage.CreateBuilder();
                mergeExceptionChainToBuilder(cBldr, e.InnerException, augment);
            }
            // Only the simple type name is sent, not the namespace. The receiver resolves it
            // through its own namespace scan or the special name map.
            eBldr.ClassName = e.GetType().Name;

            // Get the exception class
            eBldr.ExceptionType = GetExceptionTypeForException(e);
            // Seems to work for either Java or .NET...
            String message = e.Message;
            if (message != null)
            {
                // The message is prefixed with the type name. Example: "TimeoutException:late".
                eBldr.ExceptionMessage_ = e.GetType().Name + ":" + message;
            }
            else
            {
                eBldr.ExceptionMessage_ = e.GetType().Name;
            }

            if (cBldr != null)
            {
                eBldr.SetCausedBy(cBldr);
            }

            // XIO exceptions keep their original id and endpoint. Every other exception gets a new
            // process-wide id and the local endpoint.
            if (e is ObjectGridXIOException)
            {
                ObjectGridXIOException ogx = (ObjectGridXIOException)e;
                eBldr.SetExceptionId(ogx.getExceptionId());

                var bytes = ogx.getOriginatingEndpointId();
                if (bytes != null)
                {
                    eBldr.SetEndpointId(ByteString.CopyFrom(bytes));
                }

                bytes = ogx.getCausedByEndpointId();
                if (bytes != null)
                {
                    eBldr.SetCausedByEndpointId(ByteString.CopyFrom(bytes));
                }

                var id = ogx.getCausedByMessageId();
                // -1 means no caused-by message id, so the field is left unset.
                if (id != -1)
                {
                    eBldr.SetCausedByMessageId(id);
                }

                if (ogx is InvalidXIORefException)
                {
                    InvalidXIORefException ogIXR = (InvalidXIORefException)ogx;
                    if (ogIXR.getDestinationXIORef() != null)
                    {
                        eBldr.SetTargetActor(ogIXR.getDestinationXIORef());
                    }
                }
                else if (ogx is TransportException)
                {
                    TransportException ogTx = (TransportException)ogx;
                    eBldr.SetMinorCode(ogTx.getMinorCode());
                    eBldr.SetCompleted(ogTx.isCompleted());
                }
            }
            else
            {
                // GetAndIncrement gives each converted exception its own id within this process.
                eBldr.SetExceptionId(exceptionCount.GetAndIncrement());
                eBldr.SetEndpointId(XIORegistry.GetLocalEndPointID());
            }

            if (e is OptimisticCollisionException)
            {
                eBldr.ObjectGridName = ((OptimisticCollisionException)e).getGridName();
                eBldr.MapName = ((OptimisticCollisionException)e).getMapName();
            }
            else if (e is TransactionException)
            {
                eBldr.Completed = ((TransactionException)e).wasTransactionRolledBack();
            }
            else if (e is AvailabilityException)
            {
                eBldr.SetAvailabilityState((int)((AvailabilityException)e).NewAvailabilityState);
            }

            // The visitor runs last, so it can override any field set above. It is applied at
            // every level of the chain.
            if (augment != null)
            {
                augment(eBldr, e);
            }
        }

        //  We are restoring 'dynamic' server-side name qualification to be more compatible with the
        //  Java XIO Exception Hiearchy on the .NET client, which is important for CN impersonation
        /**
	     * Attempts to construct a runtime equivalent of a Java Exception type as indicated in the
	     * specified ExceptionMessage, using the specified class name in the ExceptionMessage, and being optionally augmented
	     * by its parent cause as well as its message.
	     * 
	     * The class name here is a .NET class name (with a .NET package prefix).
	     * 
	     * @param className The class name of the .NET Exception, includes the .NET package prefix
	     * @param servEx The ExceptionMessage container for the information to create the
	     * .NET Exception instance from
	     * @param cause The Exception cause to pass to the .NET exception's constructor
	     * @return an XIO .NET Exception instance matching the class name in the ExceptionMessage
	     * (except in the case of UnknownException, which would match a Java Exception class).
	     */
        private static Exception tryConstructStacklessWithMessage(String className, ExceptionMessage servEx, Exception cause)
        {
            System.Type[] constructorArgTypes = new Type[] { typeof(String) };
            Object[] constructorArgs = new Object[] { servEx.ExceptionMessage_ };

            // Type.GetType with a name that has no assembly qualifier only searches the calling
            // assembly and mscorlib.
            System.Type classType = System.Type.GetType(className);
            if (classType == null)
            {
                return null;
            }

            Exception tX = tryConstructStackless(classType, servEx, cause, constructorArgTypes,
                    constructorArgs);
            return tX;
        }
        private static Exception tryConstructStacklessWithException(String className, ExceptionMessage servEx, Exception cause)
        {
            System.Type[] constructorArgTypes = new Type[] { typeof(Exception) };
            Object[] constructorArgs = new Object[] { cause };

            System.Type classType = System.Type.GetType(className);
            if (classType == null)
            {
                return null;
            }

            Exception tX = tryConstructStackless(classType, servEx, cause, constructorArgTypes,
                    constructorArgs);
            return tX;
        }
        private static Exception tryConstructStacklessWithBoth(String className, ExceptionMessage servEx, Exception cause)
        {
            System.Type[] constructorArgTypes = new Type[] { typeof(String), typeof(Exception) };
            Object[] constructorArgs = new Object[] { servEx.ExceptionMessage_, cause };

            System.Type classType = System.Type.GetType(className);
            if (classType == null)
            {
                return null;
            }

            return tryConstructStackless(classType, servEx, cause, constructorArgTypes,
                    constructorArgs);
        }

        /**
         * Core routine that actually executes the exception contructor method supplied by the specific
         * type of exception construction by the parent and cause causing this to be called.
         * @param classType
         * @param servEx
         * @param cause
         * @param args
         * @param constructorArgs
         * @return
         */
        private static Exception tryConstructStackless(System.Type classType, ExceptionMessage servEx,
            Exception cause, System.Type[] args, Object[] constructorArgs)
        {
            Exception tX = null;
            // Abstract types and non-Exception types are rejected before any construction is
            // attempted, so the caller moves on to its next fallback.
            if (!IsExceptionType(classType))
            {
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("tryConstructStackless: " + classType.FullName + " is not an Exception type");
                }
                return null;
            }
            try
            {
                // CreateInstance matches a constructor from the runtime types of the arguments. A
                // null argument, such as a missing cause, can match more than one overload. Any
                // failure returns null.
                tX = (Exception)Activator.CreateInstance(classType, constructorArgs);
                return tX;
            }
            catch (Exception e)
            {
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("tryConstructStackless: CreateInstance(" + classType.Name + ")  with arg types " + Modify.ToString(args)
                            + " and constructor args " + Modify.ToString(constructorArgs) + " failed.  " + e);
                }
                return null;
            }
        }

        private static bool IsExceptionType(System.Type classType)
        {
            return classType != null && !classType.IsAbstract && typeof(Exception).IsAssignableFrom(classType);
        }

        /**
         * Makes the appropriate .NET Class name fomr the input class name, in the following order:
         * 1. Looks to see if the full class name with .NET package prefix is an actal .NET Exception type
         *    in the .NET runtime loaded on the .NET client side.
         * 2. Looks for 'special' Java exceptions that won't have a matching standard .NET Exception
         *  class name, and returns their specificaded .NET Exception classes...   
         * 3. Map the java .NET package name to a .NET known IBM or System namespaces, and tests for
         *    the existance in .NET of that .NET exception class (with the known .NET package prefix).
         * 
         * @param className The full Java class name from the ServerEX message, may be a special Java or publich
         *  IBM VeltaNor or Java exception.
         * @return .NET class name with a .NET known namespace (i.e. 'IBM.DataGrid.util.mapquorumnak.XIODataGridSecurityException;) if 
         *  one is found, or null if none
         */
        private static String MakeDotNetClassName(String className)
        {

            String dotNetClassName = null;
            String unqualifiedJavaClassName = null;
            if (LOGGER.IsEntryEnabled)
            {
                LOGGER.Entry("MakeDotNetClassName: {0}", className);
            }

             // check if we have this exception cached...
            System.Type result = System.Type.GetType(className);
            // A name that already resolves to a concrete Exception type in this assembly or
            // mscorlib is used unchanged. The special map is only checked after that.
            if (IsExceptionType(result))
            {
                dotNetClassName = className;
            } 
            // Check the special exception class name mappings, which might remove 'Java' specific exception class
            // names, for instance.           
            else if (! SpecialDotNetExceptionClassNameMapping(className, out dotNetClassName))
            {
                // Strip off the 'package-like' prefix of the .NET and Java class names for details, leaving the
                // the unqualified class name, which is the common element between .NET and Java
                int qualifierIndex = className.LastIndexOf('.');
                if (qualifierIndex == -1)
                {
                    if (LOGGER.IsDebugEnabled)
                    {
                        LOGGER.Debug("MakeDotNetClassName: Class name '" + className + "'  has no class package or namespace prefix");
                    }
                    unqualifiedJavaClassName = className;
                }
                else
                {
                    unqualifiedJavaClassName = className.Substring(qualifierIndex + 1);
                }

                // Scan through all the public .NET namepaces, appending the Java unqualifed class name to each to see if we
                // find a .NET exception class...
                for (var it = dotNetClientPublicNamespace.Keys.GetEnumerator(); it.MoveNext(); )
                {
                    String namespaceToTest = it.Current + "." + unqualifiedJavaClassName;
                    result = System.Type.GetType(namespaceToTest);
                    if (IsExceptionType(result))
                    {
                        dotNetClassName = namespaceToTest;
                        if (LOGGER.IsDebugEnabled)
                        {
                            LOGGER.Debug("MakeDotNetClassName: Class name '" + className + " has matching .NET class '" 
                               + dotNetClassName + "'");
                        }
                        break;

                    }
                }
                if (dotNetClassName == null)
                {
                    if (LOGGER.IsDebugEnabled)
                    {
                        LOGGER.Debug("MakeDotNetClassName: Class name '" + className + "' had no matching .NET namespace based class; using UnknownException");
                    }
                }
            }

            if (LOGGER.IsExitEnabled)
            {
                LOGGER.Exit("MakeDotNetClassName: {0}", dotNetClassName);
            }

            return dotNetClassName;

        }

        /**
         * Returns the .NET fully qualified class name associated to the specified class name,
         * assuming the input class name represents a known 'special' XIO or other Java
         * exception.
         * 
         * @param inputClassName Unqualified or qualified (with .NET namespace), of a known Java or XIO exception,
         *  e.g. 'com.ibm.veltanor.objectgrid.KeyNotFoundException','AuthenticationException' etc
         *  
         * @param outputClassName Fully qualified .NET class name
         * 
         * @return false if the there is no special exception, true if there is a special mapping
         */
        private static bool SpecialDotNetExceptionClassNameMapping(String inputClassName, out String outputClassName)
        {

            // Exact, case-sensitive lookup. The out value is null when there is no mapping.
            return dotNetSpecialExceptionClassMap.TryGetValue(inputClassName, out outputClassName);
        }


    }

}
