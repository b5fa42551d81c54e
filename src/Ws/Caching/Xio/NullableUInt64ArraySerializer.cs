using System;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Serializer for arrays of u[nsigned]long, which are called UInt64 in .NET.
    /// </summary>
    class NullableUInt64ArraySerializer : AbstractNullableArraySerializer<int?[]>
    {
        /// <summary>
        /// Constructs a serializer to handle sending and receiving arrays of u[nsigned]long (UInt64's in .NET).
        /// </summary>
        ///     
        /// <param name="factory">The backpointer to the factory that created this.</param>
        ///
        public NullableUInt64ArraySerializer(SerializerFactory factory) :
            base(factory, SerializerFactory.createXDFDescriptorKey(Constants.TCPIDS_NULLABLEUINT64ARRAY,
                                                                   new int?(0))) // Just specifying the
                                                                                 // primitive sub-type.
        {

        }

        /// <summary>
        /// Writes the element count, then per element either the ULONG type id followed by the
        /// value, or the null marker alone. A null therefore costs one varint and a value costs
        /// two.
        /// </summary>
        public override void writeNumElementsAndData(Object input, OutputContext context)
        {
            UInt64?[] myInput = (UInt64?[])input;

            context.OutputStream.writeVarInt(myInput.Length);


            for (int i = 0; i < myInput.Length; i++)
            {
                if (myInput[i].HasValue)
                {
                    context.OutputStream.writeVarInt(Constants.TCPIDS_PRIMITIVE_ULONG);
                    context.OutputStream.writeVarInt(myInput[i].Value);
                }
                else
                {
                    context.OutputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE);
                }
            }
        }

        /// <summary>
        /// Reads the layout written by writeNumElementsAndData: a count, then per element a marker
        /// that is either the null marker or a type id followed by the value.
        /// </summary>
        public override Object readNumElementsAndData(InputContext context)
        {
            int numElements = context.InputStream.readVarintAsInt();

            // A negative count cannot come from writeNumElementsAndData, so it is treated as
            // corrupt input rather than as an empty array.
            if (numElements < 0)
            {
                throw new System.IO.InvalidDataException("Invalid UInt64 array length: " + numElements);
            }

            // Grow the result as elements are actually read, so that the size of the buffer
            // follows the data in the stream rather than the announced element count.
            List<UInt64?> values = new List<UInt64?>();

            for (int i = 0; i < numElements; i++)
            {
                int idInt = context.InputStream.readVarintAsInt();

                // Any id other than the null marker is taken to mean a value follows; the id
                // itself is not checked against the ULONG type id.
                if (idInt != XDFFieldSerializer.NULL_VALUE) 
                {
                    // The next thing in the queue was a value
                    values.Add(context.InputStream.readVarintToUint64());
                }
                else
                {
                    values.Add(null);
                }
            }

            // An announced count of zero yields an empty array, not null.
            UInt64?[] retVal = values.ToArray();

            return retVal;
        }
    }
}
