using System;
using System.Collections.Generic;
using System.IO;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Primitive unsigned long (ulong, a.k.a uint64_t in c++ world) array serializer.
    /// <br/>
    /// This serializer does not handle null uint64_t elements properly.
    /// <br/>
    /// And this serializer should not be inherited from.
    /// </summary>
    internal class UInt64ArraySerializer : XDFFieldSerializer
    {
        /// <summary>
        /// Called when we are seializing a primitive ulong array
        /// which contains the size as the first uint64_t element of the
        /// array.
        /// </summary>
        /// <param name="input">ulong array to serialize</param>
        /// <param name="context">context namesake</param>
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            // A field id of zero or less writes the array bare.
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }

            if (input == null)
            {
                // A zero stands for a null array.
                context.OutputStream.writeVarInt(0);
                return;
            }

            context.OutputStream.writeVarInt(39);

            ulong[] bytes = (ulong[])input;
            context.OutputStream.writeVarInt(bytes.Length);
            for (int i=0; i< bytes.Length; i++)
            {
                // Each element is written as a varint, so small values take fewer bytes.
                context.OutputStream.writeVarInt(bytes[i]);
            }
        }

        /// <summary>
        /// Deserialize a primitive ulong array.
        /// The input stream starts with the varint size of the array.
        /// </summary>
        /// <param name="context">
        /// The InputContext contains the object information and the input stream.
        /// </param>
        public override Object deserializeObject<TValue>(InputContext context)
        {
            int length = context.InputStream.readVarintAsInt();
            if (length < 0)
            {
                throw new IOException("Invalid ulong array length: " + length);
            }
            // A length of zero gives an empty array, not null.
            List<ulong> output = new List<ulong>();
            for (int i = 0; i < length; i++)
            {
                output.Add(context.InputStream.readVarintToUint64());
            }
            return output.ToArray();
        }
        
        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<System.UInt64[]>(context));
        }

        public override void skip(InputContext context)
        {
            // Skipping decodes the whole array and discards it, since varint elements have no
            // fixed width.
            deserializeObject<System.UInt64>(context);
        }
    }
}
