/*
 * Extends the basic serializer so that hashing and equality can be computed directly over
 * serialized input streams, and reports through a flag whether the data has binary equality.
 */
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio.Plugins.Io
{
	internal interface IdentifiableSerializer : DataSerializer
	{
		bool hasBinaryEquality();

		int hashCode(DataObjectContext ctx, IBM.Ws.Caching.Serializer.XsDataInputStream dataObjectInput);

		bool equals(DataObjectContext ctx, IBM.Ws.Caching.Serializer.XsDataInputStream dataObjectInput1, IBM.Ws.Caching.Serializer.XsDataInputStream dataObjectInput2);
	}
}
