/*
 * Serializes a DateTime as a class key followed by three varints: two values from
 * XDFDateTimeHelper, then a kind code. It reads the same three values back in the same order. The
 * read side does not consume the field id or the class key, so the stream must already be
 * positioned past them.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    internal class DateTimeSerializer2 : XDFFieldSerializer
    {
            public override void serializeObject(int fieldId, Object input, OutputContext context)
            {
                if (fieldId > 0)
                {
                    context.OutputStream.writeVarInt(fieldId);
                }

                context.writeClassKey(159, 0);

                System.DateTime curTime = (System.DateTime)input;

                // The helper splits the value into two parts; the second is narrowed to int before
                // writing, and deserializeObject reads it back with readVarintAsInt.
                long[] ticksTemp = XDFDateTimeHelper.ConvertDateTimeToJavaUTC_V2(curTime);
                context.OutputStream.writeVarInt(ticksTemp[0]); //write date
                context.OutputStream.writeVarInt((int)ticksTemp[1]); //write time

                // Kind code: Utc writes 0, Unspecified writes 1, and any other kind (Local) writes
                // 2.
                if (curTime.Kind == System.DateTimeKind.Utc)
                {
                    context.OutputStream.writeVarInt(0);
                }
                else if (curTime.Kind == System.DateTimeKind.Unspecified)
                {
                    context.OutputStream.writeVarInt(1);
                }
                else
                {
                    context.OutputStream.writeVarInt(2);
                }
            }

            public override Object deserializeObject<TValue>(InputContext context)
            {
                Int64 longTicks = context.InputStream.readVarintAsLong();//long datetime                              
                int millis = context.InputStream.readVarintAsInt();  //millisecond
                int kindNum = context.InputStream.readVarintAsInt(); //datetimekind

                System.DateTime curTime = XDFDateTimeHelper.ConvertDatetimeV2ToCSharpType(longTicks, millis, kindNum);
                return curTime;
            }

            public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
            {
                field.setFieldValue(targetObject, deserializeObject<DateTime>(context));
            }

            public override void skip(InputContext context)
            {
                // Must read exactly the three varints that deserializeObject reads, so the stream
                // stays aligned with the next field.
                context.InputStream.readVarintAsLong();//long datetime                              
                context.InputStream.readVarintAsInt();  //millisecond
                context.InputStream.readVarintAsInt(); //datetimekind         
            }
        }
}
