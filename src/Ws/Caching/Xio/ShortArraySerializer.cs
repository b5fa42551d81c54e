/*
 * Writes a short array as an optional field id, the type marker 25 (or the null marker), a varint
 * length and then each element as a varint, and reads back from the length onward.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
using Int16 = System.Int16;

	internal class ShortArraySerializer : XDFFieldSerializer
	{
	  public override void serializeObject(int fieldId, object input, OutputContext context)
	  {
		 if (fieldId > 0)
		 {
			context.OutputStream.writeVarInt(fieldId);
		 }

		 if (input == null)
		 {
			context.OutputStream.writeVarInt(InputContext.NULL_VALUE);
			return;
		 }

		 context.OutputStream.writeVarInt(25);
		 short[] shortArray = (short[])input;
		 context.OutputStream.writeVarInt(shortArray.Length);
		 for (int i = 0; i < shortArray.Length; i++)
		 {
			// Each short is widened to int and written as a varint, so elements do not have a
			// fixed width.
			context.OutputStream.writeVarInt(shortArray[i]);
		 }

	  }

	  public override object deserializeObject<TValue>(InputContext context)
	  {
		 int length = context.InputStream.readVarintAsInt();
		 if (length < 0)
		 {
			throw new System.IO.IOException("Invalid array length " + length);
		 }

		 List<short> shortArray = new List<short>();
		 for (int i = 0; i < length; i++)
		 {
			// The cast keeps only the low 16 bits of the decoded int, so a value outside short
			// range wraps around.
			shortArray.Add((short)context.InputStream.readVarintAsInt());
		 }

		 return shortArray.ToArray();
	  }

	  public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
	  {
		 field.setFieldValue(targetObject, deserializeObject<short[]>(context));
	  }

	  /// <summary>
	  /// Because the elements vary in width, skipping has to decode the whole array rather than
	  /// jump over a computed byte count.
	  /// </summary>
	  public override void skip(InputContext context)
	  {
		 deserializeObject<object>(context);
	  }

	  public override void toString(InputContext context, StringBuilder stringBuilder)
	  {
		 // The text output has the form "{1,2,3}", and an empty array gives "{}".
		 short[] values = (short[])deserializeObject<short[]>(context);
		 stringBuilder.Append("{");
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
