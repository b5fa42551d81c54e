using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio.Plugins.Io
{
	/**
	 * The most basic version of an object serializer.
	 */
	internal interface DataSerializer
	{
		void serializeDataObject(DataObjectContext ctx, object dataObject, IBM.Ws.Caching.Serializer.XsDataOutputStream dataObjectOutput);

		/// <summary>
		/// Generic on TValue yet returns object, so callers still cast the result.
		/// </summary>
		object inflateDataObject<TValue>(DataObjectContext ctx, IBM.Ws.Caching.Serializer.XsDataInputStream dataObjectInput);
	}
}
