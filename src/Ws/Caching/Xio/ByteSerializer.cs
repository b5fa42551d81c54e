/*
 * Writes and reads one byte value in the XDF field layout. The layout is an optional field-id
 * varint, then the type code 36 as a varint, then a single raw byte. The read methods expect the
 * type code to have been consumed already, so they read only the byte.
 */
using System;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    class ByteSerializer : XDFFieldSerializer
    {
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            // A field id of zero or less writes no id, so the type code comes first.
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            // write type
            context.OutputStream.writeVarInt(36);
            context.OutputStream.writeByte((byte)input);
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, context.InputStream.readByte());
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {   // assume type has been read already
            // read value

            return context.InputStream.readByte();
        }

        public override void skip(InputContext context)
        {
            context.InputStream.readByte();
        }

        /// <summary>
        /// The byte is read from the stream, so this consumes it. It is cast through sbyte, so 0xFF
        /// hashes to -1 rather than 255.
        /// </summary>
        public override int hashCode(PartitionContext context)
        {
            return (sbyte)context.InputStream.readByte();
        }
    }

}
