using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Writes a char array as a type tag and a varint length followed by each char; null is written
    /// as a single zero after the optional field id.
    /// </summary>
    internal class CharArraySerializer : XDFFieldSerializer
    {
        /// <summary>
        /// Serialize a char array, preceded by the length of the array.
        /// </summary>
        /// <param name="input">
        /// The object.
        /// </param>
        /// <param name="context">
        /// The OutputContext contains stream.
        /// </param>
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            // A field id of zero or less means the value is written bare, with no field id before
            // it.
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            if (input == null)
            {
                // Zero stands for a null reference, so no length or chars follow it.
                context.OutputStream.writeVarInt(0);
                return;
            }
            context.OutputStream.writeVarInt(21);

            char[] bytes = (char[])input;
            context.OutputStream.writeVarInt(bytes.Length);
            for (int i = 0; i < bytes.Length; i++)
            {
                context.OutputStream.writeChar(bytes[i]);
            }
        }

        /// <summary>
        /// Deserialize a primitive char array.
        /// The input stream starts with the varint size of the array.
        /// </summary>
        /// <param name="context">
        /// The InputContext contains the object information and the input stream.
        /// </param>
        public override Object deserializeObject<TValue>(InputContext context)
        {
            // The type tag has already been consumed by the caller; the stream is positioned at
            // the length.
            int length = context.InputStream.readVarintAsInt();
            if (length < 0)
            {
                throw new IOException("Invalid char array length: " + length);
            }
            // An empty array comes back for a length of zero, never null.
            List<char> output = new List<char>();
            for (int i = 0; i < length; i++)
            {
                output.Add(context.InputStream.readChar());
            }
            return output.ToArray();
        }

        /// <summary>
        /// Deserialize an object from the input data.
        /// </summary>
        /// <param name="field">
        /// The XDFField which define the type information.
        /// </param>
        /// <param name="targetObject">
        /// the target runtime object.
        /// </param>
        /// <param name="context">
        /// The inputContext.
        /// </param>
        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<char[]>(context));
        }

        /// <summary>
        /// Skipping assumes each char takes one byte on the wire; the length counts chars.
        /// </summary>
        public override void skip(InputContext context)
        {
            int length = context.InputStream.readVarintAsInt();
            context.InputStream.skip(length);
        }

        /// <summary>
        /// no return
        /// </summary>
        public override void toString(InputContext context, StringBuilder stringBuilder)
        {
            // Prints the chars as "{a,b,c}"; an empty array prints "{}".
            char[] charArray = (char[])deserializeObject<char[]>(context);
            stringBuilder.Append("{");
            for (int j = 0; j < charArray.Length - 1; j++)
            {
                stringBuilder.Append(charArray[j]).Append(',');
            }
            if (charArray.Length > 0)
            {
                stringBuilder.Append(charArray[charArray.Length - 1]);
            }
            stringBuilder.Append("}");
        }
    }
}
