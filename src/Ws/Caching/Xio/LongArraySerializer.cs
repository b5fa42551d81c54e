/*
 * Writes a long array as an optional field id, then either 0 for null or 26 followed by the
 * element count and each element as a varint. deserializeObject starts at the count, so the id and
 * the 0 or 26 must already be consumed. skip and toString read the whole array, which leaves the
 * stream positioned after it. UVarint64ArrayToInt64ArrayDeserializer keeps the write side and
 * replaces the read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    class LongArraySerializer : XDFFieldSerializer
    {
        public override void serializeObject(int fieldId, object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }

            if (input == null)
            {
                context.OutputStream.writeVarInt(0);
            }
            else
            {
                context.OutputStream.writeVarInt(26);

                long[] value = (long[])input;
                context.OutputStream.writeVarInt(value.Length);
                for (int i = 0; i < value.Length; i++)
                {
                    context.OutputStream.writeVarInt(value[i]);
                }
            }
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            // A negative count raises IOException before any element is read.
            int length = (context.InputStream.readVarintAsInt());
            if (length < 0)
            {
                throw new System.IO.IOException("XDF Internal Error: invalid array length " + length);
            }
            List<long> value = new List<long>();

            for (int i = 0; i < length; i++)
                value.Add(context.InputStream.readVarintAsLong());

            return value.ToArray();
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, this.deserializeObject<long[]>(context));
        }

        public override void skip(InputContext context)
        {
            // Elements are varints with no fixed width, so skipping means reading and discarding
            // the whole array. A subclass override of deserializeObject is used here too.
            this.deserializeObject<Object>(context);
        }

        /// <summary>
        /// Example: {1,2,3} prints "{1,2,3}" and an empty array prints "{}". The loop writes every
        /// element but the last with a trailing comma, and the last is appended on its own.
        /// </summary>
        public override void toString(InputContext context, StringBuilder stringBuilder)
        {
            long[] value = (long[])this.deserializeObject<long[]>(context);

            stringBuilder.Append("{");
            for (int i = 0; i < value.Length - 1; i++)
                stringBuilder.Append(value[i]).Append(',');
            if (value.Length > 0)
                stringBuilder.Append(value[value.Length - 1]);
            stringBuilder.Append("}");
        }
    }

}
