/*
 * Contract pairing destroy() with an isDestroyed() state query.
 */
namespace IBM.Ws.Caching.Serializer
{
    internal interface Destroyable
    {
        void destroy();

        bool isDestroyed();
    }
}
