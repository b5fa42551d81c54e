/*
 * Writes and reads stacks in the XDF list layout inherited from AbstractListSerializer. When
 * writing, it emits a class key and a reference check, then reserves four bytes for the length. It
 * then writes the count and each element, last-enumerated first, and back-fills the length. When
 * reading, it builds an empty instance, registers it under its reference id, and pushes each
 * decoded element through the type's Push method found by reflection. Writing in reverse and
 * pushing in stream order rebuilds the original top-to-bottom order for a stack that enumerates
 * from its top.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace IBM.Ws.Caching.Xio
{
    using IBM.Ws.Caching.Serializer;

	///
	//  This class is the serializer for the Stack implementation to serialize and
	//  deserialize Stacks to and from the eXtreme IO Document Format.
	///
	internal class StackSerializer : AbstractListSerializer
	{

		/// <summary>
		/// Taken from the descriptor's type in the constructor, so that type must have a public
		/// Push method.
		/// </summary>
		private System.Reflection.MethodInfo pushMethod;

		public StackSerializer(XDFDescriptor xdfDescIn) : base(xdfDescIn)
		{
			pushMethod = xdfDescIn.Type.GetMethod("Push");

		}

		public override void serializeObject(int fieldId, object input, OutputContext context)
		{
			XsDataOutputStream os = context.OutputStream;

			if (fieldId > 0)
			{
				os.writeVarInt(fieldId);
			}

			if (input == null)
			{
				os.writeVarInt(NULL_VALUE);
			}
			else
			{
				context.writeClassKey(xdfDesc.ClassKey);

				//Check for a cyclic reference...
				if (context.serializeReference(input))
				{
					// The input was already written in this context, so only a reference was
					// emitted and no body follows.
					return;
				}

				// Write an Int that has the total length of the list
				// Save the start position, write and add dummy value
				// Then save end position, move back and update length
				IEnumerable<object> enumerable = input as IEnumerable<object>;
                if (enumerable == null)
                {
                    // The IEnumerable<object> cast fails for collections of value types such as
                    // Stack<int>, so these are copied element by element into a list.
                    if (input is IEnumerable)
                    {
                        List<object> l = new List<object>();
                        foreach (object o in ((IEnumerable)input))
                        {
                            l.Add(o);
                        }
                        enumerable = l;
                    }
                    else
                    {
                        throw new IOException("Type conversion failed in StackSerializer - no " +
                            "basic type could be cast ");
                    }
                }

				int startPosition = os.position();
				// Leaves four bytes for the length, which is only known after the elements are
				// written.
				os.setPosition(startPosition + 4);
				os.writeVarInt(enumerable.Count());

				XDFDescriptor lastDesc = null;
                // Walks from the last enumerated element to the first, so the bottom of the stack
                // is written first.
                for (int i = enumerable.Count() - 1; i >= 0; i--)
                {
                    if (enumerable.ElementAt(i) == null)
                    {
                        context.OutputStream.writeVarInt(NULL_VALUE);
                    }
                    else
                    {
                        System.Type c = enumerable.ElementAt(i).GetType();
						if (lastDesc == null || !lastDesc.Type.Equals(c))
						{
							lastDesc = serializerFactory.getDescriptor(c);
						}
                        lastDesc.Serializer.serializeObject(0, enumerable.ElementAt(i), context);
                    }
                }

				//Now go back and update the position
				int totalLength = os.position();
                // Excludes the four length bytes themselves. For example, a start of 10 and an end
                // of 30 store 16.
                int total = totalLength - startPosition - 4;
				os.setPosition(startPosition);
				os.writeInt(total);
				// Restores the write position to the end so following data is appended after the
				// stack.
				os.setPosition(totalLength);
			}
		}

		public override object deserializeObject<TValue>(InputContext context)
		{
			// The stack is created with the type's parameterless constructor; TValue is not used.
			object result = Activator.CreateInstance(xdfDesc.Type);

			return deserializeObjectHelper(context, result);
		}

		public object deserializeObjectHelper(InputContext context, object stackObject)
		{
			XsDataInputStream xsDataInputStream = context.InputStream;
			int referenceId = xsDataInputStream.readVarintAsInt();
			//Check for a cyclic reference
			if (!objectFollowsRefId(referenceId))
			{
				return context.getReferencedObject<object>(referenceId);
			}

			int totalDataLength = xsDataInputStream.readInt();
			int calculatedEndPosition = xsDataInputStream.position() + totalDataLength;
			int listSize = xsDataInputStream.readVarintAsInt();

			// The reference is registered before any element is read, so a nested reference back
			// to this stack resolves to the same object.
			context.addReferencedObject(referenceId, stackObject);

			XDFDescriptor lastDesc = null;
			for (int i = 0; i < listSize; i++)
			{
				context.readTypeId();
				if (context.typeId == NULL_VALUE)
				{
					pushMethod.Invoke(stackObject, new object[]{ null });
				} else 
				{
					if (lastDesc == null || !lastDesc.ClassKey.Equals(context.typeId, context.domainHashCode))
					{
						lastDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
					}
					if (lastDesc != null && lastDesc.Serializer != null)
					{
						object wrappedSimpleValue = lastDesc.Serializer.deserializeObject<object>(context);
                        pushMethod.Invoke(stackObject, new object[] { wrappedSimpleValue }); 
					}
					else
					{
						// Moving to the recorded end keeps the stream aligned; the stack keeps
						// only the elements pushed so far.
						xsDataInputStream.position(calculatedEndPosition);
						break;
					}

				}
			}

			return stackObject;
		}

		public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
		{
			object result = Activator.CreateInstance(xdfDesc.Type);

            field.setFieldValue(targetObject, deserializeObjectHelper(context, result));
		}
	}
}
