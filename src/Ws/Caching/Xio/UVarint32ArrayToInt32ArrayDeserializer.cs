/*
 * Reads an array written as a varint count plus varint elements into an Int32[]. Any element that
 * reads back as a negative int is rejected with a message saying it exceeds the capacity of Int32.
 * Writing comes from IntegerArraySerializer, whose skip and toString reach this overridden
 * deserializeObject. deserializeFieldToObject repeats the same loop inline and stores the result
 * on the target field.
 */
using System;
using System.Collections.Generic;
using System.IO;

using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Unsigned Integer Array serializer.
    /// </summary>
    class UVarint32ArrayToInt32ArrayDeserializer : IntegerArraySerializer
    {
        /// <summary>
        /// Deserializes the uvarint32 array object.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override System.Object deserializeObject<TValue>(InputContext context)
        {
            int length = context.InputStream.readVarintAsInt();
            // A negative count is rejected before any element is read.
            if (length < 0)
            {
                throw new IOException("Invalid array length: " + length);
            }
            List<int> returnValue = new List<int>();

            for (int i = 0; i < length; i++)
            {
                int element = context.InputStream.readVarintAsInt();

                // Example: elements 3 and 7 give {3, 7}. If the second reads as -2, the partial
                // list is dropped and the IOException names -2 and Int32.
                if (element < 0)
                {
                    String message = Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new Object[] { element, typeof(Int32).FullName });
                    throw new IOException(message);
                }
                returnValue.Add(element);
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
            // Same count and element checks as deserializeObject, written out again; a change to
            // one loop needs the same change in the other.
            int length = context.InputStream.readVarintAsInt();
            if (length < 0)
            {
                throw new IOException("Invalid array length: " + length);
            }
            List<int> value = new List<int>();

            for (int i = 0; i < length; i++)
            {
                int element = context.InputStream.readVarintAsInt();

                if (element < 0)
                {
                    String message = Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new Object[] { element, typeof(Int32).FullName });
                    throw new IOException(message);
                }
                value.Add(element);
            }
            // The array is only stored once every element has passed the check, so a failing read
            // leaves the field untouched.
            field.setFieldValue(targetObject, value.ToArray());
        }
    }
}
