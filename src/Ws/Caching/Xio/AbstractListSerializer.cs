/*
 * Reads, hashes, describes and searches list-shaped values in the XDF stream, for the list
 * serializers that derive from it. Each encoded list is a reference id, then a 4-byte byte length,
 * then an element count, then each element as a type id followed by that type's own encoding. For
 * each element, the method looks up the descriptor for its type id through the shared serializer
 * factory and hands the stream to that descriptor's serializer. Subclasses supply serialization
 * and deserialization and reuse the descriptor and factory stored here.
 */
using System.Text;
using com.ibm.ws.xs.xio.protobuf;
namespace IBM.Ws.Caching.Xio
{
    using IBM.Ws.Caching.Serializer;

	///
	//  Abstract Base class for the List based Serializers.
	///
	internal abstract class AbstractListSerializer : XDFFieldSerializer
	{
		/// <summary>
		/// Descriptor of the list type itself; subclasses use its class key and its type.
		/// </summary>
		protected XDFDescriptor xdfDesc;
        protected SerializerFactory serializerFactory;

		public AbstractListSerializer(XDFDescriptor desc)
		{
			serializerFactory = desc.SerializerFactory;
			this.xdfDesc = desc;
		}

		/// <summary>
		/// Only a reference id that says an object follows is followed by a length and body, so
		/// skipping a back-reference consumes just the varint.
		/// </summary>
		public override void skip(InputContext context)
		{

			//Read the Cyclic counter
			int referenceId = context.InputStream.readVarintAsInt();
			if (objectFollowsRefId(referenceId))
			{
				int totalLength = context.InputStream.readInt();
				context.InputStream.skip(totalLength);
			}
		}

		public override SerializationFormat getSerializationFormat()
		{
			return SerializationFormat.FORMAT_LIST;
		}

		public override bool supportsReferences()
		{
			return true;
		}

		/// <summary>
		/// Returns the offset of the reference id equal to referenceId, either this list's own id
		/// or one found by recursing into its elements. The loop stops at the first match.
		/// </summary>
		public override int getReferencedObjectPositionForQuery(QueryContext context, int referenceId)
		{
			XsDataInputStream inputStream = context.InputStream;
			int offset = inputStream.position();
			int returnValue = REFERENCE_NOT_FOUND;

			int refId = inputStream.readVarintAsInt();

			if (refId == referenceId)
			{
				returnValue = offset;
			}
			int byteLength = inputStream.readInt();
			int ending = inputStream.position() + byteLength;

			int listCount = inputStream.readVarintAsInt();
			XDFDescriptor lastDesc = null;
			for (int i = 0; i < listCount && returnValue == REFERENCE_NOT_FOUND; i++)
			{
				context.readTypeId();
				if (context.typeId != NULL_VALUE)
				{
					// The descriptor is looked up again only when the type id changes, so a run of
					// same-typed elements costs one lookup.
					if (lastDesc == null || !lastDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
					{
						lastDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
					}
					if (lastDesc == null || lastDesc.Serializer == null)
					{
						// An unknown type stops the search; the repositioning below still leaves
						// the stream after the list.
						break;
					}
					returnValue = lastDesc.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
				}
			}
			// Jumping to the recorded end puts the caller after the list whether or not every
			// element was read.
			inputStream.position(ending);
			return returnValue;
		}

		/// <summary>
		/// Folds element hashes with multiplier 31, skipping nulls. For example, element hashes 5
		/// and 7 give (1*31+5)*31+7 = 1123.
		/// </summary>
		public override int hashCode(PartitionContext context)
		{
			int result = 1;

			// check for null refId and processing replacements
			int? refNbr = processReferenceForHashCode(context);
			if (refNbr != null)
			{
				result = (int)refNbr;
				return result;
			}

			XsDataInputStream inputStream = context.InputStream;
			int totalLength = inputStream.readInt();
			int startPosition = inputStream.position();
			int listSize = inputStream.readVarintAsInt();
			XDFDescriptor lastDesc = null;

			for (int i = 0; i < listSize; i++)
			{
				context.readTypeId();
				if (context.typeId != NULL_VALUE)
				{
					if (lastDesc == null || !lastDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
					{
						lastDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
					}
					result = (result * 31) + lastDesc.Serializer.hashCode(context);
				}
			}

			return result;
		}

		/// <summary>
		/// Writes elements as "{a,b,}", with a comma after each one, including the last, and the
		/// null marker written as "null".
		/// </summary>
		public override void toString(InputContext context, StringBuilder stringBuilder)
		{
			context.incrementLevel();
			try
			{
				XsDataInputStream xsDataInputStream = context.InputStream;
				int referenceId = xsDataInputStream.readVarintAsInt();
				if (!objectFollowsRefId(referenceId))
				{
					context.indent(stringBuilder);
					stringBuilder.Append("{ Cyclic reference to List type found.  Id=").Append(referenceId).Append(" }");
					return;
				}
				int totalDataLength = xsDataInputStream.readInt();
				int nextElementPosition = xsDataInputStream.position() + totalDataLength;
				int listSize = xsDataInputStream.readVarintAsInt();
				XDFDescriptor lastDesc = null;
				stringBuilder.Append("{");
				for (int i = 0; i < listSize; i++)
				{
					context.readTypeId();
					if (context.typeId == NULL_VALUE)
					{
						stringBuilder.Append("null");
					}
					else
					{
						if (lastDesc == null || !lastDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
						{
							lastDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
						}
						if (lastDesc != null && lastDesc.Serializer != null)
						{
							lastDesc.Serializer.toString(context, stringBuilder);
						}
						else
						{
							// With no serializer, the rest cannot be parsed, so the stream jumps
							// to the list's end and returns without the closing brace.
							stringBuilder.Append("Skipping to the end of the list - unrecognized type " + context.typeId + "(" + context.domainHashCode + ")");
							context.InputStream.position(nextElementPosition);
							return;
						}
					}
					stringBuilder.Append(",");
				}
				stringBuilder.Append("}");
			}
			finally
			{
				// Runs on the early returns too, so the indent level stays balanced.
				context.decrementLevel();
			}
		}
	}
}
