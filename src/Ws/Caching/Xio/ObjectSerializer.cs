using IBM.Ws.Caching.Logging;
using System;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    class ObjectSerializer : XDFFieldSerializer
    {
        private SerializerFactory serializerFactory;
        public ObjectSerializer(SerializerFactory factory)
        {
            this.serializerFactory = factory;
        }

        public override void serializeObject(int fieldId, object input, OutputContext context)
        {
            if (input == null)
            {
                // A zero field id marks a root object, which is written with no field id prefix.
                if (fieldId != 0) // root objects do not have a fieldid
                {
                    context.OutputStream.writeVarInt(fieldId);
                }
                context.OutputStream.writeVarInt(0); // typeid for null is 0
                return;
            }

            Type type = input.GetType();

            // An exact System.Object instance has no descriptor of its own, so it is written as an
            // object reference: type id 153, a 0 varint, then the reference itself.
            if (type.Equals(Type.GetType("System.Object")))
            {
                if (fieldId != 0) // root objects do not have a fieldid
                {
                    context.OutputStream.writeVarInt(fieldId);
                }

                //  Cheap hack here, I want to avoid making a new serializer for this case, so just
                //  hard code it to take the object reference path with a type of 153 (object reference).
                context.OutputStream.writeVarInt(153);
                context.OutputStream.writeVarInt(0);
                context.serializeReference(input);
                return;
            }

            // Every other type goes to the serializer on its registered descriptor.
            XDFDescriptor descriptor = serializerFactory.getDescriptor(input.GetType());
            XDFFieldSerializer serializer = descriptor.Serializer;
            serializer.serializeObject(fieldId, input, context);
        }

        public override object deserializeObject<TValue>(InputContext context)
        {
            // The descriptor is looked up before the reference check, so an unknown type id throws
            // even on the reference path.
            XDFDescriptor descriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
            if (descriptor == null)
            {
                String msg = ClientLogger.GetMsg("UNRECOGNIZED_TYPE_ID_CWOBJ6313", new object[]{context.typeId, context.domainHashCode.HasValue?context.domainHashCode.ToString():""});
                {
                    throw new Exception(msg);
                }
            }

            if (context.typeId == 153)
            {
                // For type id 153 a reference id comes next in the stream, and it is read before
                // deciding whether the object is already known.
                int referenceId = context.InputStream.readVarintAsInt();
                if (!objectFollowsRefId(referenceId))
                {
                    object ret = context.getReferencedObject<TValue>(referenceId);
                    return ret;
                }
                else
                {
                    /**
                     * Cross reference - for this case, we need to create an object before we create
                     * the embedded field.  We need to add this reference to the cache before
                     * attempting to construct the embedded fields.
                     */
                    object obj = new object();
                    // The placeholder is registered under the reference id before returning, so
                    // later references to this id resolve to the same instance.
                    context.addReferencedObject(referenceId, obj);
                    return obj;
                }
            }

            return descriptor.Serializer.deserializeObject<TValue>(context);
        }

        public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
        {
            XDFDescriptor descriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
            if (descriptor == null)
            {
                String msg = ClientLogger.GetMsg("UNRECOGNIZED_TYPE_ID_CWOBJ6313", new object[]{context.typeId, context.domainHashCode.HasValue?context.domainHashCode.ToString():""});
                {
                    throw new Exception(msg);
                }
            }

            if (context.typeId == 153)
            {
                int referenceId = context.InputStream.readVarintAsInt();
                if (!objectFollowsRefId(referenceId))
                {
                    // The reference is not the one sent from the client for
                    // the keys.  This means we do not need to create a new object for
                    // this reference and can just resolve it away.
                    field.setFieldValue(targetObject, context.getReferencedObject<Object>(referenceId));
                }
                else
                {
                    /**
                     * Cross reference - for this case, we need to create an object before we create
                     * the embedded field.  We need to add this reference to the cache before
                     * attempting to construct the embedded fields.
                     */
                    Object obj = new Object();
                    // Registering before the field is set lets cyclic references back to this id
                    // resolve during the nested read.
                    context.addReferencedObject(referenceId, obj);

                    // Now that this reference is in place, we can actually go and
                    // attempt to deserialize the entry.
                    field.setFieldValue(targetObject, obj);
                }
            }
            else
            {
                descriptor.Serializer.deserializeFieldToObject(field, targetObject, context);
            }
        }

        public override void skip(InputContext context)
        {
            XDFDescriptor descriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
            if(descriptor == null)
            {
               String msg = ClientLogger.GetMsg("UNRECOGNIZED_TYPE_ID_CWOBJ6313", new object[]{context.typeId, context.domainHashCode.HasValue?context.domainHashCode.ToString():""});
               {
                   throw new Exception(msg);
               }
            }

            if (context.typeId == 153)
            {
                // A reference carries only its varint id, so reading that id is enough to skip it.
                context.InputStream.readVarintAsInt();
            }
            else
            {
                descriptor.Serializer.skip(context);
            }
        }

        public override int hashCode(PartitionContext context)
        {
            XDFDescriptor descriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
            if (descriptor == null)
            {
                String msg = ClientLogger.GetMsg("UNRECOGNIZED_TYPE_ID_CWOBJ6313", new object[]{context.typeId, context.domainHashCode.HasValue?context.domainHashCode.ToString():""});
                {
                    throw new Exception(msg);
                }
            }

            if (context.typeId == 153)
            {
                // Returns 0 because a reference adds nothing to the partition hash.
                return 0; // if this is a cross reference, the partition field will always be set for the parent of this ref...
            }

            return descriptor.Serializer.hashCode(context);
        }

        public override void toString(InputContext context, StringBuilder stringBuilder)
        {
            XDFDescriptor descriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
            if (descriptor == null)
            {
                String msg = ClientLogger.GetMsg("UNRECOGNIZED_TYPE_ID_CWOBJ6313", new object[]{context.typeId, context.domainHashCode.HasValue?context.domainHashCode.ToString():""});
                {
                    throw new Exception(msg);
                }
            }

            if (context.typeId == 153)
            {
                int referenceId = context.InputStream.readVarintAsInt();
                // An id with no following object means the reference points back to an object
                // already written.
                if (!objectFollowsRefId(referenceId))
                {
                    // This is indicative of having a cyclic reference with the object serializer enabled.
                    context.indent(stringBuilder);
                    stringBuilder.Append("{ Cyclic reference to type ").Append(descriptor.ClassName).Append(" found.  Id=").Append(referenceId).Append(" }");
                    return;
                }

                stringBuilder.Append("{ object id=").Append(referenceId).Append("}");
                return;
            }
            else
            {
                descriptor.Serializer.toString(context, stringBuilder);
            }
        }

        public override bool supportsReferences()
        {
            return true; // by definition ObjectSerializer should support references...
        }

        public override int? processReferenceForHashCode(PartitionContext context)
        {
            XDFDescriptor descriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
            if (descriptor == null)
            {
                String msg = ClientLogger.GetMsg("UNRECOGNIZED_TYPE_ID_CWOBJ6313", new object[]{context.typeId, context.domainHashCode.HasValue?context.domainHashCode.ToString():""});
                {
                    throw new Exception(msg);
                }
            }

            return descriptor.Serializer.processReferenceForHashCode(context);
        }

        public override int getReferencedObjectPositionForQuery(QueryContext context, int referenceId)
        {
            XDFDescriptor descriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
            if (descriptor == null)
            {
                String msg = ClientLogger.GetMsg("UNRECOGNIZED_TYPE_ID_CWOBJ6313", new object[]{context.typeId, context.domainHashCode.HasValue?context.domainHashCode.ToString():""});
                {
                    throw new Exception(msg);
                }
            }

            if (context.typeId == 153)
            {
                // The position is taken before the id is read, so a match returns the offset where
                // the reference id starts.
                int pos = context.InputStream.position();
                int refId = context.InputStream.readVarintAsInt(); // this is indicative of having a cyclic reference with the object serializer enabled.
                if (!objectFollowsRefId(refId))
                {

                    return XDFFieldSerializer.REFERENCE_NOT_FOUND; // not found in this case...
                }
                if (refId == referenceId)
                {
                    return pos;
                }
                else
                {
                    // looking for a different reference id - this is a cyclic so return not found.
                    return XDFFieldSerializer.REFERENCE_NOT_FOUND;
                }
            }
            else
            {
                return descriptor.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
            }
        }

        public override void getSerializedColumnsForQuery(QueryContext context)
        {
            XDFDescriptor descriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
            if (descriptor == null)
            {
                String msg = ClientLogger.GetMsg("UNRECOGNIZED_TYPE_ID_CWOBJ6313", new object[]{context.typeId, context.domainHashCode.HasValue?context.domainHashCode.ToString():""});
                {
                    throw new Exception(msg);
                }
            }

            descriptor.Serializer.getSerializedColumnsForQuery(context);

        }
    }
}
