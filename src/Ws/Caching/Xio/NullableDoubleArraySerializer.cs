using System;
using System.Collections.Generic;
using System.IO;

namespace IBM.Ws.Caching.Xio
{
    // Serializes values of the type Nullable<double>[]
    // The type Nullable<double>[] is represented by the XDF descriptor type 144.
    // The constructor for NullableDoubleArraySerializer is registered on the factory using a key with that type.
    // The serializer registered under that type works with values of type Nullable<double>[].
    
    internal class NullableDoubleArraySerializer : AbstractNullableArraySerializer<Nullable<double>[]>
	{
	   public NullableDoubleArraySerializer(SerializerFactory factory) 
        : base(factory, SerializerFactory.createXDFDescriptorKey(144, 0)){  }

		/// <summary>
		/// Wire layout: a varint count, then for each element either the marker 10 followed by the
		/// double, or NULL_VALUE alone.
		/// </summary>
		public override void writeNumElementsAndData(object input, OutputContext context)
		{
			Nullable<double>[] nullableDoubleArr = (Nullable<double>[])input;
			context.OutputStream.writeVarInt(nullableDoubleArr.Length);

			for (int i = 0; i < nullableDoubleArr.Length; i++)
			{
				if ( nullableDoubleArr[i].HasValue && (nullableDoubleArr[i] != null))
				{
					context.OutputStream.writeVarInt(10);
					context.OutputStream.writeDouble( nullableDoubleArr[i].Value );
				} 
				else 
				{
					context.OutputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE);
				}
			}
		}
		
		public override object readNumElementsAndData(InputContext context)
		{ 
			int len = context.InputStream.readVarintAsInt();
			if (len < 0)
				throw new IOException("Invalid array length: " + len);
			List<Nullable<double>> result = new List<Nullable<double>>();
			
			for (int i = 0; i < len; i++)
			{
				// Any marker other than NULL_VALUE is read as a present value, so the marker
				// number itself is not checked.
				if ( context.InputStream.readVarintAsInt() != XDFFieldSerializer.NULL_VALUE)
				{  
					result.Add(context.InputStream.readDouble());
				} 
				else 
				{	
					result.Add(null);
				}
			}
			
			// A negative length is rejected above. A length of 0 yields an empty array.
			return result.ToArray();
		}
	}
 }
