using System;
using System.Text;

using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Writes an array as a class key, a reference check, a four-byte content length, a varint
    /// element count and then each element through its own type's serializer.
    /// </summary>
    internal class ArraySerializer : GenericClassSerializer
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "ArraySerializer");

        public ArraySerializer(XDFDescriptor xdfDescIn) : base(xdfDescIn) { }

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            XsDataOutputStream stream = context.OutputStream;

            // Field ID
            if (fieldId > 0) stream.writeVarInt(fieldId);
            // Null Strings do not go through the instanceId stuff, so handle specially
            if (input == null)
            {
                // A zero varint marks a null array; readers treat type id 0 as null, so nothing
                // else follows it.
                stream.writeVarInt(0);
                return;
            }

            Array arrayInput = input as Array;
            if (arrayInput == null)
            {
                // Only System.Array instances are accepted; any other object is logged and
                // rejected rather than written partially.
                String msg = Messages.getMsg("XDF_CAST_EXCEPTION_CWOBJ6327", new Object[] { this.xdfDesc.ClassName,"Object[]" });
                logger.Error(msg);
                throw new System.InvalidCastException(msg);
            }

            //Class Key
            context.writeClassKey(xdfDesc.ClassKey);            
            // When the array was already written in this context, only a back-reference is emitted
            // and the length and content are skipped.
            if (context.serializeReference(input)) return;
                        
            //Length of the Array element content in bytes
            int currPos = stream.position();
            // Reserves four bytes for the content length, which is only known after all elements
            // are written and is patched in below.
            stream.setPosition(currPos + 4);

            // The element count follows the reserved length and is included in the content length
            // computed afterwards.
            stream.writeVarInt(arrayInput.Length);            
            for (int i = 0; i < arrayInput.Length; i++)
            {
                if (arrayInput.GetValue(i) == null)
                {
                    context.OutputStream.writeVarInt(0);
                }
                else
                {
                    // Each element is written with the serializer for its runtime type, so an
                    // array of a base type can hold mixed subclasses.
                    XDFDescriptor descriptor = this.serializerFactory.getDescriptor(arrayInput.GetValue(i).GetType());
                    descriptor.Serializer.serializeObject(0, arrayInput.GetValue(i), context);
                }
            }

            //Serialize total size        
            int endPos = stream.position();

            // calculating the length of the serialized content
            int contentLength = endPos - currPos - 4;

            // Jumps back to the reserved slot; for example a start of 100 and an end of 130 stores
            // 26 as the length, and the stream then returns to 130.
            stream.setPosition(currPos);

            // writing it (without tag type info)
            stream.writeInt(contentLength);

            stream.setPosition(endPos);
        }

        /// <summary>
        /// Reads the layout written by serializeObject: a reference tag, a four-byte length, an
        /// element count and then the elements.
        /// </summary>
        public override Object deserializeObject<TValue>(InputContext context)
        {
            XsDataInputStream stream = context.InputStream;

            int refTag = stream.readVarintAsInt();
            // A tag that does not introduce new data refers to an array already read in this
            // context, so the earlier instance is returned.
            if (!objectFollowsRefId(refTag)) return context.getReferencedObject<TValue>(refTag);
            //serialize length (size in bytes)
            int serLength = stream.readInt();
            long startPosition = stream.position();
            //Serializing Array element count
            int elements = stream.readVarintAsInt();
            // every element occupies at least one byte of the remaining input
            if (elements < 0 || elements > stream.available())
            {
                String msg = "Invalid array element count: " + elements;
                logger.Error(msg);
                throw new System.IO.InvalidDataException(msg);
            }
            // The empty array is registered under its tag before the elements are read so that
            // elements which refer back to it resolve to the same instance.
            Object retObject = xdfDesc.createNewObjectArrayForSerialization(elements);
            Array array = retObject as Array;
            context.addReferencedObject(refTag, retObject);
            XDFDescriptor descriptor = null;
            for (int i = 0; i < elements; i++)
            {
                context.readTypeId();
                if (context.typeId == XDFFieldSerializer.NULL_VALUE)
                {
                    array.SetValue(null, i);
                    continue;
                }
                // The descriptor is reused while consecutive elements share a type, so a lookup
                // only happens when the type changes.
                if (descriptor == null || !descriptor.getClassKey().Equals(context.typeId, context.domainHashCode))
                {
                    descriptor = this.serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                }
                // An element whose type has no descriptor or serializer has no known size, so it
                // and the remaining elements are left as null and the read jumps to the array end.
                if (descriptor != null && descriptor.Serializer != null)
                {
                    Object enumObj = descriptor.Serializer.deserializeObject<Object>(context);
                    // Array.SetValue does not coerce a value into the array's element type,
                    // so an element that does not match is logged and left unset.
                    try
                    {
                        array.SetValue(enumObj, i);
                    }
                    catch (ArrayTypeMismatchException e)
                    {
                        logger.Debug(e.Message);
                    }
                    catch (InvalidCastException e)
                    {
                        logger.Debug(e.Message);
                    }
                }
                else
                {
                    stream.position((int)startPosition + serLength);
                    break;
                }
            }
            return retObject;
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            // the deserialized object is returned and then added to the targetObject
            // we do this to take advantage of the code that handles items that are serialized via references
            field.setFieldValue(targetObject, deserializeObject<Array>(context));
        }

        /// <summary>
        /// Skipping needs only the stored length; a back-reference has no content after its tag, so
        /// nothing more is read.
        /// </summary>
        public override void skip(InputContext context)
        {
            int refTag = context.InputStream.readVarintAsInt();
            if (objectFollowsRefId(refTag))
            {
                int len = context.InputStream.readInt();
                context.InputStream.skip(len);
            }
        }

        /// <summary>
        /// Combines the element hashes as hash * 31 + element hash, starting from 1, in the style
        /// of Java list hashing; null elements are left out.
        /// </summary>
        public override int hashCode(PartitionContext context)
        {
            int hashCode = 1;
            XsDataInputStream stream = context.InputStream;
            // A back-reference yields the hash computed for the referenced object instead of
            // reading any content.
            int? refHashCode = processReferenceForHashCode(context);
            if (refHashCode != null)
            {
                hashCode = (int)refHashCode;
                return hashCode;
            }
            //serialize length (size in bytes)
            int serLength = stream.readInt();
            // The end position marks where the array's bytes stop and is used by the fallback that
            // hashes raw bytes.
            int endPos = stream.position() + serLength;
            //Serializing List element count
            int elements = stream.readVarintAsInt();
            XDFDescriptor descriptor = null;
            for (int i = 0; i < elements; i++)
            {
                context.readTypeId();
                if (context.typeId == XDFFieldSerializer.NULL_VALUE)
                {
                    continue;
                }
                if (descriptor == null || !descriptor.getClassKey().Equals(context.typeId, context.domainHashCode))
                {
                    descriptor = this.serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                }
                if (descriptor != null && descriptor.Serializer != null)
                {
                    hashCode = (hashCode * 31) + descriptor.Serializer.hashCode(context);
                }
                else
                {
                    // We don't know how to compute the hash code for this array element type
                    // as we don't have the serializer, so we will do the next best thing which
                    // is to just sum up the bytes in the serialized buffer for this field to
                    // get SOME form of consistency.
                    for (long j = stream.position(); j < endPos; j++)
                    {
                        // Bytes are treated as signed so the hash matches one computed over signed
                        // bytes.
                        hashCode = (hashCode * 31) + (sbyte)stream.readByte();
                    }
                    break;
                }
            }
            return hashCode;
        }

        public override bool supportsReferences()
        {
            return true;
        }

        /// <summary>
        /// Return the stream position for the object that corresponds to the given reference ID.
        /// <para />
        /// Note that we will match all array objects regardless if they match the field expected type.  This is ok since there is no
        /// <para />
        /// way we could be filtering arrays, and at worst it just means we would do special handling for an object that wouldn't match
        /// <para />
        /// the current expected type.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="referenceId"></param>
        public override int getReferencedObjectPositionForQuery(QueryContext context, int referenceId)
        {
            XsDataInputStream stream = context.InputStream;

            int startPosition = stream.position();

            // Set when this array's tag matches, or when an element reports a match; the loop
            // stops at the first match.
            int returnBytePosition = XDFFieldSerializer.REFERENCE_NOT_FOUND;

            int refTag = stream.readVarintAsInt();

            if (!objectFollowsRefId(refTag))
            {
                return XDFFieldSerializer.REFERENCE_NOT_FOUND;
            }

            if (refTag == referenceId)
            {
                returnBytePosition = startPosition;
            }

            //serialized content length
            int serLength = stream.readInt();
            int endSerializedObjectPosition = stream.position() + serLength;

            //Serializing List element count
            int elements = stream.readVarintAsInt();

            XDFDescriptor descriptor = null;

            for (int i = 0; i < elements && returnBytePosition == XDFFieldSerializer.REFERENCE_NOT_FOUND; i++)
            {
                context.readTypeId();

                if (context.typeId != XDFFieldSerializer.NULL_VALUE)
                {
                    if (descriptor == null || !descriptor.getClassKey().Equals(context.typeId, context.domainHashCode))
                    {
                        descriptor = this.serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                    }
                    if (descriptor == null || descriptor.Serializer == null)
                    {
                        break;
                    }
                    // Searches inside each element until a match is found, then stops reading
                    // elements.
                    returnBytePosition = descriptor.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
                }
            }

            // Ensure we leave the stream to the position after the list
            stream.position(endSerializedObjectPosition);

            return returnBytePosition;
        }

        public override void toString(InputContext context, StringBuilder stringBuilder)
        {
            context.incrementLevel();
            try
            {
                XsDataInputStream stream = context.InputStream;
                int refTag = stream.readVarintAsInt();
                if (!objectFollowsRefId(refTag))
                {
                    context.indent(stringBuilder);
                    stringBuilder.Append("{ Cyclic reference to List type found.  Id=")
                        .Append(refTag)
                        .Append(" }");
                    return;
                }

                //serialized content length
                int serLength = stream.readInt();

                // A negative stored length is taken to mean the content runs to the end of the
                // input.
                if (serLength < 0)
                {
                    serLength = stream.available();
                }
                int endPos = stream.position() + serLength;

                //Serializing Array element count
                int elements = stream.readVarintAsInt();

                XDFDescriptor descriptor = null;
                stringBuilder.Append("{");
                // The loop also stops at the end position so a malformed count cannot read past
                // this array.
                for (int i = 0; i < elements && stream.position() < endPos; i++)
                {
                    context.readTypeId();

                    if (context.typeId == XDFFieldSerializer.NULL_VALUE)
                    {
                        stringBuilder.Append("null");
                    }
                    else
                    {
                        if (descriptor == null || !descriptor.getClassKey().Equals(context.typeId, context.domainHashCode))
                        {
                            descriptor = this.serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                        }

                        if (descriptor != null && descriptor.Serializer != null)
                        {
                            descriptor.Serializer.toString(context, stringBuilder);
                        }
                        else
                        {
                            stringBuilder.Append("Type ")
                                .Append(context.typeId)
                                .Append(" was not found - skipping rest of the array. ");
                            // An unknown element type has no known size, so the rest of the array
                            // is skipped by jumping to its end.
                            stream.position(endPos);
                        }
                    }

                    stringBuilder.Append(",");
                }
                stringBuilder.Append("}");
            }
            finally
            {
                // The indentation level is restored even when reading throws or returns early.
                context.decrementLevel();
            }
        }        
    }
}
