/*
 * Maps the transport-neutral ServerExceptionFactory exception kinds onto TransportException
 * subtypes, builds those exceptions, and reads or writes their completed flag and minor code. A
 * static table, filled once by the static constructor, pairs each kind with its exception type;
 * createException uses it to construct by reflection and isException to compare exact types. The
 * remaining predicates classify exceptions by type and, for the bad-operation check, also by
 * message text.
 */
using System;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    class XIOExceptionFactory : ServerExceptionFactory
    {
        /// <summary>
        /// Shared by all instances; only the static constructor writes to it.
        /// </summary>
        private static BidirectionalTranslationTable<ServerExceptionFactory.ExceptionType, Type> table = new BidirectionalTranslationTable<ServerExceptionFactory.ExceptionType, Type>();
        
        static XIOExceptionFactory()
        {
            table.put(ServerExceptionFactory.ExceptionType.INTERNAL, typeof(TransportException.Internal));
            table.put(ServerExceptionFactory.ExceptionType.TRANSIENT, typeof(TransportException.Transient));
            table.put(ServerExceptionFactory.ExceptionType.BAD_OPERATION, typeof(TransportException.BadOperation));
            table.put(ServerExceptionFactory.ExceptionType.BAD_PARAM, typeof(TransportException.BadParam));
            table.put(ServerExceptionFactory.ExceptionType.MARSHAL, typeof(TransportException.Marshal));
            table.put(ServerExceptionFactory.ExceptionType.NO_PERMISSION, typeof(TransportException.NoPermission));
            table.put(ServerExceptionFactory.ExceptionType.NO_RESPONSE, typeof(TransportException.NoResponse));
            table.put(ServerExceptionFactory.ExceptionType.OBJ_ADAPTER, typeof(TransportException.ObjectAdapter));
            table.put(ServerExceptionFactory.ExceptionType.OBJECT_NOT_EXIST, typeof(TransportException.ObjectNotExist));
        }

        internal XIOExceptionFactory()
        {
            
        }

        internal override Exception createException(ServerExceptionFactory.ExceptionType type, string message)
        {
            try
            {
                // Each mapped type needs a constructor taking a string and a bool; false goes in
                // as the second argument. If the lookup, the construction or the cast to
                // ObjectGridXIOException throws, the catch returns a plain ObjectGridXIOException
                // built from the message and the caught exception.
                ObjectGridXIOException gridReturn = (ObjectGridXIOException)Activator.CreateInstance(table.get(type), message, false);
                return gridReturn;
            }
            catch (Exception e)// anything else that could go wrong
            {
                return new ObjectGridXIOException(message, e);
            }
        }

        internal override bool isException(ServerExceptionFactory.ExceptionType type, Exception e)
        {
            Type eType = table.get(type);
            // Exact type comparison: a subclass of the mapped type does not match, unlike an is
            // check.
            return e.GetType().Equals(eType);
        }

        internal override object getAttribute(ServerExceptionFactory.ExceptionAttribute attribute, Exception e)
        {
            // Both attributes live on TransportException, so any other exception is rejected
            // before the switch.
            if (!(e is TransportException))
            {
                throw new ArgumentException("Exception is not a transport exception", e);
            }
            TransportException te = (TransportException)e;
            switch (attribute)
            {
                case ServerExceptionFactory.ExceptionAttribute.COMPLETED:
                    return te.isCompleted();
                case ServerExceptionFactory.ExceptionAttribute.MINORCODE:
                    return te.getMinorCode();
                default:
                    throw new ArgumentException("Unknown attribute " + attribute + " in " + e);
            }

        }

        internal override void setAttribute(ServerExceptionFactory.ExceptionAttribute attribute, Exception e, object value)
        {
            if (!(e is TransportException))
            {
                throw new ArgumentException("Exception is not a transport exception", e);
            }
            TransportException te = (TransportException)e;

            switch (attribute)
            {
                case ServerExceptionFactory.ExceptionAttribute.COMPLETED:
                    // The boxed type must match exactly: a boxed long or short for MINORCODE fails
                    // the is int test and throws, as does a non-bool for COMPLETED.
                    if (!(value is bool))
                    {
                        throw new ArgumentException("Value is not a boolean, " + value);
                    }
                    te.setCompleted((bool)value);;
                    break;
                case ServerExceptionFactory.ExceptionAttribute.MINORCODE:
                    if (!(value is int))
                    {
                        throw new ArgumentException("Value is not an integer, " + value);
                    }
                    te.setMinorCode((int)value);
                    break;
                default:
                    throw new ArgumentException("Unknown attribute " + attribute + " in " + e);
            }
        }

        internal override bool isRemotableRemovedException(Exception re)
        {
            // The is checks also accept subclasses of these two exception types.
            return re is InvalidXIORefException || re is ActorNotFoundException;
        }

        internal override bool isRemotableNonResponsiveException(Exception re)
        {
            return re is MessageTimeOutException;
        }

        internal override bool isBadOperation_NoMessageException(Exception re)
        {
            // Checks run in order: the BadOperation type, then the two eye-catcher constants in
            // any exception's message, then a NotSupportedException whose message names an
            // unrecognized event type or message.
            if (re is TransportException.BadOperation)
            {
                return true;
            }
            
            // Eye-catcher matching applies to every exception type, so a message containing either
            // constant counts even when the type is unrelated.
            if (re.Message != null)
            {
                if (re.Message.Contains(Constants.NO_MESSAGE_FOUND_EYE_CATCHER))
                {
                    return true;
                }
                if (re.Message.Contains(Constants.NO_MESSAGE_TYPE_FOUND_EYE_CATCHER))
                {
                    return true;
                }
            }

            if (re is System.NotSupportedException && re.Message != null)
            {
                if (re.Message.Contains("Unrecognized event type") || re.Message.Contains("Unrecognized message"))
                {
                    return true;
                }
            }

            return false;
        }
 
    }
}
