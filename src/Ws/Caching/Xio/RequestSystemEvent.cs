using System;
using System.Text;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// A RequestSystemEvent represents all events between client and server
	/// related to clients connecting, disconnecting, replication and fragmentation
	/// policy updates, or any other events that don't seem to fit into querry or update.
	/// </summary>
	internal class RequestSystemEvent : RequestImpl
	{
		/// <summary>
		/// Reference to an empty byte array
		/// </summary>
		private static readonly byte[] EMPTY_BYTE_ARRAY = new byte[0];
		/// <summary>
		/// Response ID for each request
		/// </summary>
		[NonSerialized]
		private static long responseID = 0;

		/// <summary>
		/// Time the request was initially created
		/// </summary>
		[NonSerialized]
		public long initialRequestArrivalTime;
		/// <summary>
		/// Reference to the time the message come through on the client
		/// </summary>
		[NonSerialized]
		private long messageClientTransmissionTime;
		/// <summary>
		/// Keeps track of the PerRequest Identifier
		/// </summary>
		[NonSerialized]
		public int perRequestIdentifier;
		/// <summary>
		/// Reference to the Message type
		/// </summary>
		[NonSerialized]
		public int messageType;
		/// <summary>
		/// Reference to the operation type
		/// </summary>
		[NonSerialized]
		public int operationType;

		/// <summary>
		/// Reference to whether the transaction is read/write on this client.
		/// </summary>
		[NonSerialized]
		private bool readWriteTransaction;
		/// <summary>
		/// Reference to whether the initial operation was read/write
		/// </summary>
		[NonSerialized]
		private bool initialReadWriteOperation;
		/// <summary>
		/// Reference to the session timeout
		/// </summary>
		[NonSerialized]
		private int sessionTimeout;
		/// <summary>
		/// Reference to whether it is in a client or not
		/// </summary>
		[NonSerialized]
		protected bool isItClient = true; // default to client code

		/// <summary>
		/// Reference to the client security context
		/// </summary>
		[NonSerialized]
		public ClientSecurityContext csContext;
		/// <summary>
		/// Reference to the SessionSecurityContext
		/// </summary>
		[NonSerialized]
		private SessionSecurityContext sessionContext;

		/// <summary>
		/// Reference to the compression policy
		/// </summary>
		[NonSerialized]
		public short compressionPolicy;
		/// <summary>
		/// Reference to see if it is a client load event
		/// </summary>
		[NonSerialized]
		private bool isItClientLoad;

		/// <summary>
		/// Reference to whether the message is to be reserialized
		/// </summary>
		[NonSerialized]
		protected bool reSerialize;

		/// <summary>
		/// Reference to the client routing context
		/// </summary>
		[NonSerialized]
		private byte[] clientRoutingContext = EMPTY_BYTE_ARRAY;

		/// <summary>
		/// Reference to the client request future 
		/// </summary>
		[NonSerialized]
		private Future requestAsyncFuture;

		/// <summary>
		///  Reference to asyncSend flag
		/// </summary>
		[NonSerialized]
		private bool asyncSend;

		/// <summary>
		/// Constructor
		/// </summary>
		public RequestSystemEvent()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="messageType">the messageType</param>
		/// <param name="operationType">operationType</param>
		/// <param name="isReadWriteTransaction">isReadWriteTransaction</param>
		/// <param name="isInitialReadWriteOperation">isInitialReadWriteOperation</param>
		/// <param name="sessionTimeout">sessionTimeout</param>
		/// <param name="isClientLoad">isClientLoad</param>
		/// <param name="messageVersion">the messageVersion</param>
		/// <param name="mapName">name of the map to operate on</param>
		/// <param name="txXID">XID</param>
		protected RequestSystemEvent(int messageType, int operationType, bool isReadWriteTransaction, bool isInitialReadWriteOperation, int sessionTimeout, bool isClientLoad, short messageVersion, String mapName, Xid txXID)
			: base(messageVersion, mapName, txXID)
		{
			// This constructor does not set objectGridName, client count or perRequestIdentifier;
			// initializeRequest fills those later.
			this.messageType = messageType;
			this.operationType = operationType;
			this.readWriteTransaction = isReadWriteTransaction;
			this.initialReadWriteOperation = isInitialReadWriteOperation;
			this.sessionTimeout = sessionTimeout;
			this.isItClientLoad = isClientLoad;
		}

		/// <summary>
		/// Sets all of values from the tranContext onto this system event
		/// </summary>
		/// <param name="ogName">the ObjectGrid Name</param>
		/// <param name="tranContext">the current transaction context</param>
		/// <param name="tranTimeout">the timeout of the transaction</param>
		/// <param name="clientID">the clientID as the clientCount</param>
		public void initializeRequest(String ogName, ClientTransactionContext tranContext, int tranTimeout, short clientID)
		{
			// tranContext must not be null; its UUID, flags and per-request counter are copied,
			// not referenced.
			objectGridName = ogName;
			// set only those fields
			// that are needed by
			// this instance
			setTxUUID(tranContext.ivTranUUID);
			clientCount = clientID;
			initialReadWriteOperation = tranContext.ivIsInitialRWTranOperation;
			readWriteTransaction = tranContext.ivIsReadWriteTransaction;
			// Copied once here, so later changes to the context's counter do not reach this
			// request.
			perRequestIdentifier = tranContext.ivPerRequestCounter;
			sessionTimeout = tranTimeout;
		}

		/// <summary>
		/// Returns the messageType
		/// </summary>
		/// <returns>int messageType</returns>
		public int getMessageType()
		{
			return this.messageType;
		}

		/// <summary>
		/// Sets the messageType of the message to be sent
		/// </summary>
		/// <param name="messageType">the messageType</param>
		public void setMessageType(int messageType)
		{
			this.messageType = messageType;
		}

		/// <summary>
		/// Gets the client routing context.
		/// </summary>
		/// <returns>A byte array containing the client routing context. </returns>
		public byte[] getClientRoutingContext()
		{
			return clientRoutingContext;
		}

		/// <summary>
		/// Sets the client routing context.
		/// </summary>
		/// <param name="context">A byte array containing the client routing context to send over to the server.</param>
		public void setClientRoutingContext(byte[] context)
		{
			if (context == null)
			{
				// Null is rejected so getClientRoutingContext never returns null; the default is
				// an empty array.
				throw new ArgumentException("The context argument must not be null.");
			}
			// The array is kept as given, not copied, so changes by the caller show in the
			// message.
			clientRoutingContext = context;
		}

		/// <summary>
		/// Indicates whether the request is in a client.
		/// </summary>
		/// <returns>true in the client, false is not</returns>
		public bool isClient()
		{
			return isItClient;
		}

		/// <summary>
		/// Sets whether the operation is in the client or not.
		/// </summary>
		/// <param name="client">true in the client, false is not</param>
		public void setClient(bool client)
		{
			this.isItClient = client;
		}

		/// <summary>
		/// Overriding the ToString in class Object
		/// </summary>
		/// <returns>string representation of this object</returns>
		public override string ToString()
		{
			StringBuilder s = new StringBuilder(base.ToString());
			s.Append("[ isItClient=" + isItClient + " ] \n");

			if (csContext != null)
			{
				s.Append("[ ClientSecurityContext=" + csContext + " ] \n");
			}
			if (sessionContext != null)
			{
                s.Append("[ SessionSecurityContext=" + sessionContext + " ] \n");
			}

			return s.ToString();

		}

		/// <summary>
		/// Returns the initialReadWriteOperation setting.
		/// </summary>
		/// <returns>boolean</returns>
		public bool getInitialReadWriteOperation()
		{
			return this.initialReadWriteOperation;
		}

		/// <summary>
		/// Sets the initialReadWriteOperation flag to the given parameter
		/// </summary>
		/// <param name="initialReadWriteOperation">the value to set on this object</param>
		public void setInitialReadWriteOperation(bool initialReadWriteOperation)
		{
			this.initialReadWriteOperation = initialReadWriteOperation;
		}

		/// <summary>
		/// Gets the readWriteTransaction setting.
		/// </summary>
		/// <returns>boolean flag</returns>
		public bool getReadWriteTransaction()
		{
			return this.readWriteTransaction;
		}

		/// <summary>
		/// Sets the readWriteTransaction flag to the given value
		/// </summary>
		/// <param name="readWriteTransaction">the value to be set on this object</param>
		public void setReadWriteTransaction(bool readWriteTransaction)
		{
			this.readWriteTransaction = readWriteTransaction;
		}

		/// <summary>
		/// Gets the transaction identifier
		/// </summary>
		/// <returns>string representation of the XID</returns>
		public string getTransactionIdentifier()
		{
			// Throws NullReferenceException when no Xid has been set.
			return this.getXid().ToString();
		}

		/// <summary>
		/// Returns the client request ID.
		/// </summary>
		/// <returns>the client request ID as a string</returns>
		public string getClientRequestID()
		{
			// String concatenation prints a null Xid as empty, so this gives "_5" for request 5
			// instead of throwing.
			return getXid() + "_" + perRequestIdentifier;
		}

		/// <summary>
		/// Gets the type of operation invoked by the client API.
		/// </summary>
		/// <returns>int operation</returns>
		public int getOperationType()
		{
			return this.operationType;
		}

		/// <summary>
		/// Sets the operation type of the operation being invoked by the client
		/// </summary>
		/// <param name="operationType">the operation type</param>
		public void setOperationType(int operationType)
		{
			this.operationType = operationType;
		}

		/// <summary>
		/// Returns the client security context.
		/// </summary>
		/// <returns>ClientSecurityContext</returns>
		public ClientSecurityContext getCsContext()
		{
			return csContext;
		}

		/// <summary>
		/// Sets the client security context.
		/// </summary>
		/// <param name="c">ClientSecurityContext</param>
		public void setCsContext(ClientSecurityContext c)
		{
			this.csContext = c;
		}

		/// <summary>
		/// Gets the session security context if it is set.
		/// </summary>
		/// <returns>SessionSecurityContext</returns>
		public SessionSecurityContext getSessionContext()
		{
			return this.sessionContext;
		}

		/// <summary>
		/// Sets the session security context if there is one.
		/// </summary>
		/// <param name="aSsessionContext">SessionSecurityContext</param>
		public void setSessionContext(SessionSecurityContext aSsessionContext)
		{
			this.sessionContext = aSsessionContext;
		}

		/// <summary>
		/// Returns the message type of this request as a string
		/// </summary>
		/// <returns>string that represents the message type</returns>
		public string getStringMessageType()
		{
			string messageTypeAsString = null;

			// Unknown codes fall back to the number itself, so 1001 comes out as "1001".
			switch (messageType)
			{
				case SystemEventTypeCatalog.CFGSVC_GETCONFIG_REQUEST_EVENT:
					messageTypeAsString = "CONFIG";
					break;
				case SystemEventTypeCatalog.CFGSVC_GETCONFIG_REQUEST_EVENT_CLIENT:
					messageTypeAsString = "CONFIG_CLIENT";
					break;
				case SystemEventTypeCatalog.GET_REQUEST_EVENT:
					messageTypeAsString = "GET";
					break;
				case SystemEventTypeCatalog.BATCHUPDATE_REQUEST_EVENT:
					messageTypeAsString = "BATCH-UPDATE";
					break;
				case SystemEventTypeCatalog.COMMIT_REQUEST_EVENT:
					messageTypeAsString = "COMMIT";
					break;
				case SystemEventTypeCatalog.FLUSH_REQUEST_EVENT:
					messageTypeAsString = "FLUSH";
					break;
				case SystemEventTypeCatalog.READWRITE_REQUEST_EVENT:
					messageTypeAsString = "READ_WRITE";
					break;
				default:
					messageTypeAsString = messageType.ToString();
					break;
			}

			return messageTypeAsString;
		}

		/// <summary>
		/// Returns the client request ID sequence number.
		/// </summary>
		/// <returns>int perRequestIdentifier</returns>
		public int getPerRequestIdentifier()
		{
			return perRequestIdentifier;
		}

		/// <summary>
		/// Sets the client request Identifier.
		/// </summary>
		/// <param name="perRequestIdentifier">int</param>
		public void setPerRequestIdentifier(int perRequestIdentifier)
		{
			this.perRequestIdentifier = perRequestIdentifier;
		}

		/// <summary>
		/// Returns the transaction session timeout 
		/// </summary>
		/// <returns>session tmeout</returns>
		public int getSessionTimeout()
		{
			return this.sessionTimeout;
		}

		/// <summary>
		/// Sets the transaction session timeout
		/// </summary>
		/// <param name="sessionTimeout">the session timeout</param>
		public void setSessionTimeout(int sessionTimeout)
		{
			this.sessionTimeout = sessionTimeout;
		}

		/// <summary>
		/// Returns the time the initial request arrived in the client.
		/// </summary>
		/// <returns>time in millisecond</returns>
		public long getInitialRequestArrivalTime()
		{
			return this.initialRequestArrivalTime;
		}

		/// <summary>
		/// Sets the time of the initial request arrival time.
		/// </summary>
		/// <param name="initialRequestArrivalTime">the initial arrival time in milliseconds</param>
		public void setInitialRequestArrivalTime(long initialRequestArrivalTime)
		{
			this.initialRequestArrivalTime = initialRequestArrivalTime;
		}

		/// <summary>
		/// Returns the time the message came through on the client.
		/// </summary>
		/// <returns>messageClientTransmissionTime</returns>
		public long getMessageClientTransmissionTime()
		{
			return this.messageClientTransmissionTime;
		}

		/// <summary>
		/// Sets the time of the messsage arrival at the client.
		/// </summary>
		/// <param name="messageClientTransmissionTime">the time the message came through on the client</param>
		public void setMessageClientTransmissionTime(long messageClientTransmissionTime)
		{
			this.messageClientTransmissionTime = messageClientTransmissionTime;
		}

		/// <summary>
		/// Increments the response ID and returns the new value.
		/// </summary>
		/// <returns>the new response ID</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]private static long incrementResponseID()
		{
			// Synchronized on the type because the counter is static and shared by all instances;
			// the first call returns 1.
			return ++responseID;
		}

		/// <summary>
		/// Returns the compression policy
		/// </summary>
		/// <returns>compression policy</returns>
		public short getCompressionPolicy()
		{
			return compressionPolicy;
		}

		/// <summary>
		/// Sets the compression policy
		/// </summary>
		/// <param name="compressionPolicy">the compression policy</param>
		public void setCompressionPolicy(short compressionPolicy)
		{
			this.compressionPolicy = compressionPolicy;
		}

		/// <summary>
		/// Reserializstion flags
		/// </summary>
		/// <param name="reSerialize">boolean</param>
		public void setReserialize(bool reSerialize)
		{
			this.reSerialize = reSerialize;
		}

		/// <summary>
		/// Returns booleans stating if the message is to be reserialized
		/// </summary>
		/// <returns>boolean</returns>
		public bool needToReserialize()
		{
			return this.reSerialize;
		}

		/// <summary>
		/// Gets the indicator to tell if this is a client load
		/// </summary>
		/// <returns>boolean true for load</returns>
		public bool isClientLoad()
		{
			return isItClientLoad;
		}

		/// <summary>
		/// Sets the client load flag to true
		/// </summary>
		public void setClientLoad()
		{
			// Only sets the flag; use the overload with a parameter to clear it.
			isItClientLoad = true;
		}

		/// <summary>
		/// Sets the indicator to true or false for client load
		/// </summary>
		/// <param name="clientLoad">true or false</param>
		public void setClientLoad(bool clientLoad)
		{
			isItClientLoad = clientLoad;
		}

		/// <summary>
		/// Gets the indicator to indicate whether a response should be forwarded or not.
		/// </summary>
		/// <returns>boolean - true if it needs to forward the response back</returns>
		public override bool isForwardResponse()
		{
			// Overrides only forward to the base class and add no behaviour.
			return base.isForwardResponse();
		}

		/// <summary>
		/// Sets the indicator to indicate whether a response should be forwarded or not.
		/// </summary>
		/// <param name="forward">set to true if the response needs to be forwarded back</param>
		public override void setForwardReponse(bool forward)
		{
			base.setForwardReponse(forward);
		}

		/// <summary>
		/// Gets the grid MD epoch 
		/// </summary>
		/// <returns> grid MD epoch  as long</returns>
		public override long getGridMDEpoch()
		{
			return base.getGridMDEpoch();
		}

		/// <summary>
		/// Sets the grid MD epoch
		/// </summary>
		/// <param name="epoch">the latet MD epoch value</param>
		public override void setGridMDEpoch(long epoch)
		{
			base.setGridMDEpoch(epoch);
		}

		/// <summary>
		/// set ack future of the asynchronous request
		/// </summary>
		/// <param name="ackFuture">ack future</param>
		public void setFuture(Future ackFuture)
		{
			this.requestAsyncFuture = ackFuture;
		}

		/// <summary>
		/// get ack future of the asynchronous request, or null if none was set
		/// </summary>
		public Future getFuture()
		{
			return this.requestAsyncFuture;
		}

		/// <summary>
		/// return asyncSend flag
		/// </summary>
		public bool isAsyncSend()
		{
			return asyncSend;
		}

		/// <summary>
		/// sets asyncSend flag
		/// </summary>
		public void setAsyncSend(bool send)
		{
			this.asyncSend = send;
		}
	}
}
