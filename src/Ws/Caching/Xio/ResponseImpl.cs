using System;
using System.Text;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Response side of a request; it copies identity fields from the request so replies can be
	/// matched to their transaction.
	/// </summary>
	internal class ResponseImpl : Response
	{
		/// <summary>
		/// Reference to the logger
		/// </summary>
		private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "RequestImpl");

		/// <summary>
		/// Reference to the incoming Messages host
		/// </summary>
		[NonSerialized]
		private string host;
		/// <summary>
		/// Reference to the incoming Message port
		/// </summary>
		[NonSerialized]
		private int port;
		/// <summary>
		/// Reference to the objectGridName
		/// </summary>
		[NonSerialized]
		private string objectGridName;
		/// <summary>
		/// Reference to the map name
		/// </summary>
		[NonSerialized]
		private string mapName;
		/// <summary>
		/// Reference to the XID
		/// </summary>
		[NonSerialized]
		private Xid xid;
		/// <summary>
		/// Reference to whether the request was quiesced
		/// </summary>
		[NonSerialized]
		private bool qs;
		/// <summary>
		/// Reference to whether the transaction is read only
		/// </summary>
		[NonSerialized]
		private bool isItReadOnly = true;
		/// <summary>
		/// Reference to whether the service is available or not.
		/// </summary>
		[NonSerialized]
		private bool serviceAvailable = true;
		/// <summary>
		/// Reference to whether the server starting is completed or not.
		/// </summary>
		[NonSerialized]
		private bool serverStarted = true; 
		/// <summary>
		/// Reference to the client ID of the request
		/// </summary>
		[NonSerialized]
		private string ivClientID;
		/// <summary>
		/// Reference to whether the transaction affinity is broken or not.
		/// </summary>
		[NonSerialized]
		private bool affinityBreak = false;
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
		/// Reference to the response version
		/// </summary>
		[NonSerialized]
		protected short messageVersion = VersionConstants.CURRENT_VERSION;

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
			orbContext = ctx;
		}

		/// <summary>
		/// Sets the transaction identifier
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
		/// Gets the transaction identifier.
		/// </summary>
		/// <returns>XID</returns>
		public Xid getXid()
		{
			return xid;
		}

		/// <summary>
		/// Returns true if the request is read only
		/// </summary>
		/// <returns>boolean - true if read only</returns>
		public bool isReadOnly()
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("isReadOnly, value=" + isItReadOnly);
			}

			return isItReadOnly;
		}

		/// <summary>
		/// Sets if the read only request
		/// </summary>
		/// <param name="readOnly">whether the request is a read only request</param>
		public void setReadOnly(bool readOnly)
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("setReadOnly, value=" + readOnly);
			}

			isItReadOnly = readOnly;
		}

		/// <summary>
		/// Returns the response service availability
		/// </summary>
		/// <returns>serviceAvailable</returns>
		public bool isServiceAvailable() 
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("isServiceAvailable, value=" + serviceAvailable);
			}

			return serviceAvailable;
		}

		/// <summary>
		/// Returns the request server starting completed 
		/// </summary>
		/// <returns>serverStarted</returns>
		public bool isServerStartingComplete() 
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("isServerStartingComplete, value=" + serverStarted);
			}

			return serverStarted;
		}

		/// <summary>
		/// Sets if the request service is available or unavailable
		/// </summary>
		/// <param name="available">true or false</param>
		public void setServiceAvailable(bool available)
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("setServiceAvailable, value=" + available);
			}

			this.serviceAvailable = available;
		}

		/// <summary>
		/// Sets if the request server starting is completed or not
		/// </summary>
		/// <param name="started">true or false</param>
		public void setServerStartingComplete(bool started)
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("setServerStartingComplete, value=" + started);
			}

			this.serverStarted = started;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ResponseImpl()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="request">the RequestImpl object that this instance to be build from</param>
		/// <param name="servicedGMID">the client owner id per request</param>
		/// <param name="messageVersion">the messageVersion for this client</param>
		public ResponseImpl(RequestImpl request, string servicedGMID, short messageVersion)
		{
			// The copied Xid is the same object as the request's Xid, not a copy.
			this.xid = request.getXid();
			this.objectGridName = request.objectGridName;
			this.mapName = request.getMapName();
			this.ivClientID = request.ivClientID;
			// servicedGMID is accepted but not stored by this constructor.
			this.messageVersion = messageVersion;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="messageVersion">the messageVersion for this client</param>
		/// <param name="objectGridName">the objectgrid name</param>
		/// <param name="mapName">the mapname</param>
		/// <param name="rgmID">the rgmid where the client was serviced</param>
		/// <param name="qs">whether the response is to be quiesced or not</param>
		public ResponseImpl(short messageVersion, String objectGridName, String mapName, String rgmID, bool qs)
		{
			this.messageVersion = messageVersion;
			this.objectGridName = objectGridName;
			this.mapName = mapName;
			// rgmID is accepted but not stored, and the Xid stays null after this constructor.
			this.qs = qs;
		}

		/// <summary>
		/// Returns the Name of the ObjectGrid object which contains the keys and values referenced
		/// by this request.
		/// </summary>
		/// <returns>name of the ObjectGrid, or null if not set</returns>
		protected String getObjectGridName()
		{
			return this.objectGridName;
		}

		/// <summary>
		/// Sets the Name of the ObjectGrid object
		/// </summary>
		/// <param name="ogName">the name of the ObjectGrid</param>
		public void setObjectGridName(string ogName)
		{
			this.objectGridName = ogName;
		}

		/// <summary>
		/// Gets the ObjectMap which contains the keys and values referenced
		/// by this request.
		/// </summary>
		/// <returns>String mapName</returns>
		public string getMapName()
		{
			return this.mapName;
		}

		/// <summary>
		/// Sets the ObjectMap which contains the keys and values referenced
		/// by this request.
		/// </summary>
		/// <param name="map">String object</param>
		public void setMapName(string map)
		{
			this.mapName = map;
		}

		/// <summary>
		/// Gets the indicator to indicate whether it is quiescing or not.
		/// </summary>
		/// <returns>boolean</returns>
		public bool getQuiesce()
		{
			return this.qs;
		}

		/// <summary>
		/// Sets the indicator to indicate whether it is quiescing or not.
		/// </summary>
		/// <param name="qs">boolean</param>
		public void setQuiesce(bool qs)
		{
			this.qs = qs;
		}

		/// <summary>
		/// Gets the indicator to indicate whether it is break transaction affinity or not.
		/// </summary>
		/// <returns>boolean</returns>
		public bool getAffinityBreak()
		{
			return affinityBreak;
		}

		/// <summary>
		/// Sets the indicator to indicate whether it is break transaction affinity or not.
		/// </summary>
		/// <param name="affinityBreak">boolean</param>
		public void setAffinityBreak(bool affinityBreak)
		{
			this.affinityBreak = affinityBreak;
		}

		/// <summary>
		/// Overriding the ToString in class Object
		/// </summary>
		/// <returns>string representation of this Object</returns>
		public override string ToString()
		{
			StringBuilder s = new StringBuilder(" OBJECTGRID RESPONSE: ");
			// base is object here, so this adds the type name rather than more fields.
			s.Append(base.ToString());
			s.Append("[ ObjectGridOrbContext:").Append(this.orbContext);

			if (xid != null)
			{
				s.Append("[ TXID=").Append(xid).Append(" ] ");
			}
			else
			{
				s.Append("[ TXID is null ] ");
			}
			s.Append("[ server service availability =").Append(serviceAvailable).Append(" ] ");
			s.Append("[ server starting completion =").Append(serverStarted).Append(" ] ");
			s.Append("[ TransactionAffinityBreak =").Append(affinityBreak).Append(" ] ");
			// host and port are never assigned in this class, so they print as empty and 0 unless
			// set elsewhere.
			s.Append("[ from server =").Append(host).Append(" ] ");
			s.Append("[ with port =").Append(port).Append(" ] ");
			return s.ToString();
		}

		/// <summary>
		/// Returns the client ID
		/// </summary>
		/// <returns>ivClientID</returns>
		protected String getClientID()
		{
			return ivClientID;
		}

		/// <summary>
		/// Sets the messageVersion of the Response
		/// </summary>
		/// <param name="msgVersion"> the messageVersion of the Response</param>
		public void setMessageVersion(short msgVersion)
		{
			messageVersion = msgVersion;
		}

		/// <summary>
		/// Gets the indicator to indicate whether a response should be forwarded or not.
		/// </summary>
		/// <returns>boolean - true if it needs to forward the response back</returns>
		public bool isForwardResponse()
		{
			return forward;
		}

		/// <summary>
		/// Sets the indicator to indicate whether a response should be forwarded or not.
		/// </summary>
		/// <param name="forward">set to true if the response needs to be forwarded back</param>
		public void setForwardReponse(bool forward)
		{
			this.forward = forward;
		}

		/// <summary>
		/// Gets the grid MD epoch 
		/// </summary>
		/// <returns> grid MD epoch  as long</returns>
		public long getGridMDEpoch()
		{
			return gridMDEpoch;
		}

		/// <summary>
		/// Sets the grid MD epoch
		/// </summary>
		/// <param name="epoch">the latet MD epoch value</param>
		public void setGridMDEpoch(long epoch)
		{
			this.gridMDEpoch = epoch;
		}
	}
}
