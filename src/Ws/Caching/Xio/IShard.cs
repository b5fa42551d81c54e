
/*
 * Declares a shard that links back to its IReplicationGroupInfo and IRoutingTags, with a type
 * string, a container availability check, a settable availability state and an untyped reference.
 */
namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Represents a shard.
	/// </summary>
    internal interface IShard
    {
        IReplicationGroupInfo getReplicationGroupInfo();

        IRoutingTags getIRoutingTags();

        string getType();

        bool isContainerAvailable();

        string getAvailabilityState();
        void setAvailabilityState(string state);

        bool _is_equivalent(IShard other);

        bool _non_existent();

        object getRef();
    }
}
