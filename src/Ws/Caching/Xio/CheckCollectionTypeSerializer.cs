/*
 * Hands each value of a collection field to the serializer registered for that value's own type,
 * which it looks up through the shared SerializerFactory. On write, the runtime type of the input
 * picks the descriptor. On read and skip, the descriptor comes from the type id and domain hash
 * code already held in the InputContext, so these must be set before either call.
 */
namespace IBM.Ws.Caching.Xio
{
    using System;
    using IBM.Ws.Caching.Logging;
    using IBM.Ws.Caching.Serializer;

    /// <summary>
    /// Object Collection serializer that strides many of the checks done on each element of the collection, each element serializer does this
    /// instead.
    /// </summary>
    internal class CheckCollectionTypeSerializer : XDFFieldSerializer
    {
        private SerializerFactory serializerFactory;

        public CheckCollectionTypeSerializer(SerializerFactory factory)
        {
            this.serializerFactory = factory;
        }

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            // Input must not be null, because calling GetType on it throws before any lookup.
            XDFDescriptor descriptor = serializerFactory.getDescriptor(input.GetType());
            XDFFieldSerializer serializer = descriptor.Serializer;

            // A CheckTypeSerializer is replaced by its root serializer, so the checks it wraps are
            // not repeated for this value.
            CheckTypeSerializer checkSerializer = serializer as CheckTypeSerializer;
            if (checkSerializer != null)
            {
                serializer = checkSerializer.getRootSerializer();
            }

            serializer.serializeObject(fieldId, input, context);
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            XDFDescriptor descriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
            return descriptor.Serializer.deserializeObject<TValue>(context);
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            // The value is read through the same type-id lookup as deserializeObject and then
            // stored into the field on targetObject.
            field.setFieldValue(targetObject, this.deserializeObject<Object>(context));
        }

        public override void skip(InputContext context)
        {
            XDFDescriptor descriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
            descriptor.Serializer.skip(context);
        }
    }
}
