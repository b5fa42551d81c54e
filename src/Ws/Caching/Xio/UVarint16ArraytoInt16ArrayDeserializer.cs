using System;
using IBM.Ws.Caching.Serializer;
using Messages = IBM.Ws.Caching.Logging.Messages;

namespace IBM.Ws.Caching.Xio
{

    /// <summary>
    ///  Support deserialization of int16[] encoded as uint16[] with uvarint values
    ///  <para>
    ///  This class is only used by the native dotNet XDF framework running 
    ///  embedded. It provides a way to deserialize old uint16[] data formats 
    ///  into int16[].
    ///  </para>
    /// </summary>
    internal class UVarint16ArraytoInt16ArrayDeserializer : ShortArraySerializer
    {

        /// <summary>De-serialize an object from the output context
        /// <para>
        /// XDFTypeMapKey.UVARINT_16_ARRAY_TYPE
        /// XDFTypeMapKey.UVARINT_16_ARRAY_TYPE
        ///  uInt16[1]
        ///    varintelem
        /// </para>
        /// </summary>
        public override object deserializeObject<TValue>(InputContext context)
        {
            // read the array length
            int numberOfElements = context.InputStream.readVarintAsInt();

            // Create new array
            short[] value = new short[numberOfElements];

            for (int i = 0; i < value.Length; i++)
            {
                // read each value
                UInt16 val = (UInt16)context.InputStream.readVarintAsInt();
                // The varint is cut to 16 bits and then reinterpreted as short. For example, 40000
                // becomes -25536, which the check below rejects with an IOException.
                value[i] = (short)val;
                // Make sure we can assign

                if (value[i] < 0)
                {
                    String msg = Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new Object[] { value[i], typeof(Int16).FullName });
                    throw new System.IO.IOException(msg);
                }
            }

            return value;
        }

        /// <summary>Deserialize the object and place it in the target object</summary>
        public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
        {
            // read the length of the array
            int arrayLength = context.InputStream.readVarintAsInt();

            // Create new array
            short[] value = new short[arrayLength];

            // Each varint is cast straight to short, with no range check.
            for (int i = 0; i < value.Length; i++)
            {
                value[i] = (short)context.InputStream.readVarintAsInt();
            }

            // set the field value
            field.setFieldValue(targetObject, value);
        }
    }

}
