using System;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Layout: field id, class key, reference id, a 4-byte length, the element count, then each
    /// element with its own type id (0 means null).
    /// </summary>
    internal class ListSerializer : AbstractListSerializer
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "ListSerializer");

        public ListSerializer(XDFDescriptor xdfDescIn)
            : base(xdfDescIn)
        {
        }

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            XsDataOutputStream dos = context.OutputStream;
            if (fieldId > 0)
            {
                dos.writeVarInt(fieldId);
            }
            if (input == null)
            {
                dos.writeVarInt(0);
                return;
            }
            System.Collections.IList list = input as System.Collections.IList;

            context.writeClassKey(xdfDesc.ClassKey);
            // If the list was written earlier in this stream, only a back-reference is written and
            // the method stops.
            if (context.serializeReference(input))
            {
                return;
            }

            int sizePosition = dos.position();
            // Reserves 4 bytes for the length, which is filled in after the elements are written.
            dos.setPosition(sizePosition + 4);
            dos.writeVarInt(list.Count);
            XDFDescriptor elementXdfDesc = null;
            int i;
            Type type;
            for (i = 0; i < list.Count; i++)
            {
                if (list[i] == null)
                {
                    context.OutputStream.writeVarInt(0);
                }
                else
                {
                    type = list[i].GetType();
                    // Looks up the descriptor again only when the element type changes, so a list
                    // of one type does a single lookup.
                    if (elementXdfDesc == null || !elementXdfDesc.Type.Equals(type))
                    {
                        elementXdfDesc = serializerFactory.getDescriptor(type);
                    }

                    elementXdfDesc.Serializer.serializeObject(0, list[i], context);
                }

            }


            int listEnd = dos.position();

            // int is 4 bytes
            int listSize = listEnd - sizePosition - 4;
            dos.setPosition(sizePosition);
            dos.writeInt(listSize);
            // Moves back to the end so later writes follow the list.
            dos.setPosition(listEnd);
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            Type listType = typeof(List<>);

            Type typeOfTValue = typeof(TValue);
            Type[] typeArray = typeOfTValue.GetGenericArguments();

            // A generic TValue gives the element type, so a List of that type is created;
            // otherwise the descriptor's own list type is used.
            if (typeArray.Length > 0)
            {
                Type enclosingType = typeOfTValue.GetGenericArguments()[0];

                // This does not work for partially specified generic types, but specifying them is bad design anyway
                // This is slightly slower then using type directly from xdfDesc, however we don't need that
                // type to serialize the list, but we do for it to work with generic methods.  So we deserialize using
                // the class that's genericly passed in, which can be a sub class of the defined class.
                Type[] oldNamespaceTypeArray = {enclosingType};
                Type genericType = listType.MakeGenericType(oldNamespaceTypeArray);
                listType = genericType;
            }
            else
            {
                listType = xdfDesc.Type;
            }
            
            object lstObject = Activator.CreateInstance(listType);

            return deserializeObjectHelper(context, lstObject);
        }

        /// <summary>
        /// This is a utility method to be used by the ListSerializer to deserialize a incoming byte stream to the given
        /// target List object.
        /// </summary>
        /// <param name="context">Input context that contains the byte stream to be deserialized</param>
        /// <param name="lstObject">The target List object to which the data shall be deserialized to</param>
        /// <returns>The List with the deserialized values</returns>
        public Object deserializeObjectHelper(InputContext context, Object lstObject)
        {
            XsDataInputStream dis = context.InputStream;
            int newRefId = dis.readVarintAsInt();

            // An id that refers to an object read earlier returns that same object, so shared or
            // cyclic lists come back as one instance.
            if (!objectFollowsRefId(newRefId))
            {
                Object obj = context.getReferencedObject<object>(newRefId);
                return obj;
            }

            // The length and start position are read but not used; entries are read one by one.
            int size = dis.readInt();
            int listStart = dis.position();
            int nentries = dis.readVarintAsInt();

            // Registered before the elements are read, so an element that refers back to this list
            // finds it.
            context.addReferencedObject(newRefId, lstObject);

            // Elements are added through reflection, so lstObject must have a public Add method
            // that takes one argument.
            System.Reflection.MethodInfo methodInfo = lstObject.GetType().GetMethod("Add");

            XDFDescriptor elementXdfDesc = null;
            for (int i = 0; i < nentries; i++)
            {
                context.readTypeId();

                if (context.typeId == XDFFieldSerializer.NULL_VALUE)
                {
                    methodInfo.Invoke(lstObject, new Object[] { null });
                }
                else
                {
                    if (elementXdfDesc == null || !elementXdfDesc.ClassKey.Equals(context.typeId, context.domainHashCode))
                    {
                        elementXdfDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                    }
                    Object obj = elementXdfDesc.Serializer.deserializeObject<object>(context);
                    methodInfo.Invoke(lstObject, new Object[] { obj });
                }
            }

            return lstObject;
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            Object lstObject = Activator.CreateInstance(xdfDesc.Type);

            field.setFieldValue(targetObject, deserializeObjectHelper(context, lstObject));
        }
    }
}
