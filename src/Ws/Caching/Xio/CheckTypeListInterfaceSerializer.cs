/*
 * Serializes collection values by handing each one to the serializer registered for its actual
 * runtime type. On reading, it picks the serializer from the type id carried in the input context.
 * When the declared target type is generic but the incoming type id names a non-generic
 * collection, reading is rerouted to the matching generic collection, closed over the target's
 * type arguments, so the value comes back in generic form. The constructor captures those
 * arguments once. Both deserialize methods share the same lookup and fallback order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IBM.Ws.Caching.Logging;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using IBM.VeltaNor.Caching;
using System.Reflection;

namespace IBM.Ws.Caching.Xio
{
    class CheckTypeListInterfaceSerializer : AbstractListSerializer
    {
        private static readonly ClientLogger logger = ClientLogger
                 .GetClientLogger("Client.Xdf", "CheckTypeListInterfaceSerializer");

        /// <summary>
        /// Fixed by the constructor from the descriptor's type; it decides whether deserialization
        /// may swap a non-generic incoming type for a generic one.
        /// </summary>
        private bool isTargetGenericType = false;

        private Type targetType = null;

        private Type[] genericParameterConstraints;


        public CheckTypeListInterfaceSerializer(XDFDescriptor desc) : base(desc)
        {
            targetType = desc.Type;

            if (targetType.IsGenericType == true)
            {
                isTargetGenericType = true;
                // Holds the target's type arguments, for example [string] for a List<string>
                // target. They are used only to close an open collection type in
                // getGenericTypeForNonGenericSource.
                genericParameterConstraints = targetType.GetGenericArguments();
            }
            else
                isTargetGenericType = false; 
        }

        public override void serializeObject(int fieldId, object input, OutputContext context)
        {
            if (input == null)
            {
                // A field id of 0 means no field header is written, and only the value marker goes
                // out.
                if (fieldId != 0)
                {
                    context.OutputStream.writeVarInt(fieldId);
                }
                // A lone 0 varint stands for the null value.
                context.OutputStream.writeVarInt(0);
                return;
            }

            Type inputType = input.GetType();
            // Lookup uses the runtime type, not the declared one, so each concrete collection
            // class needs its own registered serializer. When none is found, the error is logged
            // and NotSupportedException is thrown.
            XDFDescriptor serDesc = serializerFactory.getDescriptor(inputType);
            if (serDesc != null && serDesc.Serializer != null)
            {
                serDesc.Serializer.serializeObject(fieldId, input, context);
                return;
            }

            logger.Error("XDF_SERIALIZER_DOES_NOT_EXIST_FOR_CLASS_CWOBJ6344",
                        inputType.FullName);
            throw new NotSupportedException(
                "No Serializer for class " + inputType.FullName);
        }

        public override object deserializeObject<TValue>(InputContext context)
        {
            int typeId = context.typeId;
            int? domainHashCode = context.domainHashCode;

            if (typeId == InputContext.NULL_VALUE)
            {
                // The null sentinel yields default(TValue), which is null for reference types.
                return default(TValue);
            }

            XDFDescriptor desc = serializerFactory.getDescriptorFromID(typeId, domainHashCode);

            // Fallback order: a generic incoming type is used as is. A non-generic one is replaced
            // by its generic counterpart when that counterpart has a serializer. Otherwise, and
            // always for non-generic targets, the incoming type's own serializer reads the value.
            if (isTargetGenericType == true)
            {
                if (desc.Type.IsGenericType == true)
                {
                    return desc.Serializer.deserializeObject<TValue>(context);
                }
                else
                {
                    XDFDescriptor lDesc = getGenericTypeForNonGenericSource(desc);

                    if (lDesc != null && lDesc.Serializer != null)
                    {
                        return lDesc.Serializer.deserializeObject<TValue>(context);
                    }
                }
            }

            return desc.Serializer.deserializeObject<TValue>(context);

        }

#pragma warning disable 109
        /// <summary>
        /// Follows the same selection as deserializeObject, but the chosen serializer writes the
        /// result into the field, and the null sentinel sets the field to null.
        /// </summary>
        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
#pragma warning restore 109
        {
            int typeId = context.typeId;
            int? domainHashCode = context.domainHashCode;

            if (typeId == InputContext.NULL_VALUE)
            {
                field.setFieldValue(targetObject, null);
                return;
            }

            XDFDescriptor desc = serializerFactory.getDescriptorFromID(typeId, domainHashCode);

            if (isTargetGenericType == true)
            {
                if (desc.Type.IsGenericType == true)
                {
                    desc.Serializer.deserializeFieldToObject(field, targetObject, context);
                    return;
                }
                else
                {
                    XDFDescriptor lDesc = getGenericTypeForNonGenericSource(desc);

                    if (lDesc != null && lDesc.Serializer != null)
                    {
                        lDesc.Serializer.deserializeFieldToObject(field, targetObject, context);
                        return;
                    }
                }
            }

            desc.Serializer.deserializeFieldToObject(field, targetObject, context);
        }
    
        private XDFDescriptor getGenericTypeForNonGenericSource(XDFDescriptor incomingDesc)
        {
            XDFDescriptor toReturn = null;
            Type type = null;
            // Chooses the open generic type from the incoming type id. For example, STACK with
            // target arguments [int] becomes Stack<int>, and any id not listed here falls back to
            // List<>.
            switch (incomingDesc.getProtoTypeId())
            {
                // Non Generic types
                case TypeId.LIST:
                case TypeId.ARRAYLIST:
                case TypeId.VECTOR:
                    type = typeof(List<>);
                    break;
                case TypeId.LINKEDLIST:
                    type = typeof(LinkedList<>);
                    break;
                case TypeId.STACK:
                    type = typeof(Stack<>);
                    break; 
                default:
                    type = typeof(List<>);
                    break;
            }

            if (type != null)
            {
                // Every open type here takes exactly one argument, so the target must have exactly
                // one generic argument; otherwise MakeGenericType throws ArgumentException.
                type = type.MakeGenericType(genericParameterConstraints);
                
                // This can be null when no descriptor is registered for the closed type, and
                // callers then fall back to the incoming descriptor.
                toReturn = serializerFactory.getDescriptor(type);
                
            }
            
            return toReturn;
        }

    }
}
