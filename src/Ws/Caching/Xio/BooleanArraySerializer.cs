/*
 * Writes and reads bool arrays as varint-framed field values: an optional field id, then a varint
 * 0 for null, or the value 22 followed by the element count and one writeBoolean per element. The
 * read, skip and toString paths all begin at the element count rather than at the field id or the
 * 22.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    internal class BooleanArraySerializer : XDFFieldSerializer
    {
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            // Field ids of zero or below are not written, which leaves only the value encoding.
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            if (input == null)
            {
                // Null is a lone 0 with no count after it, so nothing else follows for a null
                // array.
                context.OutputStream.writeVarInt(0);
                return;
            }
            context.OutputStream.writeVarInt(22);
            bool[] data = (bool[])input;
            // The count comes before the elements, so an array holding true and false is written
            // as 22, 2 and then two booleans.
            context.OutputStream.writeVarInt(data.Length);
            for (int i = 0; i < data.Length; ++i)
            {
                context.OutputStream.writeBoolean(data[i]);
            }
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            int length = context.InputStream.readVarintAsInt();
            // A negative varint means corrupt input, and it is rejected before the list or the
            // loop ever sees it.
            if (length < 0)
            {
                throw new InvalidDataException("Invalid boolean array length: " + length);
            }
            // grow with the data actually read instead of trusting the declared length up front
            List<bool> data = new List<bool>(Math.Min(length, 1024));
            for (int i = 0; i < length; ++i)
            {
                data.Add(context.InputStream.readBoolean());
            }
            return data.ToArray();
        }

        public override void deserializeFieldToObject(XDFField @field, Object targetObject, InputContext context)
        {
            bool[] data = (bool[])deserializeObject<bool[]>(context);
            @field.setFieldValue(targetObject, data);
        }

        public override void skip(InputContext context)
        {
            int length = context.InputStream.readVarintAsInt();
            if (length < 0)
            {
                throw new InvalidDataException("Invalid boolean array length: " + length);
            }
            context.InputStream.skip(length);
        }

        /// <summary>
        /// Elements are joined with commas inside braces, using bool's own text, so true and false
        /// render as {True,False} and an empty array renders as {}.
        /// </summary>
        public override void toString(InputContext context, StringBuilder stringBuilder)
        {
            bool[] data = (bool[])deserializeObject<bool[]>(context);
            stringBuilder.Append("{");
            // The loop stops one element short so that the last element gets no trailing comma;
            // the guard below appends that last element only when the array is not empty.
            for (int i = 0; i < data.Length - 1; ++i)
            {
                stringBuilder.Append(data[i]).Append(',');
            }
            if (data.Length > 0)
            {
                stringBuilder.Append(data[data.Length - 1]);
            }
            stringBuilder.Append("}");
        }
    }

}
