/*
 * Writes a float array as an optional field id, the type marker 24 (or the null marker), a varint
 * length and then each element as a float, and reads it back by the same layout. Deserializing,
 * skipping and rendering all start at the length, so the caller must already have read the field
 * id and type marker.
 */
using System.Collections.Generic;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
internal class FloatArraySerializer : XDFFieldSerializer
{
  public override void serializeObject(int fieldId, object input, OutputContext context)
  {
	 // A field id of zero or less writes no field id at all.
	 if (fieldId > 0)
	 {
		context.OutputStream.writeVarInt(fieldId);
	 }

	 if (input == null)
	 {
		context.OutputStream.writeVarInt(InputContext.NULL_VALUE);
		return;
	 }

	 context.OutputStream.writeVarInt(24);
	 float[] floatArray = (float[])input;
	 context.OutputStream.writeVarInt(floatArray.Length);
	 for (int i = 0; i < floatArray.Length; i++)
	 {
		context.OutputStream.writeFloat(floatArray[i]);
	 }
  }

  public override object deserializeObject<TValue>(InputContext context)
  {
	 int length = context.InputStream.readVarintAsInt();
	 if (length < 0)
	 {
		throw new System.IO.IOException("Invalid array length " + length);
	 }

	 List<float> floatArray = new List<float>();
	 for (int i = 0; i < length; i++)
	 {
		floatArray.Add(context.InputStream.readFloat());
	 }

	 return floatArray.ToArray();
  }

  public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
  {
	 field.setFieldValue(targetObject, deserializeObject<float[]>(context));
  }

  public override void skip(InputContext context)
  {
	 int length = context.InputStream.readVarintAsInt();
	 // The upper bound keeps length * 4 from overflowing int; for example, a length of 600,000,000
	 // would give 2,400,000,000 bytes, which is more than int.MaxValue.
	 if (length < 0 || length > int.MaxValue / 4)
	 {
		throw new System.IO.IOException("Invalid array length " + length);
	 }
	 // Skipping assumes four bytes per float, so the reader jumps past the elements without
	 // decoding them.
	 context.InputStream.skip(length * 4);
  }

  public override void toString(InputContext context, StringBuilder stringBuilder)
  {
	 float[] values = (float[])deserializeObject<float[]>(context);
	 stringBuilder.Append("{");
	 // Each element except the last is followed by a comma and the last is appended alone, so
	 // three values give "{a,b,c}" and an empty array gives "{}".
	 for (int i = 0; i < values.Length - 1; i++)
	 {
		stringBuilder.Append(values[i]).Append(',');
	 }
	 if (values.Length > 0)
	 {
		stringBuilder.Append(values[values.Length - 1]);
	 }
	 stringBuilder.Append("}");
  }
}

}
