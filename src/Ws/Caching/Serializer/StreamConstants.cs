/*
 * Holds the stream pool stack size and a shared empty array.
 */
namespace IBM.Ws.Caching.Serializer
{
	sealed class StreamConstants
	{
		public static readonly int STREAM_POOL_SIZE = 100;
		public static readonly byte[] EMPTY_BYTE_ARRAY = new byte[0];
	}
}
