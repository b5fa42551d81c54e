/*
 * Adds to the basic serializer a way to render serialized input as a string.
 */
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio.Plugins.Io
{
	internal interface UserReadable : DataSerializer
	{
		string toStringDataObject(DataObjectContext ctx, IBM.Ws.Caching.Serializer.XsDataInputStream dataObjectInput);
	}
}
