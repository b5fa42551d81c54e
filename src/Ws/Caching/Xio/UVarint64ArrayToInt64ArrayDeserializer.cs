/*
 * Reads a long array in the same layout as LongArraySerializer but rejects any element that reads
 * as negative, with an IOException carrying a message looked up by key. Writing is inherited
 * unchanged. The inherited skip and toString call this deserializeObject, so they apply the same
 * check. deserializeFieldToObject repeats the read inline instead of calling deserializeObject.
 */
using System;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    class UVarint64ArrayToInt64ArrayDeserializer : LongArraySerializer
    {
        public override Object deserializeObject<TValue>(InputContext context)
        {
            int length = (context.InputStream.readVarintAsInt());
            if (length < 0)
            {
                throw new System.IO.IOException("XDF Internal Error: invalid array length " + length);
            }
            List<long> value = new List<long>();

            for (int i = 0; i < length; i++)
            {
                long element = context.InputStream.readVarintAsLong();
                // One negative element fails the whole read; the message receives that value and
                // the full name of long.
                if (element < 0)
                {
                    string errorMsg = IBM.Ws.Caching.Logging.Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new Object[]{ element, typeof(long).FullName });
                    throw new System.IO.IOException(errorMsg);
                }
                value.Add(element);
            }

            return value.ToArray();
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            int length = (context.InputStream.readVarintAsInt());
            if (length < 0)
            {
                throw new System.IO.IOException("XDF Internal Error: invalid array length " + length);
            }
            List<long> value = new List<long>();

            for (int i = 0; i < length; i++)
            {
                long element = context.InputStream.readVarintAsLong();
                if (element < 0)
                {
                    string errorMsg = IBM.Ws.Caching.Logging.Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new Object[]{element, typeof(long).FullName});
                    throw new System.IO.IOException(errorMsg);
                }
                value.Add(element);
            }

            // The field is set only after every element has passed, so a failed read leaves the
            // target field unchanged.
            field.setFieldValue(targetObject, value.ToArray());
        }

    }
}
