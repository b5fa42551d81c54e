

/*
 * Declares access to the ConfigMetadata attached to a configuration object.
 */
namespace IBM.Ws.Caching.Xio
{
    internal interface ICompatibleConfig
    {
        ConfigMetadata getConfigMetadata();
    }
}
