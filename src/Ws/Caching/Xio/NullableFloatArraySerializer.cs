using System;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    ///<summary>A specialized serializer for dealing with arrays containing a single
    /// Nullable&lt;float&gt; type.
    /// <para>This class is reusable but is not thread safe</para>
    /// </summary>
    internal class NullableFloatArraySerializer : AbstractNullableArraySerializer<float?[]>
    {
        public NullableFloatArraySerializer(SerializerFactory factory)
            : base(factory, SerializerFactory.createXDFDescriptorKey(
                145, 0))
        {
        }

        /// <summary>
        /// Layout is a varint element count, then for each element either the 11 tag followed by
        /// the float, or NULL_VALUE alone.
        /// </summary>
        public override void writeNumElementsAndData(Object input, OutputContext context)
        {
            float?[] objectArray = (float?[])input;
            context.OutputStream.writeVarInt(objectArray.Length);

            for (int i = 0; i < objectArray.Length; i++)
            {
                if (objectArray[i] != null)
                {
                    context.OutputStream.writeVarInt(11);
                    context.OutputStream.writeFloat((float)objectArray[i]);
                } else 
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
        /// float
        ///  varintelem
        /// </para>
        /// </param>
        public override object readNumElementsAndData(InputContext context)
        {
            // An empty array is just a count of 0 with no element entries.
            int numberOfElements = context.InputStream.readVarintAsInt();

            float?[] newArray = new float?[numberOfElements];

            for (int i = 0; i < newArray.Length; i++)
            {
               // Only NULL_VALUE marks an absent element. Any other tag is taken to be followed by
               // a float, so reading must mirror the tag order used by writeNumElementsAndData.
               if (context.InputStream.readVarintAsInt() != XDFFieldSerializer.NULL_VALUE) 
                {
                    newArray[i] = (float?)context.InputStream
                    .readFloat();
                }
                else
                {
                    newArray[i] = null;
                }
            }

            return newArray;
        }
    }
}
