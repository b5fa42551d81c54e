/*
 * Writes and reads a double[] field as a varint marker and a varint length, followed by each
 * element as a double, with a marker of 0 standing for null.
 */
using System;
using System.Text;

using IBM.Ws.Caching;
using IBM.Ws.Caching.Xio;
using IBM.Ws.Caching.Utils;


namespace IBM.Ws.Caching.Xio {
    internal class DoubleArraySerializer : XDFFieldSerializer
    {
        /// <summary>
        /// A fieldId of 0 or less writes no field id. For {1.5, 2.0} with fieldId 3, the output is
        /// varint 3, varint 23, varint 2, then the two doubles. A null input with the same fieldId
        /// writes only varint 3 and varint 0.
        /// </summary>
        public override void serializeObject(int fieldId, Object input, OutputContext context) {
            if (fieldId > 0) {
                context.OutputStream.writeVarInt(fieldId);
            }
        
            if (input == null) {
                context.OutputStream.writeVarInt(0);
                return;
            }
            
            context.OutputStream.writeVarInt(23);
            double[] array = (double[])input;
            context.OutputStream.writeVarInt(array.Length);
            for (int i = 0; i < array.Length; i++) {
                context.OutputStream.writeDouble(array[i]);
            }
        }

        /// <summary>
        /// Reading starts at the length varint, because the field id and the marker written by
        /// serializeObject are not read here. A length of 0 gives an empty array.
        /// </summary>
        public override Object deserializeObject<TValue>(InputContext context){
            int length = context.InputStream.readVarintAsInt();
            
            double[] input = new double[length];
            
            for(int i=0;i<input.Length;i++) {
                input[i] = context.InputStream.readDouble();
            }
            return input;
        }

        public override void deserializeFieldToObject(XDFField field,
        Object targetObject,
        InputContext context) {
            
            field.setFieldValue(targetObject, deserializeObject<double[]>(context));
        }

        public override void skip(InputContext context){
            deserializeObject<Object>(context);
        }

        /// <summary>
        /// Prints the elements comma-separated inside braces, so {1.5, 2.0} prints as {1.5,2} with
        /// a dot separator and an empty array prints as {}.
        /// </summary>
        public override void toString(InputContext context, StringBuilder stringBuilder)
        {
            double[] array = (double[])deserializeObject<double[]>(context);
            stringBuilder.Append("{");
            for (int i = 0; i < array.Length - 1; i++) {
                stringBuilder.Append(array[i]).Append(',');
            }
            if (array.Length > 0) {
                stringBuilder.Append(array[array.Length - 1]);
            }
            stringBuilder.Append("}");
        }
    }
}
