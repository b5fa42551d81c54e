/*
 * Writes a ushort array as an optional field id, then either 0 for null or 37 followed by the
 * element count and each element as a varint. deserializeObject starts at the count and reads each
 * element through readVarintToUint16, so the id and the 0 or 37 must already be consumed. skip
 * reads and discards the whole array.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace IBM.Ws.Caching.Xio
{
    class UInt16ArraySerializer : XDFFieldSerializer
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
                context.OutputStream.writeVarInt(37);

                ushort[] value = (ushort[])input;
                context.OutputStream.writeVarInt(value.Length);
                for (int i = 0; i < value.Length; i++)
                {
                    // Each element is widened to int before writing; for example, 65535 is written
                    // as the int 65535.
                    context.OutputStream.writeVarInt((int)value[i]);
                }
            }

        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            int length = context.InputStream.readVarintAsInt();
            // A negative count raises IOException before any element is read.
            if (length < 0)
            {
                throw new System.IO.IOException("XDF Internal Error: invalid array length " + length);
            }
            List<ushort> value = new List<ushort>();

            for (int i = 0; i < length; i++)
                value.Add(context.InputStream.readVarintToUint16());

            return value.ToArray();
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, this.deserializeObject<ushort[]>(context));
        }

        public override void skip(InputContext context)
        {
            // The type argument is not used by deserializeObject, so skip reads the same count and
            // elements as a full read.
            this.deserializeObject<ushort>(context);
        }
    }
}
