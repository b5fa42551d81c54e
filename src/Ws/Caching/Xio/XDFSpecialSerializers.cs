/*
 * Serializes arrays of nullable values in a length-prefixed format that supports shared
 * references. The abstract base writes an optional field ID, the array's class key and a reference
 * entry. When the array has not been written before, it reserves four bytes, lets the subclass
 * write the element count and elements, and then goes back to fill in the byte length. Readers use
 * that length to skip the array, or to step past it while searching for a reference.
 * NullableInt32ArraySerializer supplies the element format for int? arrays.
 */
using System;
using System.Collections.Generic;
using IBM.Ws.Caching.Serializer;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
	internal abstract class AbstractNullableArraySerializer<TArrayType> : XDFFieldSerializer
	{
		private XDFDescriptorKey arrayClassKey;
		private SerializerFactory serializerFactory;

		public abstract void writeNumElementsAndData(Object input, OutputContext context);

		public abstract Object readNumElementsAndData(InputContext context);

		public AbstractNullableArraySerializer(SerializerFactory factory, XDFDescriptorKey arrayClassKey) :
		    base()
		{
			this.arrayClassKey = arrayClassKey;
			this.serializerFactory = factory;
		}

		public override void serializeObject(int fieldId, object input, OutputContext context) 
		{
            XsDataOutputStream dataOutputStream = context.getOutputStream();
            
            // A field ID of 0 means no ID prefix is written.
            if (fieldId != 0)
            {
                dataOutputStream.writeVarInt(fieldId);
            }


            context.writeClassKey(arrayClassKey);

			// When the context reports the array as already written, only the reference is left in
			// the stream and no data follows.
			if (context.serializeReference(input))
			{
				return;
			}

            // The length comes before the data but is only known afterwards, so four bytes are
            // skipped now and filled in later. Example: data starting at position 10 and ending at
            // 27 gives a length of 27 - 10 - 4 = 13. That value is written at position 10, and
            // writing then resumes at 27.
            int nowPosition = dataOutputStream.position();

            // allocate fourbyte also...
            dataOutputStream.setPosition(nowPosition + 4);

            writeNumElementsAndData(input, context);
            int currPosition = dataOutputStream.position();
            int dataLength = currPosition - nowPosition - 4;

            // move the positioning back and write the actual data length
            dataOutputStream.setPosition(nowPosition);
            dataOutputStream.writeInt(dataLength);

            // Reset our position
            dataOutputStream.setPosition(currPosition);
		}

		public override Object deserializeObject<TValue>(InputContext context)
		{
            XsDataInputStream dataInputStream = context.InputStream;
            int referenceId = dataInputStream.readVarintAsInt();
			// A reference ID that announces new data is followed by the length and then the
			// elements. The new array is registered under that ID so later references resolve to
			// it. Any other ID points to an array read earlier.
			if (objectFollowsRefId(referenceId)) 
			{
				int nowPosition = dataInputStream.position();
				// The length is read only to move past it, because the subclass reads the elements
				// by their count.
				int dataLength = dataInputStream.readInt();
				
				Object returnObj = readNumElementsAndData(context);
				
				context.addReferencedObject(referenceId, returnObj);
				return returnObj;
			}
			else 
			{
				return context.getReferencedObject<TValue>(referenceId);
			}
		}

		public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
		{
			field.setFieldValue(targetObject, deserializeObject<TArrayType>(context));
		}

		public override void skip(InputContext context) 
		{
            XsDataInputStream dataInputStream = context.InputStream;

            int referenceId = dataInputStream.readVarintAsInt();

			// A bare reference has nothing after it to skip.
			if (objectFollowsRefId(referenceId)) 
			{
				int dataLength = dataInputStream.readInt();
                dataInputStream.skip(dataLength);
			}
		}

		public override global::com.ibm.ws.xs.xio.protobuf.SerializationFormat getSerializationFormat()
		{
			return global::com.ibm.ws.xs.xio.protobuf.SerializationFormat.FORMAT_ARRAY;
		}

		public override bool supportsReferences()
		{
			return true;
		}

		public override int getReferencedObjectPositionForQuery(QueryContext context, int referenceId)
		{
            XsDataInputStream dataInputStream = context.InputStream;
            int objectStart = dataInputStream.position();
			int returnValue = REFERENCE_NOT_FOUND;

			int referenceIdTemp = dataInputStream.readVarintAsInt();
			// For a bare reference, the method returns at once with the stream just past the
			// reference ID.
			if (!objectFollowsRefId(referenceIdTemp))
			{
				return REFERENCE_NOT_FOUND;
			}
			if (referenceIdTemp == referenceId)
			{         
				// found it
				returnValue = objectStart;
			}
			
			// Whether or not the ID matched, the stream is moved past this array so the caller can
			// carry on with whatever follows.
			int dataLength = dataInputStream.readInt();
			int nextMetaElement = dataInputStream.position() + dataLength;
		    dataInputStream.position(nextMetaElement);
            return returnValue;
		}

		public override int hashCode(PartitionContext context)
		{
			int hashCode = 1;
			// A reference to an earlier object takes its hash from the context, and the array data
			// is not read.
			int? referenceHashCode = processReferenceForHashCode(context);
			if (referenceHashCode != null)
			{
				hashCode = (int)referenceHashCode;
				return hashCode;
			}

            XsDataInputStream dataInputStream = context.InputStream;

            // skip the length of the data
            int dataLength = dataInputStream.readInt();
            int objectStart = dataInputStream.position();

            // determine the length of the list
            int lengthOfArray = dataInputStream.readVarintAsInt();
            XDFDescriptor eleDesc = null;
            // Each non-null element is folded in as 31 * hash + elementHash, starting from 1, and
            // nulls add nothing. Example: {5} and {null, 5} both give 31 + h(5). The descriptor is
            // looked up again only when an element's type differs from the cached one.
            for (int eleIndex = 0; eleIndex < lengthOfArray; eleIndex++)
            {
                // get the element type...
                context.readTypeId();
                if (context.typeId != XDFFieldSerializer.NULL_VALUE)
                {
                    if ((eleDesc == null) || !eleDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
                    {
                        eleDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                    }
                    hashCode = 31 * hashCode + eleDesc.Serializer.hashCode(context);
                }
            }
			return hashCode;
		}

		public override void toString(InputContext context, StringBuilder stringBuilder)
		{
			// The finally block restores the nesting level even when an element fails to print.
			context.incrementLevel();
			try
			{
                XsDataInputStream dataInputStream = context.InputStream;
                int referenceId = dataInputStream.readVarintAsInt();

                if (!objectFollowsRefId(referenceId))
                {
                    context.indent(stringBuilder);
                    stringBuilder.Append("{ Cyclic reference to List type found.  Id=").Append(referenceId).Append(" }");
                    return;
                }

                // skip over the data length
                int dataLength = dataInputStream.readInt();
                int currPosition = dataInputStream.position();

                // determine the size of the array.
                int lengthOfArray = dataInputStream.readVarintAsInt();
                XDFDescriptor eleDesc = null;
                stringBuilder.Append("{");
                for (int eleIndex = 0; eleIndex < lengthOfArray; eleIndex++)
                {
                    // get the element type...
                    context.readTypeId();
                    if (context.typeId == XDFFieldSerializer.NULL_VALUE)
                    {
                        stringBuilder.Append("null");
                    }
                    else
                    {
                        if ((eleDesc == null) || !eleDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
                        {
                            eleDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                        }
                        // An element whose type has no descriptor or serializer prints nothing,
                        // although its separator is still added.
                        if (eleDesc != null && eleDesc.Serializer != null)
                        {
                            eleDesc.Serializer.toString(context, stringBuilder);
                        }
                    }
                    if (eleIndex < lengthOfArray - 1)
                    {
                        stringBuilder.Append(",");
                    }
                }
                stringBuilder.Append("}");
            }
            finally
            {
                context.decrementLevel();
            }
		}
	}
	
	internal class NullableInt32ArraySerializer : AbstractNullableArraySerializer<int?[]>
	{
		public NullableInt32ArraySerializer(SerializerFactory factory)
			: base(factory, SerializerFactory.createXDFDescriptorKey(136, 0))
		{
		}

		public override void writeNumElementsAndData(Object input, OutputContext context)
		{
            int?[] target = (int?[])input;
			// Each element is a type marker, and for a non-null value the marker is followed by
			// the value as a varint. A null is written as the NULL_VALUE marker alone.
			context.OutputStream.writeVarInt(target.Length);
			for (int i = 0; i < target.Length; i++)
			{
				if (target[i] != null)
				{
					// write the non-null type id
					context.OutputStream.writeVarInt(2);
					context.OutputStream.writeVarInt((int)target[i]);
				}
				else
				{
					context.OutputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE);
				}
			}
		}

		public override Object readNumElementsAndData(InputContext context)
		{
            int length = context.InputStream.readVarintAsInt();
            if (length < 0)
            {
                throw new System.IO.InvalidDataException("Invalid array length: " + length);
            }
            // grow with the elements actually read rather than trusting the declared length up front
            List<int?> elements = new List<int?>();
			for (int i = 0; i < length; i++)
			{
                // Any marker other than NULL_VALUE means a value follows it.
                if (context.InputStream.readVarintAsInt() != XDFFieldSerializer.NULL_VALUE)
				{
					elements.Add(context.InputStream.readVarintAsInt());
				}
				else
				{
					elements.Add(null);
				}
			}

			return elements.ToArray();
		}
	}
}
