/*
 * Factory contract creating input streams from byte arrays, and output streams.
 */
namespace IBM.Ws.Caching.Serializer
{
    internal interface XsDataStreamManager
    {
        XsDataInputStream createInputStream(byte[] bytes);

        XsDataOutputStream createOutputStream();
    }
}
