/*
 * Contract pairing initialize() with an isInitialized() state query.
 */
namespace IBM.Ws.Caching.Serializer
{
    internal interface Initializable
    {
        void initialize();

        bool isInitialized();
    }
}
