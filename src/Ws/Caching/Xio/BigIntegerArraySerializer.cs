/*
 * Serializes arrays of 64-bit integers as a varint element count followed by each value, and reads
 * them back as an Int64[]. When an element comes back as a boxed UInt64, it returns a UInt64[]
 * instead. The base class receives the descriptor key and wraps these two methods with its
 * nullable-array handling.
 */
using System;
using System.Collections.Generic;
using System.IO;

using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    class BigIntegerArraySerializer : AbstractNullableArraySerializer<Int64[]>
    {
        /// <summary>
        /// Used only for reading elements; writing goes through the static
        /// BigIntegerSerializer.writeValue instead.
        /// </summary>
        XDFFieldSerializer bigIntegerSerializer;

        public BigIntegerArraySerializer(SerializerFactory factory)
            : base(factory, SerializerFactory.createXDFDescriptorKey(149, 0))
        {
            this.bigIntegerSerializer = new BigIntegerSerializer();
        }

        public override void writeNumElementsAndData(object input, OutputContext context)
        {
            Array values = (Array)input;
            // The count goes first so the reader knows how many elements to pull; an empty array
            // writes only a zero count.
            context.OutputStream.writeVarInt(values.Length);
            foreach (object value in values) BigIntegerSerializer.writeValue(value, context);
        }

        public override object readNumElementsAndData(InputContext context)
        {
            int numElements = context.InputStream.readVarintAsInt();
            // A negative count is rejected before anything is allocated.
            if (numElements < 0)
            {
                throw new IOException("Invalid array length: " + numElements);
            }
            List<Object> elements = new List<Object>();
            for (int i = 0; i < numElements; i++)
            {
                Object element = bigIntegerSerializer.deserializeObject<object>(context);

                // Elements of this array type cannot be null, so one null element fails the whole
                // read.
                if (element == null)
                {
                    String message = Messages.getMsg("XDF_NULL_VALUE_FOR_NON_NULLABLE_FIELD_CWOBJ6335",
                        new Object[] { null, typeof(Int64[]).FullName });
                    throw new IOException(message);
                }
                elements.Add(element);

            }
            Object[] returnObject = elements.ToArray();
            try
            {
                Int64[] copy = new Int64[returnObject.Length];
                // Array.Copy unboxes each object into Int64 and throws if any element is not a
                // boxed Int64. For example, [5L, 7UL] fails here and sends control to the UInt64
                // path below.
                Array.Copy(returnObject, copy, returnObject.Length);
                return copy;
            }
            catch (Exception)
            {
                UInt64[] copy = new UInt64[returnObject.Length];

                for (int i = 0; i < returnObject.Length; i++)
                {
                    if (returnObject[i].GetType().Equals(typeof(Int64)))
                    {
                        // A negative Int64 has no UInt64 value: [5L, 7UL] becomes {5, 7}, while
                        // [-1L, 7UL] throws. Any element that is neither Int64 nor UInt64 fails
                        // the cast on the else branch.
                        if ((Int64)returnObject[i] >= 0)
                        {
                            copy[i] = (UInt64)((Int64)returnObject[i]);
                        }
                        else
                        {
                            String message = Messages.getMsg("XDF_TYPE_CONVERSION_FAILED_CWOBJ6339", new Object[] { typeof(Int64).FullName, typeof(UInt64).FullName });
                            throw new IOException(message);
                        }
                    }
                    else
                    {
                        copy[i] = (UInt64)returnObject[i];
                    }
                    
                }
                return copy;
            }
        }
    }
}
