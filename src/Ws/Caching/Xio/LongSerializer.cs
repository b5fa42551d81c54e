using IBM.Ws.Caching.Serializer;
using System;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
	internal class LongSerializer : XDFFieldSerializer
	{

        public override void serializeObject(int fieldId, object input, OutputContext context)
		{
			// The field id is written only when positive; zero or less writes just the type id and
			// value.
			if (fieldId > 0)
			{
				context.OutputStream.writeVarInt(fieldId);
			}

            ////XDF Identifier for Long.....
            context.OutputStream.writeVarInt(3);

			context.OutputStream.writeVarInt((long)input);
		}

        public override object deserializeObject<TValue>(InputContext context)
		{
            return context.InputStream.readVarintAsLong();
		}

		public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
		{
            field.setFieldValue(targetObject, context.InputStream.readVarintAsLong());
		}

		public override void skip(InputContext context)
		{
			// The value is still read so the stream stays aligned for the next field.
			context.InputStream.readVarintAsLong();
		}

		///
		/// <summary>
		/// Performs a partial XDF deserialization to create a hash code based on
		/// the serialized pieces of the object.  The object or simple
		/// type starts immediately following the smple Type id.
		/// </summary>
		/// <param name="context">        the InputContext for the partial deserialization </param>
		/// <returns>               the hashcode value generated from the serialize fields. </returns>
		public override int hashCode(PartitionContext context)
		{
			long o_i = context.InputStream.readVarintAsLong();
            byte[] longBytes = BitConverter.GetBytes(o_i);
            ulong uint64 = BitConverter.ToUInt64(longBytes, 0);
            // Unsigned shift so high bits fill with zeros, then XOR folds the high half into the
            // low half and the cast keeps the low 32 bits. E.g. 0x0000000100000005 gives 1 ^ 5 =
            // 4.
            int result = (int)(uint64 ^ uint64 >> 32);
			return result;
		}
	}
}
