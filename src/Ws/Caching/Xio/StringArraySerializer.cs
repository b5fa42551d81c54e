using System;
using System.Collections.Generic;
using System.IO;

namespace IBM.Ws.Caching.Xio
{
        /// <summary>
        /// String serializer.
        /// </summary>
        class StringArraySerializer : XDFFieldSerializer
        {

            /// <summary>
            /// Serializes the String array
            /// </summary>
            /// <param name="fieldId">The field identifier.</param>
            /// <param name="input">The input.</param>
            /// <param name="context">The context.</param>
            public override void serializeObject(int fieldId, object input, OutputContext context)
            {
                if (fieldId > 0)
                {
                    context.OutputStream.writeVarInt(fieldId);
                }
                // Type tag for a string array.
                context.OutputStream.writeVarInt(29);
                String[] strArray = (String[])input;

                int length = strArray.Length;
                context.OutputStream.writeVarInt(length);

                // Each element has a presence flag first: 0 for null, 1 followed by the string.
                // {"a",null} writes 2, 1, "a", 0.
                for (int i = 0; i < length; i++)
                {
                    // To handle null strings
                    if (strArray[i] == null)
                    {
                        context.OutputStream.writeVarInt(0);
                    }
                    else
                    {
                        context.OutputStream.writeVarInt(1);
                        context.OutputStream.writeString(strArray[i]);
                    }
                }
            }

            /// <summary>
            /// Deserializes the String array  object.
            /// </summary>
            /// <param name="context">The context.</param>
            /// <returns></returns>       
            public override System.Object deserializeObject<TValue>(InputContext context)
            {
                int length = context.InputStream.readVarintAsInt();
                if (length < 0)
                {
                    throw new IOException("Invalid array length: " + length);
                }
                List<String> returnValue = new List<String>();
                for (int i = 0; i < length; i++)
                {
                    // To handle null strings
                    int type = context.InputStream.readVarintAsInt();

                    // Any non-zero flag counts as present, not only 1.
                    if (type != 0)
                    {
                        returnValue.Add(context.InputStream.readString());
                    }
                    else
                    {
                        returnValue.Add(null);
                    }
                }
                return returnValue.ToArray();
            }

            /// <summary>
            /// Deserializes the field to object.
            /// </summary>
            /// <param name="field">The field.</param>
            /// <param name="targetObject">The target object.</param>
            /// <param name="context">The context.</param>
            public override void deserializeFieldToObject(XDFField field, 
                Object targetObject, InputContext context)
            {
                field.setFieldValue(targetObject, deserializeObject<Object>(context));
            }

            /// <summary>
            /// Skips the String array
            /// </summary>
            /// <param name="context">The context.</param>
            public override void skip(InputContext context)
            {
                deserializeObject<Object>(context);
            }
        }
}
