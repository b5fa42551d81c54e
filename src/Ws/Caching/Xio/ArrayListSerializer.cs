using System;
using System.Collections;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Logging;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Serializes an ArrayList as a class key, a reference id or the inline elements behind a
    /// 4-byte byte count.
    /// </summary>
    class ArrayListSerializer : AbstractListSerializer
    {
        private static readonly ClientLogger logger =
           ClientLogger.GetClientLogger("Client.Xdf", "ArrayListSerializer");

        public ArrayListSerializer(XDFDescriptor xdfDescIn) : base(xdfDescIn)
        {    

        }

        public override void serializeObject(int fieldId, Object input,
            OutputContext context)
        {
            String msg;
            Type serType = typeof(Object);
            XDFFieldSerializer currentSer = null;

            try
            {
                XsDataOutputStream dataStream = context.OutputStream;
                /* write field id */
                if (fieldId > 0)
                    dataStream.writeVarInt(fieldId);
                // A null list is a single zero, with no class key after it.
                if (input == null)
                {
                    // 0 represents a null reference
                    dataStream.writeVarInt(0);
                    return;
                }

                ArrayList array = input as ArrayList;
                if (array == null)
                {
                    msg = Messages.getMsg("XDF_CAST_EXCEPTION_CWOBJ6327", new object[] { xdfDesc.ClassName, "ArrayList"});                                           
                    logger.Error(msg);
                    throw new System.InvalidCastException(msg);
                }

                // The class key goes before the reference so the reader can pick this serializer
                // either way.
                context.writeClassKey(xdfDesc.ClassKey);

                // If the object is already cached by reference id, serialize it as a reference by id
                if (context.serializeReference(input))
                {
                    return;
                }

                // Write the total number of bytes after reference id                        
                int previousPosition = dataStream.position();
                // Leaves 4 bytes for the byte count, which is known only once the elements are
                // written.
                dataStream.setPosition(previousPosition + 4);

                int size = array.Count;
                dataStream.writeVarInt(size);

                for (int i = 0; i < size; i++)
                {
                    // Null elements take a single zero, which the reader turns back into null.
                    if (array[i] == null)
                    {
                        //write a null reference
                        context.OutputStream.writeVarInt(0);
                    }
                    else
                    {
                        Type currType = array[i].GetType();
                        // The serializer is looked up again only when the element type changes, so
                        // runs of one type reuse the same one.
                        if (!currType.Equals(serType))
                        {
                            // Next object is not of the same class as the 
                            // previous one.  So obtain the new serializer.
                            XDFDescriptor elementDesc = serializerFactory.getDescriptor(currType);
                            currentSer = elementDesc.Serializer;
                            serType = currType;
                            // A type-checking wrapper is replaced by its root serializer so the
                            // element is written directly.
                            if (currentSer as CheckTypeSerializer != null)
                            {
                                currentSer = ((CheckTypeSerializer)currentSer).getRootSerializer();
                            }
                        }
                        XDFFieldSerializer xdfSer = currentSer;
                        xdfSer.serializeObject(0, array[i], context);
                    }
                }

                int offsetForNextObject = dataStream.position();
                // The count covers the size varint and all elements, but not the 4 count bytes
                // themselves.
                int offsetForDataBytesAfterReferenceId = offsetForNextObject - previousPosition - 4;

                // update the total number of bytes
                dataStream.setPosition(previousPosition);
                dataStream.writeInt(offsetForDataBytesAfterReferenceId);
                // The position goes back to the end so the next object does not overwrite this
                // list.
                dataStream.setPosition(offsetForNextObject); // point to next obj
   
            }
            catch (Exception e)
            {
               // Every failure, including the cast error, reaches the caller as a FormatException.
               throw new FormatException(e.Message, e);
            }
        }

        public override Object deserializeObject<TValue>(InputContext context) 
        {
            XsDataInputStream dataStream = context.InputStream;
            int referenceId = dataStream.readVarintAsInt();

            // A back reference returns the list decoded earlier instead of reading new data.
            if (!objectFollowsRefId(referenceId))
            {
                Object result = context.getReferencedObject<Object>(referenceId);
                return result;
            }
       
            // read data total size
            // Skip over the reference Id bytes
            int totalNumBytes = dataStream.readInt();

            int listStart = dataStream.position();
            int size = dataStream.readVarintAsInt();

            // since list is of unknown size at this point, use it as is
            ArrayList list = new ArrayList();
            // cache the reference id -> reference Object mapping
            context.addReferencedObject(referenceId, list);

            XDFDescriptor deserializerFromTypeId = null;
            for (int index = 0; index < size; index++)
            {
                context.readTypeId();
                int arrayElementType = context.typeId;
                if (arrayElementType == 0)
                {
                    /* Null object */
                    list.Add(null);
                }
                else
                {                
                    // The descriptor is kept across elements and looked up again only when the
                    // type id or domain changes.
                    if ((deserializerFromTypeId == null) || (!deserializerFromTypeId.ClassKey.Equals(context.typeId, context.domainHashCode)))
                    {
                        deserializerFromTypeId = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                    }
                    // An element whose type id has no descriptor or serializer has no known size, so
                    // it and the remaining elements are skipped and the read jumps to the list end.
                    if (deserializerFromTypeId != null && deserializerFromTypeId.Serializer != null)
                    {
                        object valueFieldVal = deserializerFromTypeId.Serializer.deserializeObject<Object>(context);
                        list.Add(valueFieldVal);
                    }
                    else
                    {
                        dataStream.position(listStart + totalNumBytes);
                        break;
                    }
                }
            }
           
            return list;
        }

        public override void deserializeFieldToObject(XDFField field, object targetObject,
            InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<ArrayList>(context));

        }

        

    }
}
