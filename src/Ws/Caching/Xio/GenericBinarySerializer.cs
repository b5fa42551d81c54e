using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Logging;
using Messages = IBM.Ws.Caching.Logging.Messages;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>A data structure serializer that serializes .Net objects with the BinaryFormatter</summary>
    /// <remarks>
    /// <para>This serializer supports serializing .Net objects to/from the XDF
    /// format as a length prefixed binary block.</para>
    /// <para>This serializer maintains a reference context that links references to identical
    /// objects using special reference identifiers. When a reference is resolved it is the 
    /// reader's responsibility to determine if the reference has occurred previous to the 
    /// current reference and to return the same object the second time. This behavior is
    /// required in order to maintain referential integrity of the data after serialization.</para>
    /// </remarks>
    internal class GenericBinarySerializer : XDFFieldSerializer
    {
        private static readonly ClientLogger logger = ClientLogger
                .GetClientLogger("Client.Xdf", "GenericBinarySerializer");

        private XDFDescriptor xdfDesc;

        /// <summary>Create an instance of the GenericBinarySerializer with a XDFDescriptor as
        /// input. The XDFDescriptor passed is used for serializing the ClassKey in the 
        /// XDFDescriptor to make sure the correct type info is transmitted</summary>
        public GenericBinarySerializer(XDFDescriptor xdfDescIn)
        {
            xdfDesc = xdfDescIn;
        }

        /// <summary>Serialize an object onto the output stream</summary>
        /// 
        /// <param name="fieldId">
        ///            if the fieldId is greater than zero it will be transmitted
        ///            before the information that is specific to this serializer
        ///            type.
        /// 
        /// 
        /// </param>
        /// <param name="input">
        ///            The object to encode onto the data stream
        /// </param>
        /// 
        /// <param name="context">
        ///            The description of out where to send the encoded data
        /// 
        /// </param>
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            XsDataOutputStream ds = context.OutputStream;

            // A fieldId of zero or less is not written, so the reader must already know whether a
            // field id precedes the class key.
            if (fieldId > 0)
            {
                ds.writeVarInt(fieldId);
            }
            // The class key is written even when the object is then emitted only as a
            // back-reference.
            context.writeClassKey(xdfDesc.ClassKey);

            // When this returns true the object has been written as a reference, with no size
            // prefix and no payload.
            if (context.serializeReference(input))
            {
                return;
            }

            // Setup the variable sized structure
            int startPos = ds.position();

            // Move past the structure size
            ds.setPosition(startPos + 4);
            // Layout is a 4-byte size followed by the BinaryFormatter bytes. The size is patched
            // in afterwards, since it is only known once serialization ends. For example, startPos
            // 100 and 250 payload bytes give endPos 354 and objSize 354 - 100 - 4 = 250.
            MemoryStream outStream = new MemoryStream();
            StreamWriter bw = new StreamWriter(outStream);

            // Serialize to a BinaryFormat in memory
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                bf.Serialize(outStream, input);
                byte[] binaryFormatter = outStream.ToArray();

                // Read back the serialized data and add into the serialized block
                foreach (byte b in binaryFormatter)
                {
                    ds.writeByte(b);
                }
            }
            catch (SerializationException e)
            {
                // Log the failure
                String msg = Messages.getMsg("XDF_BINARY_SERIALIZATION_FAILED_CWOBJ6329", new Object[] {input.ToString(), e.Message});
                logger.Error(msg);
                // Rethrows after logging so the caller sees the original exception and stack.
                throw;
            }
            finally
            {
                // closing the streams
                outStream.Close();
            }

            {
                // Record where we are at the end of the stream
                int endPos = ds.position();

                {
                    // Compute the variable sized data structure length
                    int objSize = endPos - startPos - 4;

                    // Move back to the size location
                    ds.setPosition(startPos);

                    // Update the structure length to the actual bytes needed
                    ds.writeInt(objSize);

                    // Move back to the end
                    ds.setPosition(endPos);
                }
            }
        }

        /// <summary> Deserialize the next object from the input stream</summary>
        public override Object deserializeObject<TValue>(InputContext context)
        {
            XsDataInputStream inStream = context.InputStream;

            // This varint is either a reference id or a marker that a full object follows;
            // objectFollowsRefId tells them apart.
            int refIdOrSize = inStream.readVarintAsInt();

            if (!objectFollowsRefId(refIdOrSize))
            {
                // A back-reference returns the object already read for that id, so identical
                // references stay identical after deserialization.
                return context.getReferencedObject<TValue>(refIdOrSize);
            }

            // Read the entire structure
            int sizeInBytes = inStream.readInt();
            inStream.position();
            Object obj = null;

            // sizeInBytes is the 4-byte prefix written by serializeObject. The whole block is read
            // before deserializing, so the stream ends just past it.
            byte[] binaryFormatter = new byte[sizeInBytes];
            for (int i = 0; i < sizeInBytes; i++)
            {
                binaryFormatter[i] = inStream.readByte();
            }
            MemoryStream inputStream = new MemoryStream(binaryFormatter);

            try
            {
                BinaryFormatter deserializer = new BinaryFormatter();
                obj = deserializer.Deserialize(inputStream);
            }
            catch (SerializationException e)
            {
                logger.Error("C# BinaryFormatter was unable to deserialize the input stream with error message: "
                        + e.Message);
                throw;
            }
            finally
            {
                inputStream.Close();
            }
            return obj;
        }

        /// <summary>Deserialize the object and place it in the target object</summary>
        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<Object>(context));
        }

        /// <summary>Skip over an object in the stream</summary>
        public override void skip(InputContext context)
        {
            int refIdOrSize = context.InputStream.readVarintAsInt();
            // A reference has no payload, so only a full object needs its sized block skipped.
            if (objectFollowsRefId(refIdOrSize))
            {
                int sizeInBytes = context.InputStream.readInt();
                context.InputStream.skip(sizeInBytes);
            }
        }

        /// <summary>Test if this serializer supports references</summary>
        public override bool supportsReferences()
        {
            return true;
        }

        /// <summary>Get the reference position of an object. If the object is not found
        /// then the value -1 will be returned.</summary>
        public override int getReferencedObjectPositionForQuery(QueryContext context, int referenceId)
        {
            XsDataInputStream inStream = context.InputStream;
            // Captured before the varint so a match reports the position of the object's header.
            int startPos = inStream.position();

            int res = REFERENCE_NOT_FOUND;

            int refIdOrSize = inStream.readVarintAsInt();
            // A reference is not where an object is defined, so it never matches.
            if (!objectFollowsRefId(refIdOrSize))
            {
                return REFERENCE_NOT_FOUND;
            }

            if (refIdOrSize == referenceId)
            {
                res = startPos;
            }

            // The payload is skipped whether or not the id matched, leaving the stream at the next
            // value.
            int sizeInBytes = inStream.readInt();
            int pos = inStream.position() + sizeInBytes;
            inStream.position(pos);

            return res;
        }

        /// <summary>Compute the hash code directly from the stream data</summary>
        public override int hashCode(PartitionContext context)
        {
            int hashCd = 1;
            XsDataInputStream inStream = context.InputStream;

            // For a reference the hash comes from processReferenceForHashCode and no payload is
            // read.
            int? possibleHashCode = processReferenceForHashCode(context);

            if (possibleHashCode != null)
            {
                hashCd = (int)possibleHashCode;
                return hashCd;
            }

            // Read the entire structure
            int sizeInBytes = inStream.readInt();
            int startPos = inStream.position();

            // Move over the chunk to read the next object
            int endPos = startPos + sizeInBytes;
            inStream.position(endPos);

            // Compute the hash code from the serialized bytes
            byte[] buffer = inStream.toByteArray();
            for (int i = startPos; i < endPos; i++)
            {
                // Bytes count as signed, so 0xFF adds -1. For example, bytes 0x01, 0xFF give (1*31
                // + 1)*31 - 1 = 991. Overflow wraps in the default unchecked context.
                hashCd = hashCd * 31 + (sbyte)buffer[i];
            }
            return hashCd;
        }
    }
}
