/*
 * Writes uint arrays as an optional field ID, then either 0 for null or the constant 38, the
 * element count and each element as a varint. deserializeObject reads from the count onward. Skip
 * consumes a value by decoding the whole array and discarding the result.
 */
using System;
using System.IO;
using System.Collections.Generic;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    internal class UInt32ArraySerializer : XDFFieldSerializer
    {
        #region XDFFieldSerializer Members

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }

            if (input == null)
            {
                context.OutputStream.writeVarInt(0);
                return;
            }

            context.OutputStream.writeVarInt(38);
            uint[] arr = (uint[])input;

            context.OutputStream.writeVarInt(arr.Length);
            for (int i = 0; i < arr.Length; i++)
            {
                // For example, {1, 300} is written after the 38 as count 2 and then the varints 1
                // and 300.
                context.OutputStream.writeVarInt(arr[i]);
            }
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            int numElements = context.InputStream.readVarintAsInt();
            // serializeObject always writes an array length here, so a negative count means a
            // malformed stream, and it is rejected before any list is built.
            if (numElements < 0)
            {
                throw new IOException("Invalid number of array elements: " + numElements);
            }

            List<uint> intList = new List<uint>();

            for (int i = 0; i < numElements; i++)
            {
                uint value = context.InputStream.readVarintToUint32();

                if (value < 0)
                {
                    throw new IOException("The unsigned long exceeded the capacity of the target long variable.  Value = " + value);
                }
                intList.Add(value);
            }

            return intList.ToArray();
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<uint[]>(context));
        }

        public override void skip(InputContext context)
        {
            deserializeObject<uint>(context);
        }
        #endregion
    }
}
