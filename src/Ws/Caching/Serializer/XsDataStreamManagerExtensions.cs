/*
 * Adds input-stream creation from an XsByteBuffer, or from a byte array with an explicit available
 * count.
 */
namespace IBM.Ws.Caching.Serializer
{
    using IBM.Ws.Caching.Utils;

    internal interface XsDataStreamManagerExtensions : XsDataStreamManager
    {
        XsDataInputStream createInputStream(XsByteBuffer bb);

        XsDataInputStream createInputStream(byte[] bytes, int availableBytes);
    }
}
