/*
 * Encodes an int as an optional field id, the type marker 2 and the value as a varint. Every read
 * path, including skip and hashCode, consumes exactly one varint, so the caller must already have
 * read the field id and marker. hashCode returns the value itself.
 */
namespace IBM.Ws.Caching.Xio
{
	internal class IntegerSerializer : XDFFieldSerializer
	{
	  public override void serializeObject(int fieldId, object input, OutputContext context)
	  {
		 if (fieldId > 0)
		 {
			context.OutputStream.writeVarInt(fieldId);
		 }

		 context.OutputStream.writeVarInt(2);

		 context.OutputStream.writeVarInt((int)input);

	  }

	  public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
	  {
		 field.setFieldValue(targetObject, context.InputStream.readVarintAsInt());
	  }

	  public override object deserializeObject<TValue>(InputContext context)
	  {
		 return context.InputStream.readVarintAsInt();
	  }

	  public override void skip(InputContext context)
	  {
		 context.InputStream.readVarintAsInt();
	  }

	  public override int hashCode(PartitionContext context)
	  {
		 return context.InputStream.readVarintAsInt();
	  }


	}

}
