using System.Collections;
using System.Collections.Generic;
using System.Text;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    using Message = Google.ProtocolBuffers.IMessage;
	/// <summary>
	/// Contains the routing information object for an ObjectGrid.
	/// </summary>
	internal class XIOObjectGridRouteInfoImpl : IObjectGridRouteInfo
	{

	  /// <summary>
	  /// Routing table for one grid: scalar attributes are held in the protobuf builder and map
	  /// sets in routeTable, guarded by rwLock.
	  /// </summary>
	  private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "XIOObjectGridRouteInfoImpl");
	  /// <summary>
	  /// Protobuf representation of this class.
	  /// </summary>
	  private ObjectGridRouteInfo.Builder ogriBuilder;

	  /// <summary>
	  /// This routeInfo's lightWeightRouter, in the case of client RouteInfo object, otherwise null. </summary>
	  private XIOServiceMessageHandler messageHandler;

	  /// <summary>
	  /// Private routing table. Since mapSetRouteInfo object is immutable, the 
	  /// delta protobuf stream is applied to a prequired mapSetRouteInfo object and a NEW immutable
	  /// mapSetRouteInfo object is created and replaced in the table. In that sense this routing
	  /// table is really immutable, because once client has the reference to it, the
	  /// content of it will remain the same. Refer to applyDelta method.
	  /// </summary>
	  private IDictionary<string, IMapSetRouteInfo> routeTable = new Dictionary<string, IMapSetRouteInfo>();

	  // Read Write lock for cocurrent access
	  private readonly RWLock rwLock = new RWLock();

	  /// <summary>
	  /// Constructs a new ObjectGridRouteInfo object.
	  /// </summary>
	  public XIOObjectGridRouteInfoImpl(): base()
	  {
		// No map sets yet; they are added later through addMapSetRouteInfo or getMapSetRouteInfo.
		ogriBuilder = ObjectGridRouteInfo.CreateBuilder();
	  }
	  public XIOObjectGridRouteInfoImpl(ObjectGridRouteInfo ogri, XIOServiceMessageHandler serviceMessageHandler)
	  {
		this.messageHandler = serviceMessageHandler;
		init(ogri);
	  }

	  /// <summary>
	  /// Constructor. </summary>
	  public XIOObjectGridRouteInfoImpl(ObjectGridRouteInfo ogri)
	  {
		init(ogri);
	  }

	  private void init(ObjectGridRouteInfo ogri)
	  {
		this.ogriBuilder = ObjectGridRouteInfo.CreateBuilder(ogri);
		if (ogri.MapSetsList != null)
		{
	   foreach (MapSetRouteInfo msri in ogri.MapSetsList)
	   {
		  // A later map set with the same name replaces an earlier one.
		  routeTable[msri.MapSetName] = new XIOMapSetRouteInfoImpl(msri,messageHandler);
	   }
		}
		// Map sets live only in routeTable, so they are cleared from the builder to avoid holding
		// them twice.
		ogriBuilder.ClearMapSets();
	  }

	  /// <summary>
	  /// Construct an empty routing table based on the given routing parameters. MapSet, Map information
	  /// should be acquired from datagrid client.
	  /// </summary>
	  /// <param name="domainName"> Domain name </param>
	  /// <param name="zoneName"> Zone Name </param>
	  /// <param name="objectGridName"> Objectgrid name </param>
	  public XIOObjectGridRouteInfoImpl(string domainName, string zoneName, string objectGridName)
	  {
		ogriBuilder = ObjectGridRouteInfo.CreateBuilder();
		setDomainName(domainName);
		setZoneName(zoneName);
		setObjectGridName(objectGridName);
	  }

	  /// <summary>
	  /// Copy constructor for ObjectGridRouteInfo.
	  /// </summary>
	  /// <param name="original"> Objectgrid routing information </param>
	  public XIOObjectGridRouteInfoImpl(XIOObjectGridRouteInfoImpl original)
	  {
		ogriBuilder = ObjectGridRouteInfo.CreateBuilder();

		// copy ObjectGridRouteInfo attributes to the builder
		ogriBuilder.SetDomainName(original.getDomainName());
		ogriBuilder.SetEpoch(original.getEpoch());
		ogriBuilder.SetObjectGridName(original.getObjectGridName());
		ogriBuilder.SetZoneName(original.getZoneName());

		// The attributes above are copied without the lock; only the table copy is taken under the
		// original's read lock.
		original.rwLock.startReading();
		try
		{
		  // MemberwiseClone is shallow, so myClone.routeTable is the original's dictionary and the
		  // copied entries share the same route info objects.
		  XIOObjectGridRouteInfoImpl myClone = (XIOObjectGridRouteInfoImpl)original.MemberwiseClone();
	   foreach (KeyValuePair<string, IMapSetRouteInfo> kvp in myClone.routeTable)
	   {
		  // Add cannot collide here because this instance's table starts empty.
		  routeTable.Add(kvp);
	   }
		}
		finally
		{
		  original.rwLock.stopReading();
		}
	  }

	  /// <summary>
	  /// Gets the epoch.
	  /// </summary>
	  /// <returns> the epoch </returns>
	  public ulong getEpoch()
	  {
		return ogriBuilder.Epoch;
	  }

	  /// <summary>
	  /// Sets the epoch
	  /// </summary>
	  /// <param name="epoch"> the epoch </param>
	  public void setEpoch(ulong epoch)
	  {
		ogriBuilder.SetEpoch(epoch);
	  }

	  /// <summary>
	  /// Adds a mapSetRouteInfo to the routing table.
	  /// </summary>
	  /// <param name="mapSetName"> The mapSetName of the mapSetRouteInfo </param>
	  /// <param name="mapSetRouteInfo"> MapSetRouteInfo to add to the route table </param>
	  public void addMapSetRouteInfo(string mapSetName, IMapSetRouteInfo mapSetRouteInfo)
	  {
		try
		{
		  // Lock acquisition sits inside the try, so stopWriting still runs if startWriting
		  // throws.
		  rwLock.startWriting();
		  routeTable[mapSetName] = mapSetRouteInfo;
		}
		finally
		{
		  rwLock.stopWriting();
		}
	  }

	  /// <summary>
	  /// Gets a mapSetRouteInfo with given name. Create a new entry if the name doesn't exist.
	  /// </summary>
	  /// <param name="mapSetName"> The name of the mapSetRouteInfo </param>
	  /// <returns> MapSetRouteInfo with the given name. </returns>
    public IMapSetRouteInfo getMapSetRouteInfo(string mapSetName)
	  {
		if (mapSetName == null)
		{
		  throw new System.ArgumentException("The mapSetName argument must not be null.");
		}

		IMapSetRouteInfo mapSetRouteInfo;
		try
		{
		  rwLock.startReading();
		  routeTable.TryGetValue(mapSetName,out mapSetRouteInfo);
		}
		finally
		{
		  rwLock.stopReading();
		}

		// Double-checked creation: the read lock is dropped before the write lock is taken, so the
		// lookup is repeated under the write lock in case another thread added the entry in
		// between.
		if (mapSetRouteInfo == null)
		{
		  try
		  {
			rwLock.startWriting();
			if (!routeTable.TryGetValue(mapSetName,out mapSetRouteInfo))
			{
				mapSetRouteInfo = new XIOMapSetRouteInfoImpl(getDomainName(), getZoneName(), getObjectGridName(), mapSetName);
				routeTable[mapSetName] = mapSetRouteInfo;
			}
		  }
		  finally
		  {
			rwLock.stopWriting();
		  }
		}
		return mapSetRouteInfo;
	  }

	  /// <summary>
	  /// Gets all the MapSetRouteInfo objects
	  /// </summary>
	  /// <returns> An array containing all the MapSetRouteInfo </returns>
	  public IMapSetRouteInfo[] getMapSets()
	  {
		try
		{
			rwLock.startReading();
			IMapSetRouteInfo[] value = new IMapSetRouteInfo[routeTable.Count];

            routeTable.Values.CopyTo(value, 0);
		  return value;
		}
		finally
		{
		  rwLock.stopReading();
		}
	  }

	  /// <summary>
	  /// Removes the mapSetRouteInfo for the mapSet name.
	  /// </summary>
	  /// <param name="mapSetName"> The name of mapSet to remove </param>
	  /// <returns> The removed mapSetRouteInfo object </returns>
	  public IMapSetRouteInfo removeMapSetRouteInfo(string mapSetName)
	  {
		try
		{
		  rwLock.startWriting();
			IMapSetRouteInfo mapSetRouteInfo = null;
			routeTable.TryGetValue(mapSetName,out mapSetRouteInfo);
		  routeTable.Remove(mapSetName);
		  return mapSetRouteInfo;
		}
		finally
		{
		  rwLock.stopWriting();
		}
	  }



	  /// <summary>
	  /// Check the internal state of the routing object to see if it is correct.
	  /// </summary>
	  /// <returns> True if it is a correct object. False otherwise. </returns>
	  public bool validate()
	  {
		IMapSetRouteInfo[] msris = null;
		try
		{
			rwLock.startReading();
			// An empty table is treated as invalid.
			if (routeTable.Count == 0)
			{
			  return false;
			}





			// The entries are copied under the read lock and then validated after it is released,
			// so validation does not hold the lock.
			msris = new IMapSetRouteInfo[routeTable.Count];

         routeTable.Values.CopyTo(msris, 0);
		}
		finally
		{
			rwLock.stopReading();
		}

	   foreach (IMapSetRouteInfo msri in msris)
	   {
		  if (!msri.validate())
		  {
			 return false;
		  }
	   }

	   return true;
	  }

	  public override string ToString()
	  {
		 StringBuilder sb = new StringBuilder();
		 sb.Append(System.Environment.NewLine).Append("ObjectGridRouteInfo").Append('[').Append(getEpoch()).Append(':').Append(getDomainName())
		   .Append(':').Append(getObjectGridName());

		 // The count is read without the lock; the entries themselves are read under it.
		 if (routeTable.Count == 0)
		 {
			sb.Append(System.Environment.NewLine).Append("route table is empty");
		 }
		 else
		 {
			rwLock.startReading();
			try
			{
         foreach (IMapSetRouteInfo msri in routeTable.Values)
		 {
			sb.Append(System.Environment.NewLine).Append(" {").Append(msri).Append('}');
		 }
			}
			finally
			{
			  rwLock.stopReading();
			}
		 }
		 sb.Append(']');

		 return sb.ToString();
	  }

	  public string getDomainName()
	  {
		return ogriBuilder.DomainName;
	  }

	  public string getZoneName()
	  {
		return ogriBuilder.ZoneName;
	  }

	  public string getObjectGridName()
	  {
		return ogriBuilder.ObjectGridName;
	  }

	  private void setDomainName(string name)
	  {
		if (name != null)
		{
		  ogriBuilder.SetDomainName(name);
		}
		else
		{
		  ogriBuilder.ClearDomainName();
		}
	  }

	  private void setZoneName(string name)
	  {
		if (name != null)
		{
		  ogriBuilder.SetZoneName(name);
		}
		else
		{
		  ogriBuilder.ClearZoneName();
		}
	  }

	  private void setObjectGridName(string name)
	  {
		if (name != null)
		{
		  ogriBuilder.SetObjectGridName(name);
		}
		else
		{
		  ogriBuilder.ClearObjectGridName();
		}
	  }

	  /// <summary>
	  /// Creates a copy of this route info.
	  /// </summary>
	  /// <returns> A copy of this route info object. </returns>
	  public XIOObjectGridRouteInfoImpl clone()
	  {
		return new XIOObjectGridRouteInfoImpl(this);
	  }


 }
}
