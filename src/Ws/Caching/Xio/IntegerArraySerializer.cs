using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Integer Array serializer.
    /// </summary>
    class IntegerArraySerializer : XDFFieldSerializer
    {
        /// <summary>
        /// Serializes the Integer array
        /// </summary>
        /// <param name="fieldId">The field identifier.</param>
        /// <param name="input">The input.</param>
        /// <param name="context">The context.</param>
        public override void serializeObject(int fieldId, object input, OutputContext context)
        {
            // Throws InvalidCastException when the input is not an int[].
            int[] value = (int[])input;
            // A field id of zero or less writes no id, as for a bare array value.
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }

            // Type tag for an integer array; the reader is expected to have consumed it before
            // deserializeObject runs.
            context.OutputStream.writeVarInt(20);

            int length = value.Length;

            // Layout is the count followed by one varint per element, so {5,-1} writes 2, 5, -1.
            context.OutputStream.writeVarInt(length);

            for (int i = 0; i < length; i++)
            {
                context.OutputStream.writeVarInt(value[i]);
            }
        }

        /// <summary>
        /// Deserializes the Integer array  object.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override System.Object deserializeObject<TValue>(InputContext context)
        {
            int length = context.InputStream.readVarintAsInt();
            // Rejects a negative count from corrupt input before any elements are read.
            if (length < 0)
            {
                throw new IOException("Invalid array length: " + length);
            }
            List<int> returnValue = new List<int>();
            for (int i = 0; i < length; i++)
            {
                returnValue.Add(context.InputStream.readVarintAsInt());
            }
            return returnValue.ToArray();
        }

        /// <summary>
        /// Deserializes the field to object.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="targetObject">The target object.</param>
        /// <param name="context">The context.</param>
        public override void deserializeFieldToObject(XDFField field, Object targetObject, 
            InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<int[]>(context));
        }

        /// <summary>
        /// Skips the Integer array
        /// </summary>
        /// <param name="context">The context.</param>
        public override void skip(InputContext context)
        {
            // Skipping still decodes every element, because varints have no fixed width to jump
            // over.
            deserializeObject<Object>(context);
        }


        /// <summary>
        /// Convert Basic array to string
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="stringBuilder">The string builder.</param>
        public override void toString(InputContext context, System.Text.StringBuilder stringBuilder)
        {
            // Writes values comma-separated in braces; an empty array gives {}.
            int[] values = (int[])deserializeObject<int[]>(context);
            stringBuilder.Append("{");
            for (int i = 0; i < values.Length - 1; i++)
            {
                stringBuilder.Append(values[i]).Append(',');
            }
            if (values.Length > 0)
            {
                stringBuilder.Append(values[values.Length - 1]);
            }
            stringBuilder.Append("}");
        }
    }
}
