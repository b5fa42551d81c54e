/*
 * Serves as the shared base for XDF key and value serializer plugins. serializeDataObject writes
 * an object through the descriptor and serializer that SerializerFactory gives for its runtime
 * type. inflateDataObject reads a type id back and picks a serializer that can produce TValue, and
 * toStringDataObject turns stored bytes into text. Equality is decided on raw bytes, and the
 * lifecycle methods only set flags. Input and output contexts come from XDFContextHelper and go
 * back in finally blocks, while failures pass through handleRuntimeException so that callers see
 * GridException.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

using IBM.VeltaNor.Caching;
using IBM.Ws.Caching;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Xio.Plugins.Io;
using IBM.Ws.Caching.Xio.src.Xdf;
using NLog;

namespace IBM.Ws.Caching.Xio
{
    abstract class XDFSerializerPlugin
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "XDFSerializerPlugin");

        /// <summary>
        /// Compared with typeof(TValue) in inflateDataObject: asking for object accepts whatever
        /// type was stored.
        /// </summary>
        private static Type ObjectType = Type.GetType("System.Object");
        /// <summary>
        /// Stored type ids at or above this value are always read with their own serializer,
        /// whatever TValue is.
        /// </summary>
        private static int USER_TYPES_VALUE = 70;
        /// <summary>
        /// Type id that inflateDataObject treats as a stored null, leaving its result null.
        /// </summary>
        private static int NULL_VALUE = 0;
        private SerializerFactory _serializerFactory;
        private bool initialized;
        private bool destroyed;
        private BackingMap backingMap;

        /// <summary>
        /// Last read descriptor and its serializer, unwrapped to the root serializer;
        /// inflateDataObject reuses them when the incoming class key matches.
        /// </summary>
        private XDFDescriptor cachedReadXdfDesc;
        private XDFFieldSerializer cachedReadSerializer;

        /// <summary>
        /// Write-side counterpart, consulted first by serializeDataObject.
        /// </summary>
        private XDFDescriptor cachedWriteXdfDesc;
        private XDFFieldSerializer cachedWriteSerializer;

        /// <summary>
        /// Dumps type metadata after serialization when debug logging is on.
        /// </summary>
        private Diagnostics diagnostics = new Diagnostics(logger, Diagnostics.TraceSeverity.DEBUG);

        public XDFSerializerPlugin(SerializerFactory factory)
        {
            _serializerFactory = factory;
        }

        public SerializerFactory serializerFactory
        {
            get
            {
                return _serializerFactory;
            }
            set
            {
                _serializerFactory = value;
            }
        }

        /// <summary>
        /// Fills the cache only while it is empty, so the first descriptor stored stays until
        /// clearCachedDescriptors; a CheckTypeSerializer is unwrapped so that its root serializer
        /// is cached.
        /// </summary>
        private void cacheReadDescriptorAndSerializer(XDFDescriptor desc)
        {
            if (cachedReadXdfDesc == null)
            {
                cachedReadSerializer = desc.Serializer;
          
                if (cachedReadSerializer is CheckTypeSerializer)
                {
                    cachedReadSerializer = ((CheckTypeSerializer)cachedReadSerializer).getRootSerializer();

                }

                cachedReadXdfDesc = desc;
            }
        }

        /// <summary>
        /// Resets both directions at once, so the next cache call stores a fresh descriptor and
        /// serializer pair.
        /// </summary>
        public void clearCachedDescriptors()
        {
            this.cachedReadXdfDesc = null; ;
            this.cachedReadSerializer = null;
            this.cachedWriteXdfDesc = null;
            this.cachedWriteSerializer = null;
        }

        private void cacheWriteDescriptorAndSerializer(XDFDescriptor desc)
        {
            if (cachedWriteXdfDesc == null)
            {
                cachedWriteSerializer = desc.Serializer;

                if (cachedWriteSerializer is CheckTypeSerializer)
                {
                    cachedWriteSerializer = ((CheckTypeSerializer)cachedWriteSerializer).getRootSerializer();

                }

                cachedWriteXdfDesc = desc;
            }
        }

        /// <summary>
        /// ctx is not read here. A non-null object is written by its serializer as the root field,
        /// and null is written as a single zero byte.
        /// </summary>
        public void serializeDataObject(DataObjectContext ctx, Object dataObject, XsDataOutputStream dataObjectOutput)
        {
            logger.Entry(() => "serializedDataObject {0}", dataObjectOutput);
            OutputContext outputContext = XDFContextHelper.getOutputContext(dataObjectOutput, this);
            XDFDescriptor desc = this.cachedWriteXdfDesc;
            XDFFieldSerializer serializer = this.cachedWriteSerializer;
            try
            {
                if (dataObject != null)
                {
                    // The cached write pair is used only when its Type equals the object's exact
                    // runtime type; otherwise the factory descriptor is used for this call alone
                    // and the cached fields stay unchanged.
                    if (desc == null || !desc.Type.Equals(dataObject.GetType()))
                    {
                        desc = _serializerFactory.getDescriptor(dataObject.GetType());
                        serializer = desc.Serializer;
                    }

                    outputContext.checkReferences = false;
                    serializer.serializeObject(XDFFieldSerializer.ROOT_CLASS_FIELD, dataObject, outputContext);
                }
                else
                {
                    // Paired with the NULL_VALUE check on the read side and the type id 0 check in
                    // toStringDataObject.
                    outputContext.OutputStream.writeByte((byte)0);

                }
            }
            catch (Exception e)
            {
                // GridException and GridServerRuntimeException are rethrown as they are; others
                // are replaced by the GridException that handleRuntimeException builds, which
                // keeps the original as its inner exception.
                Exception ex = handleRuntimeException(e, new Object[] { dataObject, dataObjectOutput, outputContext, desc, serializer, serializerFactory, dataObject.GetType() });
                if (ex != null)
                {
                    throw ex;
                }
                else
                {
                    throw;
                }

            }
            finally
            {
                // The output context goes back to the pool before any debug output, on success and
                // on failure alike.
                XDFContextHelper.returnOutputContext(outputContext);

                // Debug dumping has its own try, so a failure while logging is only written to the
                // debug log and never replaces the result or an exception in flight.
                try
                {
                    if (logger.IsDebugEnabled)
                    {
                        diagnostics.DumpMetaData(dataObject.GetType());
                    }

                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug(ByteArray.ToString(dataObjectOutput.toByteArray()));
                    }

                   

                }
           
                catch (Exception e)
                {
                    logger.Debug(e.StackTrace);
                }
                logger.Exit(() => "serializedDataObject");

            }


        }

        /// <summary>
        /// Reads one object, aiming at the requested type TValue; ctx is not read here.
        /// </summary>
        public Object inflateDataObject<TValue>(DataObjectContext ctx, XsDataInputStream dataObjectInput)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry(() => "inflateDataObject {0}", dataObjectInput);
            }
            InputContext inputContext = XDFContextHelper.getInputContext(dataObjectInput);
            Object val = null;
            XDFDescriptor desc = this.cachedReadXdfDesc;
            XDFFieldSerializer inputContextFieldSerializer = this.cachedReadSerializer;
            try
            {
                // readTypeId sets typeId and domainHashCode from the stream; a NULL_VALUE id skips
                // every lookup and the method returns null.
                inputContext.readTypeId();
                if (inputContext.typeId != NULL_VALUE)
                {
                    // The cached read pair is reused only when its class key matches both the type
                    // id and the domain hash code; otherwise the factory is asked for this call
                    // alone.
                    if (desc == null || !desc.getClassKey().Equals(inputContext.typeId, inputContext.domainHashCode))
                    {
                        desc = serializerFactory.getDescriptorFromID(inputContext.typeId, inputContext.domainHashCode);
                        if (desc != null)
                        {
                            inputContextFieldSerializer = desc.Serializer;
                        }

                    }
                    if (desc != null)
                    {
                        // The stored type's own serializer is used when the id is at or above
                        // USER_TYPES_VALUE, when its type is exactly TValue, or when TValue is
                        // object; a stored id below USER_TYPES_VALUE read as a different TValue
                        // takes the conversion branch.
                        if (inputContext.typeId >= USER_TYPES_VALUE || desc.Type == typeof(TValue) || (typeof(TValue) == ObjectType))
                        {
                            val = inputContextFieldSerializer.deserializeObject<TValue>(inputContext);
                        }
                        else
                        {
                            // descriptor types are different, log and deserialize
                            XDFDescriptor target = _serializerFactory.getDescriptor(typeof(TValue));
                            // Conversion first tries TValue's own serializer, but only when both
                            // serializers share one format and that format is not
                            // FORMAT_CSHARP_NATIVE; the next choice is a deserializer the target
                            // registers for the stored type id.
                            if (target.Serializer.getSerializationFormat() != com.ibm.ws.xs.xio.protobuf.SerializationFormat.FORMAT_CSHARP_NATIVE
                                     && target.Serializer.getSerializationFormat() == desc.Serializer.getSerializationFormat())
                            {
                                val = target.Serializer.deserializeObject<TValue>(inputContext);
                            }
                            else if (target != null && target.Deserializers != null && target.Deserializers[inputContext.typeId] != null)
                            {
                                val = target.Deserializers[inputContext.typeId].deserializeObject<TValue>(inputContext);
                            }
                            else
                            {
                                // With no converter the stored type's serializer reads the value,
                                // so the object returned may not be a TValue.
                                logger.Debug(() => "XDF Debug: No deserializer for converting type " + desc.ClassName + " to " + target.ClassName);
                                val = inputContextFieldSerializer.deserializeObject<TValue>(inputContext);
                            }

                        }
                    }
                    else
                    {
                        //Unrecognized Type ID {0}
                        String message = ClientLogger.GetMsg("UNRECOGNIZED_TYPE_ID_CWOBJ6313", inputContext.typeId, (inputContext.domainHashCode == null ? "" : inputContext.domainHashCode.ToString()));
                        // This GridException is dumped here and then passes through the catch
                        // below, which rethrows it unchanged and dumps again only when debug is
                        // on.
                        Exception e = new GridException(message);
                        XDFDiagnosticModule.ffdcDumpDefaultXDF(logger, e, this, new Object[] { serializerFactory });
                        throw e;
                    }
                }
                // Objects that registered deserialization callbacks while being read are notified
                // only after the whole value has been read.
                if (inputContext.getObjectsWithDeserializationCallbacks() != null)
                {
                    this.executeDeserializationCallbacks(val, inputContext);

                }
            }
            catch (Exception e)
            {
                Exception ex = handleRuntimeException(e, new Object[] { dataObjectInput, inputContext, desc, inputContextFieldSerializer, serializerFactory });
                if (ex != null)
                {
                    throw ex;
                }
                else
                {
                    throw;
                }

            }
            finally
            {
                // The input context is always returned, even when an exception leaves the method.
                XDFContextHelper.returnInputContext(inputContext);
                logger.Exit(() => "inflateDataObject {0}", val);
            }
            return val;

        }

        /// <summary>
        /// Each recorded object that implements IDeserializationCallback receives the root value as
        /// sender; other recorded objects are skipped.
        /// </summary>
        private void executeDeserializationCallbacks(Object val, InputContext inputContext)
        {
            foreach (Object objWithDesCallback in inputContext.getObjectsWithDeserializationCallbacks())
            {
                if (objWithDesCallback is IDeserializationCallback)
                {
                    ((IDeserializationCallback)objWithDesCallback).OnDeserialization(val);
                }
            }
        }

        // The purpose of this method is to handle checked exceptions and allow the XDF serializer to throw runtime exceptions, this will cause only 
        // GridException being thrown out of the XDF serializer and it helps us doing error refactoring
        protected Exception handleRuntimeException(Exception e, Object[] ffdcObjects)
        {
            // GridException and GridServerRuntimeException yield null, telling the caller to
            // rethrow the original, and get an FFDC dump only when debug is on; any other
            // exception is wrapped in a GridException with its message and itself as inner
            // exception, and is always dumped.
            bool ffdc = true;
            Exception returnException = null;
            

            if (e is GridException || e is GridServerRuntimeException)
            {
                //Only do ffdc here when debug is on.  This will ensure 
                //more ffdcs are taken when diagnostics trace is on.
                if (logger.IsDebugEnabled)
                {
                    ffdc = true;
                }
                else
                {
                    ffdc = false;
                }
                
            }

            else
            {
              returnException = new GridException(e.Message, e);

            }

            if (ffdc)
            {
              XDFDiagnosticModule.ffdcDumpDefaultXDF(logger, e, this, ffdcObjects);
            }

            return returnException;

        }


        // helper method for XDF, pursuant to the interface;
        // this is a very primitive implementation, any suggestions welcome!
        public bool hasBinaryEquality()
        {
            // Matches equals below, which compares serialized bytes rather than deserialized
            // objects.
            return true;
        }

        public bool equals(DataObjectContext ctx, XsDataInputStream dataObjectInput1, XsDataInputStream dataObjectInput2)
        {
            // Streams of different size are unequal without reading any bytes; for equal sizes the
            // first differing byte returns false.
            if (dataObjectInput1.size() == dataObjectInput2.size())
            {
                byte[] barr1 = dataObjectInput1.toByteArray();
                byte[] barr2 = dataObjectInput2.toByteArray();
                for (int i = 0; i < barr1.Length; i++)
                    if (barr1[i] != barr2[i])
                    {
                        return false;
                    }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only sets a flag that isInitialized reports; destroy likewise only sets the flag behind
        /// isDestroyed.
        /// </summary>
        public void initialize()
        {
            initialized = true;
        }

        public bool isInitialized()
        {
            return initialized;
        }

        public void destroy()
        {
            destroyed = true;
        }

        public bool isDestroyed()
        {
            return destroyed;
        }


        /// <summary>
        /// Produces readable text for a serialized object and reports failures inside the returned
        /// string instead of throwing them.
        /// </summary>
        public String toStringDataObject(DataObjectContext ctx, XsDataInputStream dataObjectInput)
        {
            Object val = null;
            // Inside the try this flag selects serializer-based formatting; it stays true unless
            // the type's own ToString succeeds.
            bool ffdc = true;
            InputContext inputContext = null;
            try
            {
                inputContext = XDFContextHelper.getInputContext(dataObjectInput);
                inputContext.readTypeId();

                // Type id 0 stands for a stored null and yields the text null.
                if (inputContext.typeId != 0)
                {
                    XDFDescriptor desc = serializerFactory.getDescriptorFromID(inputContext.typeId, inputContext.domainHashCode);

                    if (desc != null)
                    {

                        //use the type's toString method
                        try
                        {

                            // The type's ToString is tried first only when the descriptor has a
                            // Type and reports that it implements ToString.
                            if (desc.Type != null && desc.implementsToString())
                            {
                                ffdc = false;
                                val = desc.Serializer.deserializeObject<Object>(inputContext);
                                val = val.ToString();
                            }




                        }
                        catch (Exception)
                        {
                            // On failure ToString formatting is switched off on the descriptor, so
                            // later calls go straight to the serializer; the stream is rewound to
                            // 0 and a fresh context rereads the type id, because the failed read
                            // had already consumed bytes.
                            ffdc = true;
                            desc.disableToStringMethodFormatting();
                            dataObjectInput.position(0);
                            XDFContextHelper.returnInputContext(inputContext);
                            inputContext = null;
                            inputContext = XDFContextHelper.getInputContext(dataObjectInput);
                            inputContext.readTypeId();

                        }

                        // Reached when ToString was not tried or failed; the serializer writes its
                        // own text form into the builder.
                        if (ffdc) //use the serializer
                        {
                            StringBuilder sb = new StringBuilder();
                            desc.Serializer.toString(inputContext, sb);
             
                            val = sb.ToString();
                        }

                    }
                    else
                    {
                        // An unknown type id is reported in the text instead of raising an error.
                        val = "Type id " + inputContext.typeId + " could not be found";
                    }
                }
                else
                {
                    val = null;
                }

            }
            catch (Exception e)
            {
                logger.Debug("XDF toString() method reports an exception : " + e.Message);
                // Any other failure becomes the returned text; a GridException is dumped only when
                // debug is on, and every other exception is always dumped.
                val = "Serializer reports an exception on the toString() method : " + e.Message;
                bool doFFDC = true;

                if (e is GridException)
                {
                    if (logger.IsDebugEnabled)
                    {
                        doFFDC = true;
                    }

                    else
                    {
                        doFFDC = false;
                    }

                }

                if (doFFDC)
                {
                    Object[] ffdcP = new Object[] { dataObjectInput, inputContext, SerializerFactory.createXDFDescriptorKey(inputContext.typeId, inputContext.domainHashCode),

                    serializerFactory };

                    XDFDiagnosticModule.ffdcDumpDefaultXDF(logger, e, this, ffdcP);
                }

            }
            finally
            {
              XDFContextHelper.returnInputContext(inputContext);
            }

            // A null value comes back as the string null, never as a null reference.
            return (val == null ? "null" : val.ToString());

        }

        /// <summary>
        /// XDFKeySerializerPlugin takes the serializer context from this map when it hashes
        /// non-integral keys.
        /// </summary>
        public BackingMap getBackingMap()
        {
            return backingMap;
        }

        public void setBackingMap(BackingMap map)
        {
            backingMap = map;
        }

        /**
         * Serializes and object into an array of bytes using XDF.
         * 
         * @param objectToSerialize
         *            The object to serialize.
         * 
         * @return The resulting XDF serialized array of bytes.
         */
        public byte[] serializeObjectWithXDF(Object objectToSerialize)
        {
            // Uses a pooled output stream and a null context; the bytes are taken before the
            // finally gives the stream back.
            XsDataStreamPool dataPool = XsDataStreamPool.getInstance();
            XsDataOutputStream xdfOutputStream = dataPool.getOutputStream();

            try
            {
                serializeDataObject(null, objectToSerialize, xdfOutputStream);
                return xdfOutputStream.toByteArray();
            }
            finally
            {
                dataPool.returnOutputStream(xdfOutputStream);
            }
        }

        /**
         * Inflates an array of byte data into an object using XDF.
         * 
         * @param bytesToInflate
         *            The bytes to inflate.
         * 
         * @return The resulting XDF deserialized object.
         */
        public Object inflateObjectWithXDF<TValue>(byte[] bytesToInflate)
        {
            // Reads through inflateDataObject with a null context, so TValue is matched and
            // converted by the same rules.
            XsDataStreamPool dataPool = XsDataStreamPool.getInstance();
            XsDataInputStream xdfInputStream = dataPool.getInputStream(bytesToInflate);

            try
            {
                return inflateDataObject<TValue>(null, xdfInputStream);
            }
            finally
            {
                dataPool.returnInputStream(xdfInputStream);
            }
        }

        public string getFFDCDumpData()
        {
            StringBuilder sb = new StringBuilder();
            // Builds two lines for diagnostic dumps; a map named Orders on a key plugin gives
            // Backing Map:Orders, a newline, then Key Serializer.
            sb.Append("Backing Map:").Append(backingMap != null ? backingMap.getName() : "null").Append("\n");

            if (this is XDFKeySerializerPlugin)
            {
                sb.Append("Key Serializer");
            }
            else
            {
                sb.Append("Value Serializer");
            }


            return sb.ToString();

        }

    }

}
