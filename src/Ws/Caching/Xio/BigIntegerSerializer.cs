using System;
using System.IO;
using IBM.Ws.Caching.Logging;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// IBM.Ws.Caching protocol serializable C# class representing BigInteger,
    /// in particular ulong, i.e. java.lang.BigInteger in java code.
    /// </summary>
    internal class BigIntegerSerializer : XDFFieldSerializer
    {
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            context.OutputStream.writeVarInt(14);
            writeValue(input, context);
        }

        /// <summary>
        /// Writes what deserializeObject reads: the length, then a sign byte and the 8 value bytes
        /// big-endian; a null as length NULL_VALUE.
        /// </summary>
        internal static void writeValue(Object input, OutputContext context)
        {
            if (input == null)
            {
                context.OutputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE);
                return;
            }
            ulong value = input is ulong ? (ulong)input : (ulong)Convert.ToInt64(input);
            byte[] data = new byte[9];
            data[0] = (byte)(input is ulong || (long)value >= 0 ? 0 : 0xFF);
            for (int index = 8; index > 0; index--, value >>= 8) data[index] = (byte)value;
            context.OutputStream.writeVarInt(data.Length);
            context.OutputStream.writeBytes(data, 0, data.Length);
        }

        /// <summary>
        /// Reads a big-endian two's complement value of any length but keeps at most its first 13
        /// bytes, then returns a long or ulong depending on TValue and the sign.
        /// </summary>
        public override Object deserializeObject<TValue>(InputContext context)
        {
            Type returnType = typeof(TValue);
            //java.math.BigInteger
            int totalNumBytes = context.InputStream.readVarintAsInt();
            // The null marker is checked before the length test, so a null value never throws.
            if (totalNumBytes == XDFFieldSerializer.NULL_VALUE)
            {
                return null;
            }
            if (totalNumBytes <= 0)
            {
                throw new IOException("Invalid BigInteger length: " + totalNumBytes);
            }
            //read in the XDF varint that represents the total number of bytes in our BigInteger representing an unsigned long
            byte[] data = new byte[totalNumBytes < 13 ? totalNumBytes : 13];
            context.InputStream.readFully(data);
            // Bytes past the first 13 are skipped so the stream stays aligned for the next field.
            if (totalNumBytes > data.Length)
            {
                context.InputStream.skip(totalNumBytes - data.Length);
            }
            //data is the read in byte array in big-endian

            //make twos complement io.ByteBuffer of length 13
            byte[] twosCompleStream = new byte[13];    //we need 13 bytes because we are about to transform it from a variable length value [1-9]
            totalNumBytes = totalNumBytes < 13 ? totalNumBytes : 13;
            // Right-aligns the value so a 3-byte input lands in slots 10 to 12 of the 13-byte
            // buffer.
            Array.Copy(data, 0, twosCompleStream, 13 - totalNumBytes, totalNumBytes);

            //fill the rest of the byte array up with the appropriate value

            //extract sign bit of the data to consume when padding 
            byte sign = (byte)(data[0] < 128 ? 0x00000000 : 0xFFFFFFFF); //if not a negative integer
            // Sign extension: leading slots take 0x00 for a positive value and 0xFF for a negative
            // one, so the padded value keeps its value.
            int index = 0;
            while (index < 13 - totalNumBytes)
            {
                twosCompleStream[index++] = sign;
            }

            //perform twos complement: change to negative integer as a 13 byte byte[] twosCompleStream, this emulates the BigInteger
            //2's complement equivalent from which we get our absolute value
            bool negative = data[0] >= 128;
            // Negating by inverting every byte and adding one from the low end leaves the
            // magnitude in the buffer; for example 0xFF (minus one) becomes 0x00...01.
            if (negative)
            {
                bool carryIn = true;
                for (int currIndex = 12; currIndex >= 0; currIndex--)
                {
                    int temp = twosCompleStream[currIndex] ^ 0xFF;
                    if (carryIn)
                    {
                        temp++;
                        carryIn = temp > 255;
                    }
                    twosCompleStream[currIndex] = (byte)(temp & 0xFF);
                }
            }

            //consume the ByteBuffer encoding into 13 byte byte[] bytes
            byte[] value = new byte[13];   //big endian representation of value of ulong
            // Reverses to little-endian, the byte order BitConverter reads on the usual
            // little-endian platforms; only the low 8 bytes are converted.
            for (int index2 = 12; index2 >= 0; index2--)
            {
                value[index2] = twosCompleStream[12 - index2];
            }
            for (int index3 = 8; index3 < 13; index3++)
            {
                if (value[index3] != 0)
                {
                    String msg = Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new object[] { value, (negative ? typeof(long) : typeof(ulong)).FullName });
                    throw new System.IO.IOException(msg);
                }
            }

            if (negative)
            {
                //this is a hack because BitConverter cannot handle leading byte value of 0xFF and will toss an exception, we emulate 
                //the BigInteger behaviour by casting the twos complement BigInteger representation to a long and negating 
                //its return value
                if (returnType.Equals(typeof(ulong)))
                {
                    String msg = Messages.getMsg("XDF_TYPE_CONVERSION_FAILED_CWOBJ6339", new object[] { returnType.Name, typeof(ulong).FullName });
                    throw new IOException(msg);
                }
                long returnValue = BitConverter.ToInt64(value, 0);
                // If the magnitude read as a long is still negative after negation the value did
                // not fit a long, so it is reported as too large.
                if (returnValue * -1 > 0)
                {
                    //we must throw an exception because long has exceeded or its maximum value
                    String msg = Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new object[] { returnValue * -1, typeof(long).FullName });
                    throw new System.IO.IOException(msg);
                }
                return returnValue * -1;
            }
            // Any conversion failure is reported as a capacity error for ulong.
            try
            {
                ulong returnValue = BitConverter.ToUInt64(value, 0);
                if (returnType.Equals(typeof(ulong))) return returnValue;
                // A ulong above long.MaxValue cannot be returned as a long, so it raises a
                // capacity error instead.
                if (returnType.Equals(typeof(long)) && returnValue <= long.MaxValue) return (long)returnValue;
                else if (returnType.Equals(typeof(long)) && returnValue > long.MaxValue)
                {
                    String msg = Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new object[] { returnValue, typeof(long).FullName });
                    throw new System.IO.IOException(msg);
                }

                //ulong does not fit in of primitive type returnType yet. so we return it as BigInt
                if (returnValue > long.MaxValue) return returnValue;
                else return (long)returnValue;
            }
            catch (Exception)
            {
                String msg = Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new object[] { value, typeof(ulong).FullName });
                throw new System.IO.IOException(msg);
            }
        }

        /// <summary>
        /// Picks the return type from the field's declared type so the range checks match the
        /// field.
        /// </summary>
        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            Type definedClass = field.DefinedClass;
            if (definedClass.Equals(typeof(long))) field.setFieldValue(targetObject, deserializeObject<long>(context));
            else if (definedClass.Equals(typeof(ulong))) field.setFieldValue(targetObject, deserializeObject<ulong>(context));
            else field.setFieldValue(targetObject, deserializeObject<Object>(context));
        }
         
        public override void skip(InputContext context)
        {
            int totalNumBytes = context.InputStream.readVarintAsInt();
            context.InputStream.skip(totalNumBytes);
        }

    }
}
