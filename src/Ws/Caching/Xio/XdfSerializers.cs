using System;
using Google.ProtocolBuffers.DescriptorProtos;
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;
using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Logging;
namespace IBM.Ws.Caching.Xio {
    internal class StringSerializer : XDFFieldSerializer
    {

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            // A field id of 0 or less means no field tag is written, for example for a bare value.
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            // Marker 0 means null and nothing follows. Marker 1 is followed by the string.
            if (input == null)
            {
                context.OutputStream.writeVarInt(0);
                return;
            }
            context.OutputStream.writeVarInt(1);
            context.OutputStream.writeString((String)input);
        }

        /// <summary>
        /// Reads the string directly, without the 0/1 marker, so the caller must already have
        /// consumed it.
        /// </summary>
        public override Object deserializeObject<TValue>(InputContext context)
        {
            return context.InputStream.readString();
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<String>(context));
        }

        public override void skip(InputContext context)
        {
            // Assumes a varint length prefix followed by the string bytes, as written by
            // writeString.
            int stringLength = context.InputStream.readVarintAsInt();
            context.InputStream.skip(stringLength);
        }



    }

    internal class DoubleSerializer : XDFFieldSerializer
    {
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            // 10 is the type marker written before every double. A null input fails the unboxing
            // cast.
            context.OutputStream.writeVarInt(10);
            context.OutputStream.writeDouble((Double)input);
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            return context.InputStream.readDouble();
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, (Double)deserializeObject<Double>(context));
        }

        public override void skip(InputContext context)
        {
            context.InputStream.readDouble();
        }



    }

    internal class DecimalSerializer : XDFFieldSerializer {

        private static uint NEGATIVE_INDICATOR = 0x80000000;
        private static int SCALE_MASK = 0x7fffffff;
        private static int MAX_SUPPORTED_BYTES = 12; //96 bits total

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            // 15 is the decimal type marker. Layout: a varint length, the big-endian
            // two's-complement magnitude bytes, then a varint scale.
            context.OutputStream.writeVarInt(15); //DecimalExperiment
            decimal d = (Decimal)input;
            //Retrieve the decimal bits from the object directly rather than
            //going through a parse.
            Int32[] bits = Decimal.GetBits(d);
            //Need to grab the sign out of the 4th Int32 position
            Boolean isNegative = (bits[3] & NEGATIVE_INDICATOR) == NEGATIVE_INDICATOR;
            //Need to shift the scale back to its proper position
            Int32 scale = (bits[3] & SCALE_MASK) >> 16;
            //Special handling for -0.0m which 0.0m returns as a valid number
            //We need to store -0.0m as 0.0m as would happen if you converted
            //-0.0 to a byte or int
            if (isNegative && d == 0) isNegative = false;
            Byte[] workingArray = new Byte[MAX_SUPPORTED_BYTES];
            int counter = 0;
            //Break the the Int32 bit values into a 12 byte value (.NET)
            for (int i = 2; i >= 0; i--)
            {
                workingArray[counter++] = (Byte)((bits[i] >> 24) & 0xFF);
                workingArray[counter++] = (Byte)((bits[i] >> 16) & 0xFF);
                workingArray[counter++] = (Byte)((bits[i] >> 8) & 0xFF);
                workingArray[counter++] = (Byte)(bits[i] & 0xFF);
            }

            Boolean useSignExtension = false;
            if (!isNegative)
            {
                counter = 0;
                //Determine how far we have to shift left to remove duplicate
                //leading "0" positions
                while (workingArray[counter] == 0 && counter < MAX_SUPPORTED_BYTES - 1)
                    counter++;
                //We want to check if the very next bit after the null 
                //char is "1" because if that is the case we can't remove 
                //the leading null char as it would make the number negative.
                if ((workingArray[counter] & 0x80) == 0x80)
                {
                    if (counter > 0)
                    {
                        counter--;
                    }
                    else
                    {
                        //If we are in this case we have a leading char of "1" and
                        //a possible leading null char to the left of it.  We need
                        //to write the value out so that the null char will remain
                        //to the left of the "1" char so the remote side doesn't
                        //convert it to a negative value
                        useSignExtension = true;
                    }
                }
            }
            else
            {
                //In the case of a negative integer we are going to remove leading
                //"1" char values
                Int32 carry = 1;
                Int32 workingValue = 0;
                //Invert the bits i.e...1001 converts to 0110, etc and 1 if carry
                for (counter = MAX_SUPPORTED_BYTES - 1; counter >= 0; counter--)
                {
                    workingValue = (Int32)(((Byte)(~workingArray[counter])) + carry);
                    carry = workingValue >> 8;
                    workingArray[counter] = (Byte)(workingValue & 0xFF);
                }

                //When removing leading "1" char values if we reach a value that
                //the leading bit is "0" we want to keep the leading "1" char so
                //as to not change the sign on the receiving side
                counter = 0;
                // Skips leading 0xFF bytes. Example: -1 becomes ...FF FF, which trims to the
                // single byte FF.
                while (workingArray[counter] == 0xFF && counter < MAX_SUPPORTED_BYTES - 1)
                    counter++;
                // If the kept byte's top bit is clear, one 0xFF byte is restored so the value
                // still reads as negative. Example: -200 is written as FF 38.
                if ((workingArray[counter] & 0x80) == 0)
                {
                    if (counter > 0)
                    {
                        counter--;
                    }
                    else
                    {
                        //If we are in this case we have a leading char of "0" and
                        //a possible leading FF char to the left of it.  We need
                        //to write the value out so that the FF char will remain
                        //to the left of the "0" char so the remote side doesn't
                        //convert it to a positive value
                        useSignExtension = true;
                    }
                }
            }
            if (!useSignExtension)
            {
                //We write out the trimmed array
                Int32 lengthToWrite = MAX_SUPPORTED_BYTES - counter;
                context.OutputStream.writeVarInt(lengthToWrite);
                context.OutputStream.writeBytes(workingArray, counter, lengthToWrite);
            }
            else
            {
                //Write out the bytes plus a leading sign extended byte
                //Writing out an extra byte is still shorter than what we would
                //get if we would border an integer instead of a decimal.
                Int32 lengthToWrite = MAX_SUPPORTED_BYTES + 1;
                // Prefixes one extra byte so the value has 13 bytes, one more than the maximum of
                // 12.
                Byte signExtension = (Byte)(isNegative ? 0xFF : 0x00);
                context.OutputStream.writeVarInt(lengthToWrite);
                context.OutputStream.writeByte(signExtension);
                context.OutputStream.writeBytes(workingArray, 0, MAX_SUPPORTED_BYTES);
            }
            //Write out the value for the scale (Should be ~0-28)
            context.OutputStream.writeVarInt(scale);
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            //Simple helper method to reconstruct the Decimal value writen to
            //the output stream
            int size = context.InputStream.readVarintAsInt();
            byte[] workingArray = new Byte[MAX_SUPPORTED_BYTES];
            // The sign comes from the top bit of the first byte written, before any sign-extension
            // byte is dropped.
            byte testByte = context.InputStream.peekByte();
            Boolean isNegative = (testByte & 0x80) == 0x80;
            if (size > MAX_SUPPORTED_BYTES)
            {
                // A 13-byte value is accepted only if its extra leading byte is pure sign (0x00 or
                // 0xFF). Anything else cannot fit in 96 bits.
                if ((size == MAX_SUPPORTED_BYTES + 1 && (testByte & 0xFF) == 0xFF)
                    || (testByte == 0))
                {
                    context.InputStream.readByte();
                    size--;
                }
                else
                {
                    throw new System.OverflowException("Value was too large for a Decimal.");
                }
            }
            // The bytes are right-aligned into the 12-byte buffer. Example: a size of 2 fills
            // indices 10 and 11, and the rest stays 0.
            context.InputStream.readFully(workingArray, MAX_SUPPORTED_BYTES - size, size);
            int scale = context.InputStream.readVarintAsInt();
            if (isNegative)
            {
                Int32 carry = 1;
                Int32 workingValue = 0;
                // Negates only the bytes that were read back into the magnitude. The zero padding
                // above them is left alone, so the magnitude comes out correctly.
                for (int i = MAX_SUPPORTED_BYTES - 1; i >= (MAX_SUPPORTED_BYTES - size); i--)
                {
                    workingValue = (Int32)(((Byte)(~workingArray[i])) + carry);
                    carry = workingValue >> 8;
                    workingArray[i] = (Byte)(workingValue & 0xFF);
                }
            }
            //Compile up the value to pass to the construtor as the Int32 bit representation
            Int32[] workingInts = new Int32[3];
            int counter = 0;
            workingInts[0] = (Int32)((workingArray[counter++] << 24) | (workingArray[counter++] << 16) | (workingArray[counter++] << 8) | (workingArray[counter++]));
            workingInts[1] = (Int32)((workingArray[counter++] << 24) | (workingArray[counter++] << 16) | (workingArray[counter++] << 8) | (workingArray[counter++]));
            workingInts[2] = (Int32)((workingArray[counter++] << 24) | (workingArray[counter++] << 16) | (workingArray[counter++] << 8) | (workingArray[counter++]));
            // The decimal constructor takes the words low, mid, high. workingInts[2] holds the
            // lowest 32 bits. A scale above 28 makes the constructor throw.
            decimal retVal = new decimal(workingInts[2], workingInts[1], workingInts[0], isNegative, (byte)scale);
            return retVal;
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, (decimal)deserializeObject<decimal>(context));
        }

        public override void skip(InputContext context)
        {
            //Need to skip both the array length and also the scale value
            int length = context.InputStream.readVarintAsInt();
            context.InputStream.skip(length);
            context.InputStream.readVarintAsInt();
        }



    }
}
