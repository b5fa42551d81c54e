/*
 * Encodes a nullable uint array as a varint element count followed by one entry per element. A
 * present value is written as marker 33 and then the value as a varint, while a null is written as
 * NULL_VALUE alone. The reader mirrors this layout. For example, {5, null} is written as 2, 33, 5,
 * NULL_VALUE.
 */
using System;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    ///<summary>A specialized serializer for dealing with arrays containing a single
    /// Nullable&lt;uint&gt; type.
    /// <para>This class is reusable but is not thread safe</para>
    /// </summary>
    internal class NullableUInt32ArraySerializer : AbstractNullableArraySerializer<UInt32?[]>
    {
        /// <summary>
        /// Registers this serializer under descriptor key 139 with domain 0 in the base class.
        /// </summary>
        public NullableUInt32ArraySerializer(SerializerFactory factory)
            : base(factory, SerializerFactory.createXDFDescriptorKey(
                139, 0))
        {
        }

        public override void writeNumElementsAndData(Object input, OutputContext context)
        {
            UInt32?[] objectArray = (UInt32?[])input;
            // The count comes first so the reader can size its array before it reads any element.
            context.OutputStream.writeVarInt(objectArray.Length);

            for (int i = 0; i < objectArray.Length; i++)
            {
                if (objectArray[i] != null)
                {
                    context.OutputStream.writeVarInt(33);
                    context.OutputStream.writeVarInt((int)objectArray[i]);
                } 
                else 
                {
                    context.OutputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE); 
                }
            }
        }


        /// <summary>De-serialize the object from the stream</summary>
        /// <param name="context">
        /// <para>container XDFTypeMapKey.UNITVALUE_ARRAY_WITH_NULL_TYPE
        ///  numberOfElements (int)
        /// </para>
        /// <para>forEachNumberOfElements:</para>
        /// <para>XDFTypeMap.WRAPPEDVALUE_UINT_VARINT_TYPE
        /// </para>
        /// <para>
        /// uint32
        ///  varintelem
        /// </para>
        /// </param>
        public override object readNumElementsAndData(InputContext context)
        {
            // A count of 0 yields an empty array, and the loop reads nothing more.
            int numberOfElements = context.InputStream.readVarintAsInt();
            UInt32?[] newArray = new UInt32?[numberOfElements];

            for (int i = 0; i < newArray.Length; i++)
            {
                // Only NULL_VALUE is tested: any other marker, not just 33, is taken to mean a
                // value follows.
                if (context.InputStream.readVarintAsInt() != XDFFieldSerializer.NULL_VALUE) 
                {
                    newArray[i] = (UInt32?)context.InputStream
                    .readVarintToUint32();
                }
                else
                {
                    // Null elements use no bytes beyond their marker.
                    newArray[i] =  null;
                }
            }

            return newArray;
        }
    }
}
