/*
 * Writes and reads a generic linked list in the XDF binary format. serializeObject writes the
 * class key and then, unless serializeReference has already handled the list, a four-byte byte
 * count that is patched in after the elements. An element count follows, then each element through
 * the serializer of its runtime type, with 0 standing for a null element. deserializeObject and
 * deserializeFieldToObject create an empty list and hand it to deserializeObjectHelper. The helper
 * registers the list under its reference id and appends each decoded element through AddLast
 * overloads found by reflection.
 */
using IBM.Ws.Caching.Serializer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace IBM.Ws.Caching.Xio
{
    class LinkedListSerializer : AbstractListSerializer
    {
        private MethodInfo addLastMethod;
        private MethodInfo addLastMethodNullValue;
        private Type linkedListNodeType;

        /// <summary>
        /// Expects the descriptor type to be a closed LinkedList&lt;T&gt;. Of its two AddLast
        /// overloads, AddLast(T) returns the new node and AddLast(LinkedListNode&lt;T&gt;) returns
        /// void. The non-void filter therefore picks the value overload, and the explicit parameter
        /// type picks the node overload.
        /// </summary>
        public LinkedListSerializer(XDFDescriptor xdfDescIn)
            : base(xdfDescIn)
        {
            linkedListNodeType = typeof(LinkedListNode<>);
            Type[] types = xdfDescIn.Type.GetGenericArguments();
            linkedListNodeType = linkedListNodeType.MakeGenericType(types);

            addLastMethod = xdfDescIn.Type.GetMethods().Where(x => x.Name == "AddLast" && x.ReturnType != typeof(void)).First();
            addLastMethodNullValue = xdfDescIn.Type.GetMethod("AddLast", new Type[] { linkedListNodeType });
        }

        override public void serializeObject(int fieldId, object input, OutputContext context)
        {
            XsDataOutputStream dataStream = context.OutputStream;

            // A field id of 0 or less means no id prefix is written; elements below are written
            // this way with id 0.
            if (fieldId > 0)
            {
                dataStream.writeVarInt(fieldId);
            }

            ICollection collection = input as ICollection;

            context.writeClassKey(xdfDesc.ClassKey);

            // When serializeReference returns true, nothing after the class key is written for
            // this list.
            if (context.serializeReference(input))
            {
                return;
            }

            // save pos, move forward to save 4 bytes for size
            int firstBytePos = dataStream.position();
            dataStream.setPosition(firstBytePos + 4);

            dataStream.writeVarInt(collection.Count);

            Type currentFieldType = typeof(object);
            XDFFieldSerializer fieldSerializer = null;

            // for each object {
            //   if type still matches, don't getDescriptor again
            //   serializeObject()
            // }
            foreach (object msg in collection)
            {
                if(msg == null)
                {
                    context.OutputStream.writeVarInt(0);
                }
                else
                {
                    Type objectType = msg.GetType();
                    // The descriptor lookup reruns only when an element's runtime type differs
                    // from the previous non-null one, and a CheckTypeSerializer is replaced by its
                    // root serializer.
                    if (objectType != currentFieldType)
                    {
                        XDFDescriptor newXdfDesc = serializerFactory.getDescriptor(objectType);
                        fieldSerializer = newXdfDesc.Serializer;
                        currentFieldType = objectType;

                        CheckTypeSerializer cts = fieldSerializer as CheckTypeSerializer;
                        if (cts != null)
                        {
                            fieldSerializer = cts.getRootSerializer();
                        }
                    }

                    fieldSerializer.serializeObject(0, msg, context);
                }
            }

            // pos is at end of objects, save this for future retrieval
            int lastBytePos = dataStream.position();

            // The byte count covers everything after the four-byte slot. With the slot at 100 and
            // the end at 130, 26 is written at 100, and the position is then restored to 130 so
            // later writes follow the list.
            int size = lastBytePos - firstBytePos - 4;
            dataStream.setPosition(firstBytePos);
            dataStream.writeInt(size);

            dataStream.setPosition(lastBytePos);
        }

        /// <summary>
        /// When TValue is generic, its first type argument builds the list type, so a TValue of
        /// LinkedList&lt;string&gt; yields LinkedList&lt;string&gt;; otherwise the descriptor's
        /// type is used.
        /// </summary>
        override public object deserializeObject<TValue>(InputContext context)
        {
            Type linkedListType = typeof(LinkedList<>);
            Type thisType = typeof(TValue);
            Type[] types = thisType.GetGenericArguments();

            Type linkedListTypeWithTypes;
            if (types.Length > 0)
            {
                Type linkedListgenericType = thisType.GetGenericArguments()[0];
                Type[] typeAgs = { linkedListgenericType };
                linkedListTypeWithTypes = linkedListType.MakeGenericType(typeAgs);
            }
            else
            {
                linkedListTypeWithTypes = xdfDesc.Type;
            }
            // create linked list object to fill in
            object linkedListTargetObject = Activator.CreateInstance(linkedListTypeWithTypes);

            // fill in object
            object o = deserializeObjectHelper(context, linkedListTargetObject);

            return o;
        }


        public object deserializeObjectHelper(InputContext context, object linkedListTargetObject)
        {
            XsDataInputStream inputStream = context.InputStream;

            // get reference id
            int refId = inputStream.readVarintAsInt();

            // A reference id with no object following resolves to an already decoded object, and
            // the newly created target list is discarded.
            if (!objectFollowsRefId(refId))
            {
                object refObject = context.getReferencedObject<object>(refId);

                return refObject;
            }

            // to skip un-deserialized objects, an offset from the end of the byte count is calculated
            int bytesCountPosition = inputStream.readInt();
            int posAfterByteCountBytes = inputStream.position();

            int count = inputStream.readVarintAsInt();

            // The list is registered before its elements are read, so an element that refers back
            // to this list gets this same instance.
            context.addReferencedObject(refId, linkedListTargetObject);
            XDFDescriptor fieldDescriptor = null;
            for (int i = 0; i < count; i++)
            {
                context.readTypeId();

                // is this a package manually prefixed by a 0 for nullValue
                if (context.typeId == XDFFieldSerializer.NULL_VALUE)
                {
                    // A null element is added as a node created without running its constructor,
                    // so its value is the element type's default.
                    Object nullVal = FormatterServices.GetUninitializedObject(linkedListNodeType);
                    addLastMethodNullValue.Invoke(linkedListTargetObject, new Object[] { nullVal });
                }
                else 
                {
                    // The descriptor is reused while consecutive elements share class key and
                    // domain hash.
                    if ((fieldDescriptor == null) || (!fieldDescriptor.getClassKey().Equals(context.typeId, context.domainHashCode)))
                    {
                        fieldDescriptor = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                    }

                    Object msg = fieldDescriptor.Serializer.deserializeObject<object>(context);
                    addLastMethod.Invoke(linkedListTargetObject, new Object[] { msg });
                }
            }

            return linkedListTargetObject;
        }

        /// <summary>
        /// Builds a list of the descriptor's type, fills it from the stream and stores it in the
        /// given field of targetObject.
        /// </summary>
        override public void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
        {
            Object linkedListTargetObject = Activator.CreateInstance(xdfDesc.Type);
            Object o = deserializeObjectHelper(context, linkedListTargetObject);

            field.setFieldValue(targetObject, o);
        }
    }
}
