using System;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// The RequestImpl class is the transport session implementation of the API
	/// level Request interface.
	///  <p></p>
	/// A Request does not contain pointers to big objects like the ObjectGrid
	/// or ObjectMap. Instead the request will use the ObjectGridName or the MapName.
	/// </summary>
	internal class RequestImpl : Request
	{
		/// <summary>
		/// Reference to the Logger
		/// </summary>
		private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "RequestImpl");
		/// <summary>
		/// Reference to the request version
		/// </summary>
		[NonSerialized]
		private long version = -1;
		/// <summary>
		/// Reference to whether the requested operation is read only or not
		/// </summary>
		[NonSerialized]
		private bool isItReadOnly = true; // default to read only, that's what most requests are
		/// <summary>
		/// Reference so the ClientID
		/// </summary>
		[NonSerialized]
		protected short clientCount;
		/// <summary>
		/// Returns the transaction UUID
		/// </summary>
		[NonSerialized]
		private UUID uuid;
		/// <summary>
		/// Reference to the XID of the particular Client transaction
		/// </summary>
		[NonSerialized]
		private Xid xid;
		/// <summary>
		/// Reference to the named grid
		/// </summary>
		[NonSerialized]
		public string objectGridName;
		/// <summary>
		/// Reference to whether the objectGridName is a SYS_ or a Client ID
		/// </summary>
		[NonSerialized]
		private bool isSysData;
		/// <summary>
		/// the creator ID of this request 
		/// </summary>
		[NonSerialized]
		public string ivClientID;
		/// <summary>
		/// Reference to the map index
		/// </summary>
		[NonSerialized]
		private int mapNameIndex = -1;
		/// <summary>
		/// Reference to the ObjectGrid name index
		/// </summary>
		[NonSerialized]
		private int objectGridNameIndex = -1;
		/// <summary>
		/// Reference to the transaction RGM
		/// </summary>
		[NonSerialized]
		private int txRGM = -9;
		/// <summary>
		/// Reference to the time of the request in milliseconds
		/// </summary>
		[NonSerialized]
		private long time;
		/// <summary>
		/// Routing policy of the message (forward to primary, read only replica, or any)
		/// </summary>
		[NonSerialized]
		private short routingTargetPolicy;
		/// <summary>
		/// Reference to the ObjectGrid Orb context
		/// </summary>
		[NonSerialized]
		private ObjectGridOrbContextData orbContext;
		/// <summary>
		/// Reference to whether a response should be forwarded or not
		/// </summary>
		[NonSerialized]
		private bool forward = false;
		/// <summary>
		/// Reference to the latest GridMD Epoch owned by the client
		/// </summary>
		[NonSerialized]
		private long gridMDEpoch = 0;
		/// <summary>
		/// Returns the time of the request in milliseconds.
		/// </summary>
		/// <returns>the time in milliseconds</returns>
		public long getTime()
		{
			// Value is whatever the caller last passed to setTime; nothing in this class fills it
			// in, so it stays 0 until set.
			return time;
		}

		/// <summary>
		/// Sets the time of the request in milliseconds.
		/// </summary>
		/// <param name="time">the time in milliseconds</param>
		public void setTime(long time)
		{
			this.time = time;
		}

		/// <summary>
		/// Indicates whether the request is a Read-Only request.
		/// </summary>
		/// <returns> boolean true if it is a Read-Only, false if it is a Read-Write
		/// request.
		/// </returns>
		public bool isReadOnly()
		{
			if (logger.IsDebugEnabled)
			{
				// Logged only at debug level, so the string concatenation is skipped when debug is
				// off.
				logger.Debug("isReadOnly, value= " + isItReadOnly);
			}

			return isItReadOnly;
		}

		/// <summary>
		/// Sets the request to Read-Only or Read-Write.
		/// </summary>
		/// <param name="readOnly"></param>
		public void setReadOnly(bool readOnly)
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("setReadOnly, value= " + readOnly);
			}

			// Setting the flag also overwrites the routing policy, so a later call to setReadOnly
			// undoes any routing chosen before it.
			this.isItReadOnly = readOnly;
			if (this.isItReadOnly == true)
			{
				// Read-only requests may be served by a read-only replica.
				this.routingTargetPolicy = Constants.TARGET_POLICY_REPLICA_READ_ONLY;
			}
			else
			{
				// Read-write requests must go to the primary, since only the primary takes writes.
				this.routingTargetPolicy = Constants.TARGET_POLICY_PRIMARY_ONLY;
			}
		}

		/// <summary>
		/// Returns the client count for this client
		/// </summary>
		/// <returns>short clientID</returns>
		public short getClientCount()
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("getClientCount, value=" + clientCount);
			}

			return clientCount;
		}

		/// <summary>
		/// Sets the client count for this client to the given value
		/// </summary>
		/// <param name="clientCount">the client count</param>
		public void setClientCount(short clientCount)
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("setClientCount, value=" + clientCount);
			}

			this.clientCount = clientCount;
		}

		/// <summary>
		/// Sets the unique identifier for the ObjectGrid transaction
		/// </summary>
		/// <param name="uuid"></param>
		public void setTxUUID(UUID uuid)
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("setTxUUID: uuid=" + uuid);
			}

			// The UUID is stored and then wrapped in a fresh Xid, so any Xid set earlier is
			// replaced; call setXid after this to use a different Xid.
			this.uuid = uuid;
			// The Xid pairs the NULLXID marker with the transaction UUID, so two requests with the
			// same UUID get equal-looking Xids.
			setXid(new XidImpl(XidImpl.NULLXID, uuid));
		}

		/// <summary>
		/// Sets the ObjectGrid transaction identifier
		/// </summary>
		/// <param name="xid">XID</param>
		public void setXid(Xid xid)
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("xid, value=" + xid);
			}

			this.xid = xid;
		}

		/// <summary>
		/// Returns the ObjectGrid transaction UUID
		/// </summary>
		/// <returns>UUID</returns>
		public UUID getTxUUID()
		{
			return uuid;
		}

		/// <summary>
		/// Returns the ObjectGrid transaction identifier
		/// </summary>
		/// <returns>XID</returns>
		public Xid getXid()
		{
			return xid;
		}

		/// <summary>
		/// Reference to the request builder
		/// </summary>
		[NonSerialized]
		protected readonly com.ibm.ws.xs.xio.protobuf.RequestEventData.Builder reqBldr =
			new com.ibm.ws.xs.xio.protobuf.RequestEventData.Builder();

		/// <summary>
		/// Constructor
		/// </summary>
		public RequestImpl()
		{
			// Every request built with the default constructor starts at message version 55; the
			// other constructor takes the version from the caller.
			setMessageVersion(VersionConstants.CURRENT_VERSION);

			if (logger.IsDebugEnabled)
			{
				logger.Debug("CTOR, value=" + this);
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="messageVersion">version of the messages being sent</param>
		/// <param name="mapName">name of the map requested</param>
		/// <param name="txXID">XID</param>
		internal RequestImpl(short messageVersion, String mapName, Xid txXID)
		{
			// The map name is kept in the protobuf builder, not a field, so setMapName ignores a
			// null name here and the builder keeps no map name.
			setMessageVersion(messageVersion);
			setMapName(mapName);
			setXid(txXID);
		}

		/// <summary>
		/// Returns the version of the data in the request
		/// </summary>
		/// <returns>the version, or epoch</returns>
		public long getEpoch()
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("getEpoch, value=" + version);
			}

			// Stays -1 until setEpoch is called, so -1 means no epoch has been set.
			return version;
		}

		/// <summary>
		/// Sets the version of the data in the request.
		/// </summary>
		/// <param name="version">the epoch</param>
		public void setEpoch(long version)
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("setEpoch, value=" + version);
			}

			this.version = version;
		}

		/// <summary>
		/// Gets the name of the ObjectMap in the connected, directly or in-directly,
		/// remote datagrid the client should interact with.
		/// </summary>
		/// <returns>Returns the name of the ObjectMap where information can be stored,
		/// or null if it is not set.</returns>
		public string getMapName()
		{
			// Reads from the protobuf builder; HasMapName is false until a non-null name has been
			// set, which is why null comes back instead of an empty string.
			if (reqBldr.HasMapName)
			{
				return reqBldr.MapName;
			}

			return null;
		}

		/// <summary>
		/// Sets the name of the ObjectMap in the connected datagrid the client should
		/// interact with. A null name is ignored.
		/// </summary>
		/// <param name="mapName"></param>
		public void setMapName(string mapName)
		{
			// A null name is dropped instead of clearing the builder, so once set the map name
			// cannot be removed through this method.
			if (mapName != null) {
				reqBldr.SetMapName(mapName);
			}
		}

		/// <summary>
		/// Gets the name of the ObjectGrid the client should interact with (using
		/// maps under transactions) in the connected datagrid.
		/// </summary>
		/// <returns>the name of the ObjectGrid</returns>
		public string getObjectGridName()
		{
			return this.objectGridName;
		}

		/// <summary>
		/// Sets the name of the ObjectGrid the client should interact with (using
		/// maps under transactions) in the connected datagrid.
		/// </summary>
		/// <param name="objectGridName">the name of the ObjectGrid</param>
		public void setObjectGridName(string objectGridName)
		{
			this.objectGridName = objectGridName;
		}

		/// <summary>
		/// Returns the transaction RGM
		/// </summary>
		/// <returns>the RGM or -9 if not applicable</returns>
		public int getTxRGM()
		{
			// -9 is the initial value and means no RGM applies.
			return txRGM;
		}

		/// <summary>
		/// Sets the transaction RGM
		/// </summary>
		/// <param name="txRGM">the RGM</param>
		public void setTxRGM(int txRGM)
		{
			this.txRGM = txRGM;
		}

		/// <summary>
		/// Gets the ObjectGridOrbContext.
		/// </summary>
		/// <returns>the ObjectGridOrbContext, or null if it hasn't been set.</returns>
		public ObjectGridOrbContextData getContext()
		{
			return this.orbContext;
		}

		/// <summary>
		/// Sets the ObjectGridOrbContext
		/// </summary>
		/// <param name="ctx">the ObjectGridOrbContext</param>
		public void setContext(ObjectGridOrbContextData ctx)
		{
			// Unlike setReadOnly, this leaves routingTargetPolicy as it was, so the policy and the
			// read-only flag can disagree after this call.
			orbContext = ctx;

			// Also propagate the read-only indicator
			if (ctx != null)
			{
				// A null context leaves the read-only flag at its previous value.
				isItReadOnly = ctx.isReadOnly();
			}
		}

		/// <summary>
		/// Overriding the ToString in class Object
		/// </summary>
		/// <returns>string representation of this object</returns>
		public override string ToString()
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder(" OBJECTGRID REQUEST: ");
			// Printed even when null; the xid is checked below so a missing transaction shows as
			// text instead of an empty field.
			s.Append("[ ObjectGridOrbContext:" + this.orbContext);
			if (xid != null)
			{
				s.Append("[ TXID=" + xid + " ] ");
			}
			else
			{
				s.Append("[ TXID is null ] ");
			}

			s.Append("[ RGCluster version =" + version + " ] ");
			s.Append("[ TxRGM =" + txRGM + " ] ");
			s.Append("[ ReadOnly =" + isItReadOnly + " ] ");
			s.Append("[ mapName =" + this.getMapName() + " ] ");
			s.Append("[ objectGridName =" + this.getObjectGridName() + " ] ");
			return s.ToString();
		}

		/// <summary>
		/// Returns the MapName index
		/// </summary>
		/// <returns>mapNameIndex</returns>
		public int getMapNameIndex()
		{
			return this.mapNameIndex;
		}

		/// <summary>
		/// Sets the map index
		/// </summary>
		/// <param name="mapNameIndex">mapNameIndex</param>
		public void setMapNameIndex(int mapNameIndex)
		{
			this.mapNameIndex = mapNameIndex;
		}

		/// <summary>
		/// Returns the client ID
		/// </summary>
		/// <returns>ivClientID</returns>
		public string getClientID()
		{
			return this.ivClientID;
		}

		/// <summary>
		/// Sets the client ID
		/// </summary>
		/// <param name="clientID">clientID</param>
		public void setClientID(string clientID)
		{
			this.ivClientID = clientID;
		}

		/// <summary>
		/// Returns the ObjectGridNameIndex
		/// </summary>
		/// <returns>objectgridNameIndex</returns>
		public int getObjectGridNameIndex()
		{
			return this.objectGridNameIndex;
		}

		/// <summary>
		/// Sets the ObjectGrid index
		/// </summary>
		/// <param name="objectGridNameIndex"> Index for objectGridName in 'ObjectGridNameIndex Table'</param>
		public void setObjectGridNameIndex(int objectGridNameIndex)
		{
			this.objectGridNameIndex = objectGridNameIndex;
		}

		/// <summary>
		/// Returns the routing policy of the given message
		/// </summary>
		/// <returns>short policy</returns>
		public short getRoutingTargetPolicy()
		{
			return this.routingTargetPolicy;
		}

		/// <summary>
		/// Sets the messageVersion of the Request
		/// </summary>
		/// <param name="msgVersion"> the messageVersion of the Request</param>
		public void setMessageVersion(short msgVersion)
		{
			reqBldr.SetMessageVersion(msgVersion);
		}

		/// <summary>
		/// Returns the message version of this request.
		/// </summary>
		/// <returns>short the messageVersion of the Request</returns>
		public short getMessageVersion()
        {
			// The builder holds the version in a wider field; the cast back to short is lossless
			// only for values set through setMessageVersion.
			return (short) reqBldr.MessageVersion;
		}


		/// <summary>
		/// Gets the indicator to indicate whether a response should be forwarded or not.
		/// </summary>
		/// <returns>boolean - true if it needs to forward the response back</returns>
		public virtual bool isForwardResponse()
		{
			return forward;
		}

		/// <summary>
		/// Sets the indicator to indicate whether a response should be forwarded or not.
		/// </summary>
		/// <param name="forward">set to true if the response needs to be forwarded back</param>
		public virtual void setForwardReponse(bool forward)
		{
			this.forward = forward;
		}

		/// <summary>
		/// Gets the grid MD epoch 
		/// </summary>
		/// <returns> grid MD epoch  as long</returns>
		public virtual long getGridMDEpoch()
		{
			return this.gridMDEpoch;
		}

		/// <summary>
		/// Sets the grid MD epoch
		/// </summary>
		/// <param name="epoch">the latet MD epoch value</param>
		public virtual void setGridMDEpoch(long epoch)
		{
			this.gridMDEpoch = epoch;
		}
	}
}
