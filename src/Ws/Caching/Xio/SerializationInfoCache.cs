
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Defines the contract for a Serialization Metadata Info Cache.
    /// This interface wraps a cache and provides APIs to get info from metadata.
    /// </summary>
    internal interface SerializationInfoCache
    {
	    /// <summary>
	    /// Obtains the grid metadata epoch. It is an identifier for the metadata syncing protocol version of a grid.
	    /// </summary>
	    long getGridMDEpoch();
    }
}
