/*
 * Carries per-request routing state for a grid client: an epoch, retry and forward counters with
 * their limits and a retry interval, the selected target with its shard and routing tags, a client
 * UUID, a read-only flag, and routing table updates. Callers fill it through one of three
 * constructors or through the setters, and read it back through the getters. Apart from
 * setRoutingUpdateList, no setter checks its input. ToString writes each field on its own line,
 * followed by one line for each routing update entry.
 */
using IBM.Ws.Caching;
using System.Collections.Generic;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Client;
using IBM.Ws.Caching.Xio;
using System;
using System.Text;

internal class ObjectGridOrbContextData
{
  
    /// <summary>
    /// Stays null unless the full constructor or setNewRoutingTable supplies it.
    /// </summary>
    private IReplicationGroupInfo newRoutingTable = null;
    /// <summary>
    /// Assigned once in the static constructor, which the runtime runs before any instance is
    /// created, so the clientUUID initializer below always sees the built value.
    /// </summary>
    internal static readonly UUID ZERO_UUID;
    private bool readOnly;
    /// <summary>
    /// Both counters start at 0 and change only through setNumOfRetries and setNumOfForwards;
    /// nothing in this class compares them with maxRetries or maxForwards.
    /// </summary>
    private int numOfRetries;
    private int numOfForwards;
    private string selectedTarget;
    /// <summary>
    /// shardReference and routingTags are set together with selectedTarget, either by
    /// setSelectedTarget or by the full constructor.
    /// </summary>
    [NonSerialized]
    private IShard shardReference = null;
    [NonSerialized]
    private IRoutingTags routingTags = null;
    /// <summary>
    /// Stays -1 until the epoch constructors or setEpoch replace it.
    /// </summary>
    private long epoch = -1L;
    /// <summary>
    /// Starts as an empty list, so ToString can count it on instances built by the two short
    /// constructors.
    /// </summary>
    private IList<IReplicationGroupInfo> routingUpdateList = new List<IReplicationGroupInfo>();
    private UUID clientUUID = ZERO_UUID;
    /// <summary>
    /// maxRetries and maxForwards have no setter and no constructor assigns them, so every instance
    /// keeps 8 and 20.
    /// </summary>
    private int maxRetries = 8;
    private int maxForwards = 20;
    /// <summary>
    /// Changed only through setRetryInterval and reported by ToString.
    /// </summary>
    private long retryInterval = 1000L;
    /// <summary>
    /// Defaults to 55; only the full constructor and setVersion replace it.
    /// </summary>
    [NonSerialized]
    private byte version = 55;
   
    /// <summary>
    /// Default constructor.
    /// </summary>
    public ObjectGridOrbContextData()
    {
    }

    public ObjectGridOrbContextData(long epoch)
    {
        this.epoch = epoch;
    }

    /// <summary>
    /// Sets every field except the counters, the limits and the retry interval. infoList is stored
    /// as given, unlike setRoutingUpdateList, which ignores null or empty input.
    /// </summary>
    public ObjectGridOrbContextData(long epoch, byte version, IReplicationGroupInfo info,
        UUID clientUUID, IRoutingTags routingTags, IList<IReplicationGroupInfo> infoList, string selectedTarget, IShard shard,
        bool readOnly)
    {
        this.epoch = epoch;
        this.version = version;
        this.newRoutingTable = info;
        this.clientUUID = clientUUID;
        this.routingTags = routingTags;
        this.routingUpdateList = infoList;
        this.selectedTarget = selectedTarget;
        this.shardReference = shard;
        this.readOnly = readOnly;
    }

    /// <summary>
    /// Sets the byte versioning.
    /// </summary>
    /// <param name="version"></param>
    public void setVersion(byte version)
    {
        this.version = version;
    }
   
    public byte getVersion()
    {
        return version;
    }

    public long getEpoch()
    {
        return epoch;
    }

    public void setEpoch(long epoch)
    {
        this.epoch = epoch;
    }

    public int getMaxForwards()
    {
        return maxForwards;
    }
  
    public int getMaxRetries()
    {
        return maxRetries;
    }
   
    internal IReplicationGroupInfo getNewRoutingTable()
    {
        return newRoutingTable;
    }

    internal void setNewRoutingTable(IReplicationGroupInfo newRoutingTable)
    {
        this.newRoutingTable = newRoutingTable;
    }
   
    public IList<IReplicationGroupInfo> getRoutingUpdateList()
    {
        return routingUpdateList;
    }

    /// <summary>
    /// A null or empty list is ignored and the current list is kept; for example, passing an empty
    /// list after a list of two updates leaves those two in place.
    /// </summary>
    public void setRoutingUpdateList(IList<IReplicationGroupInfo> routingTableList)
    {
        if (routingTableList != null && routingTableList.Count > 0)
        {
            routingUpdateList = routingTableList;
        }
    }
   
    internal UUID getClientUUID()
    {
        return clientUUID;
    }

    internal void setClientUUID(UUID clientUUID)
    {
        this.clientUUID = clientUUID;
    }

    public int getNumOfForwards()
    {
        return numOfForwards;
    }

    public void setNumOfForwards(int numOfForwards)
    {
        this.numOfForwards = numOfForwards;
    }

    public int getNumOfRetries()
    {
        return numOfRetries;
    }
   
    public void setNumOfRetries(int numOfRetries)
    {
        this.numOfRetries = numOfRetries;
    }
   
    public bool isReadOnly()
    {
        return readOnly;
    }

    public void setReadOnly(bool readOnly)
    {
        this.readOnly = readOnly;
    }

    public long getRetryInterval()
    {
        return retryInterval;
    }
   
    public void setRetryInterval(long retryInterval)
    {
        this.retryInterval = retryInterval;
    }

    public string getSelectedTarget()
    {
        return selectedTarget;
    }

    internal IShard getShardReference()
    {
        return shardReference;
    }
   
    internal IRoutingTags getRoutingTags()
    {
        return routingTags;
    }
  
    /// <summary>
    /// Replaces the target name, shard and tags in one call; the string comes last among the
    /// parameters, not first as in the field order.
    /// </summary>
    internal void setSelectedTarget( IShard reff, IRoutingTags iroutingTags, String selectedTarget)
    {
        this.selectedTarget = selectedTarget;
        this.shardReference = reff;
        this.routingTags = iroutingTags;
    }

    /// <summary>
    /// Builds a multi-line dump with one name=value line per field, then the list size and one line
    /// per routingUpdateList entry; a null reference appends as empty text.
    /// </summary>
    public override String ToString()
    {
        String nl = System.Environment.NewLine;
        StringBuilder sb = new StringBuilder("ObjectGridContextData: ");
        sb.Append(nl);
        sb.Append("readOnly=").Append(readOnly).Append(",").Append(nl);
        sb.Append("selectedTarget=").Append(selectedTarget).Append(",").Append(nl);
        sb.Append("current number of retries=").Append(numOfRetries).Append(",").Append(nl);
        sb.Append("max number of retries=").Append(maxRetries).Append(",").Append(nl);
        sb.Append("retry interval=").Append(retryInterval).Append(",").Append(nl);
        sb.Append("current number of forwards=").Append(numOfForwards).Append(nl);
        sb.Append("max number of forwards=").Append(maxForwards).Append(",").Append(nl);
        sb.Append("epoch=").Append(epoch).Append(",").Append(nl);
        sb.Append("new routing table=").Append(newRoutingTable).Append(",").Append(nl);
        sb.Append("version=").Append(version).Append(",").Append(nl);       
        sb.Append("clientUUID=").Append(clientUUID).Append(",").Append(nl);
        sb.Append("shard ref=").Append(shardReference).Append(",").Append(nl);
        sb.Append("routing tags=").Append(routingTags).Append(",").Append(nl);

        int ruleSize = routingUpdateList.Count;
        sb.Append("size of routingUpdateList =").Append(ruleSize).Append(",").Append(nl);
        foreach (IReplicationGroupInfo ri in routingUpdateList)
        {
            sb.Append("routing table entry =").Append(ri).Append(",").Append(nl);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Builds ZERO_UUID from a newly allocated 16-byte array.
    /// </summary>
    static ObjectGridOrbContextData()
    {
        byte[] uid = new byte[16];
        ZERO_UUID = new UUID(uid);
    }

}
