/*
 * Reads an int as IntegerSerializer does, but deserializeObject rejects a varint that decodes
 * below zero as a value too large for int. Field deserialization accepts any value.
 */
namespace IBM.Ws.Caching.Xio
{
using Messages = IBM.Ws.Caching.Logging.Messages;

	internal class UVarint32ToInt32Deserializer : IntegerSerializer
	{
	  public override object deserializeObject<TValue>(InputContext context)
	  {
		 int temp = context.InputStream.readVarintAsInt();
		 if (temp >= 0)
		 {
			return temp;
		 }
		 else
		 {
			string message = Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new object[] { temp, typeof(int).FullName });
			throw new System.IO.IOException(message);
		 }
	  }

	  public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
	  {
		 field.setFieldValue(targetObject, context.InputStream.readVarintAsInt());
	  }

	}

}
