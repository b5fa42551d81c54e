/*
 * Writes an enum value as an optional field ID, the class type ID, the domain hash code and the
 * constant's name, or as 0 for null. It reads the value back from the name alone, so the caller
 * must already have consumed the type ID and hash code before deserializeObject runs.
 */
using System;
using System.Text;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    internal class EnumSerializer : XDFFieldSerializer
    {
        public EnumSerializer(XDFDescriptor xdfDesc)
        {
            this.xdfDesc = xdfDesc;
            this.enumType = xdfDesc.Type;
        }

        private XDFDescriptor xdfDesc;
        private Type enumType;

        #region XDFFieldSerializer Members

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }

            if (input == null)
            {
                context.OutputStream.writeVarInt(0);
                return;
            }

            context.OutputStream.writeVarInt(xdfDesc.ClassKey.getTypeId());
            context.OutputStream.writeVarInt(xdfDesc.ClassKey.getDomainHashCode().Value);
            // Enum.GetName returns null for a value that has no named constant, such as a
            // combination of flags. Such a value is written as an empty name, which
            // deserializeObject turns back into null.
            string enumValue = Enum.GetName(enumType, input);
            if (enumValue == null)
            {
                enumValue = "";
            }

            context.OutputStream.writeString(enumValue);
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            string name = context.InputStream.readString();
            if (name == "")
            {
                return null;
            }
            // Enum.Parse maps the stored constant name back to a value of the descriptor's enum
            // type.
            object en = Enum.Parse(enumType, name);
            return en;
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<Enum>(context));
        }

        public override void skip(InputContext context)
        {
            int size = context.InputStream.readVarintAsInt();
            context.InputStream.skip(size);
        }

        public override void toString(InputContext context, StringBuilder stringBuilder)
        {
            stringBuilder.Append(context.InputStream.readString());
        }
        #endregion
    }
}
