/*
 * Writes an array as a varint element count followed by one value per element. It reads the array
 * back as a Nullable<long>[] or, if the elements cannot be copied into long slots, as a
 * Nullable<ulong>[]. Reading first collects every element as an object through the
 * bigIntegerSerializer field. It then tries a bulk typed copy and falls back to converting element
 * by element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    // Deserializes values of the type Nullable<BigInteger>[], where BigInteger can be represented as long or ulong.
    class NullableBigIntegerArraySerializer : AbstractNullableArraySerializer<Nullable<long>[]>
    {
        XDFFieldSerializer bigIntegerSerializer;

        public NullableBigIntegerArraySerializer(SerializerFactory factory)
            : base(factory, SerializerFactory.createXDFDescriptorKey(148, 0))
        {
            bigIntegerSerializer = new BigIntegerSerializer();
        }

        public override void writeNumElementsAndData(object input, OutputContext context)
        {
            Array values = (Array)input;
            context.OutputStream.writeVarInt(values.Length);
            foreach (object value in values) BigIntegerSerializer.writeValue(value, context);
        }

        public override object readNumElementsAndData(InputContext context)
        {
            // A negative count is rejected before any element is read; zero yields an empty array.
            int len = context.InputStream.readVarintAsInt();
            if (len < 0)
                throw new IOException("Invalid array length: " + len);
            List<object> values = new List<object>();

            for (int i = 0; i < len; i++)
            {
                values.Add(bigIntegerSerializer.deserializeObject<object>(context));
            }
            object[] objectArray = values.ToArray();

            // A deserialized BigInteger could be either 
            // of type Nullable<long>[] (signed) or Nullable<ulong>[] (unsigned) depending on the semantics of database column.
            // When the values cannot be copied as long, we try to convert them to ulong. The conversion
            // fails for negative long values.
            try
            {
                Nullable<long>[] result = new Nullable<long>[objectArray.Length];
                // Array.Copy unboxes each object into the Nullable<long> slot, so an element that
                // is neither null nor a boxed long (for example a boxed ulong) makes the copy
                // throw and sends control to the catch block.
                Array.Copy(objectArray, result, objectArray.Length);
                return result;
            }
            catch (Exception)
            {
                Nullable<ulong>[] result = new Nullable<ulong>[objectArray.Length];
                for (int i = 0; i < objectArray.Length; i++)
                {
                    if (objectArray[i] != null && objectArray[i].GetType().Equals(typeof(long)))
                    {
                        // A boxed long 5 becomes ulong 5, while -1 has no unsigned equivalent and
                        // ends the read with an IOException.
                        if ((long)objectArray[i] >= 0)
                        {
                            result[i] = (ulong)(long)objectArray[i];
                        }
                        else
                        {
                            String msg = Messages.getMsg("XDF_TYPE_CONVERSION_FAILED_CWOBJ6339", new object[] { typeof(Nullable<long>).FullName, typeof(Nullable<ulong>).FullName });
                            throw new IOException(msg);
                        }
                    }
                    else if (objectArray[i] != null)
                    {
                        // Other non-null values, such as a boxed ulong, are cast directly; a value
                        // of any other type makes this cast throw out of the method.
                        result[i] = (Nullable<ulong>)objectArray[i];
                    }
                    else
                    {
                        result[i] = null;
                    }
                }
                return result;
            }
        }
    }
}
