/*
 * Serializes a value whose runtime type may differ from its declared class. If the runtime type's
 * full name matches the descriptor's class, the serializer given to the constructor does the work.
 * Otherwise the factory's descriptor for the runtime type supplies the serializer.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    class CheckTypeSerializer : GenericClassSerializer
    {
        private XDFFieldSerializer rootSerializer = null;
        private String originalClassName = null;
        public CheckTypeSerializer(XDFDescriptor originalDesc, XDFFieldSerializer definedTypeSerializer) : base(originalDesc)
        {
            rootSerializer = definedTypeSerializer;
            originalClassName = originalDesc.ClassName;
        }

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (input == null)
            {
                // A fieldId of 0 writes no tag, so only the 0 null marker is emitted.
                if (fieldId != 0)
                {
                    context.OutputStream.writeVarInt(fieldId);
                }
                context.OutputStream.writeVarInt(0);
                return;
            }

            XDFFieldSerializer fieldSerializer;
            if (String.Equals(input.GetType().FullName, originalClassName))
            {
                fieldSerializer = rootSerializer;
            }
            else
            {
                XDFDescriptor inputDesc = serializerFactory.getDescriptor(input.GetType());
                fieldSerializer = inputDesc.Serializer;
                // A CheckTypeSerializer found here is bypassed for its root serializer, so the
                // type comparison is not repeated.
                if(fieldSerializer is CheckTypeSerializer)
                {
                    fieldSerializer = ((CheckTypeSerializer)fieldSerializer).rootSerializer;
                }
            }
            fieldSerializer.serializeObject(fieldId, input, context);
        }

        public XDFFieldSerializer getRootSerializer()
        {
            return rootSerializer;
        }
    }

}
