using System;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    // <summary>
    // A serialized DateTime has a header content "12" that represents serializationFormat = 4. 
    // This is a legacy serializationFormat. Because (a) it is handled differently from other
    // built-in types, in which the id is returned in the inputStream; and (b) Java
    // handles DateTime data separately, we have to add an independent class.</summary>
    [Obsolete]
    internal class DateTimeSerializer : XDFFieldSerializer
    {
        /// <summary>
        /// This writes the older Java-compatible DateTime format: an optional field ID, then the
        /// type code, then three parts.
        /// </summary>
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            // A fieldId of 0 or below means the value is at the top level, so no field ID is
            // written.
            if (fieldId > 0)
            {
                // We only need to write fieldid no matter what mode is. If no fieldId, treat it as top and does not need this fieldId
                context.OutputStream.writeVarInt(fieldId);
            }

            //The serialized DateTime has three parts: 1, VarInt; 2, VarInt; 3, INT32.            
            context.OutputStream.writeVarInt((int)XDFTypeConstant.TypeOldMiliSecondDateTime);
            // The cast throws if input is not a DateTime; a null input also fails here.
            DateTime value = (DateTime)input;
            // The helper returns three longs. Their order must match the read order in
            // deserializeObject and skip.
            long[] arrLongs = XDFDateTimeHelper.ConvertLocalDateTimeToUtcJava(value);
            context.OutputStream.writeVarInt(arrLongs[0]);
            context.OutputStream.writeVarInt(arrLongs[1]);
            // The third part is written as a fixed 32-bit int, so any part of arrLongs[2] beyond
            // int range is cut off by the cast.
            context.OutputStream.writeInt((int)arrLongs[2]);

        }

        /// <summary>
        /// This reads only the three parts. The type code written by serializeObject is not read
        /// here, so the stream must already be past it.
        /// </summary>
        public override object deserializeObject<TValue>(InputContext context)
        {
            //The serialized DateTime has three parts: 1, VarInt; 2, VarInt; 3, INT32. 
            long utcMiliseconds = context.InputStream.readVarintAsLong();
            // The read order must match the write order: varint, varint, fixed int.
            long subMicroSeconds = context.InputStream.readVarintAsLong();
            int nanoSeconds = context.InputStream.readInt();

            // The result is converted back to local time; serializeObject converted local time to
            // UTC.
            DateTime value = XDFDateTimeHelper.ConvertUtcJavaMiliSecondToLocalDateTime(utcMiliseconds, subMicroSeconds, nanoSeconds);
            return value;
        }

        /// <summary>
        /// The value is stored into targetObject's field as a DateTime.
        /// </summary>
        public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<DateTime>(context));
        }

        // <summary>
        // Read serialized data without deserializing it.</summary>
        public override void skip(InputContext context)
        {
            //The serialized DateTime has three parts: 1, VarInt; 2, VarInt; 3, INT32. 
            context.InputStream.readVarintAsLong();
            // skip must read exactly the same parts as deserializeObject, or the stream will be
            // out of position for the next field.
            context.InputStream.readVarintAsLong();
            context.InputStream.readInt();
        }
    }
}
