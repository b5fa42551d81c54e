using System;
using System.Text;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// ResponseSystemEvent represents the Response to a RequestSystemEvent.
	/// </summary>
	internal class ResponseSystemEvent : ResponseImpl
	{
		/// <summary>
		/// Reference to an empty byte array
		/// </summary>
		private static readonly byte[] EMPTY_BYTE_ARRAY = new byte[0];
		/// <summary>
		/// Reference to the response to the initial request arrival time
		/// </summary>
		[NonSerialized]
		public long initialRequestArrivalTime;
		/// <summary>
		/// Reference to the request identifier
		/// </summary>
		[NonSerialized]
		protected int perRequestIdentifier;
		/// <summary>
		/// Reference to whether the result was successful
		/// </summary>
		[NonSerialized]
		protected bool result;
		/// <summary>
		/// Reference to the results returned from the server
		/// </summary>
		[NonSerialized]
		protected System.Exception resultException;
		/// <summary>
		/// Reference to the message type
		/// </summary>
		[NonSerialized]
		protected int messageType;
		/// <summary>
		/// Reference to the time the message arrived at the server
		/// </summary>
		[NonSerialized]
		private long messageServerTransmissionTime;
		/// <summary>
		/// Reference to the operation type
		/// </summary>
		[NonSerialized]
		protected int operationType;
		/// <summary>
		/// Reference to the compression policy
		/// </summary>
		[NonSerialized]
		private short compressionPolicy;
		/// <summary>
		/// Reference to the session Security Context
		/// </summary>
		[NonSerialized]
		protected SessionSecurityContext sessionContext;
		/// <summary>
		/// Reference to the client Security context
		/// </summary>
		[NonSerialized]
		protected ClientSecurityContext csContext;
		/// <summary>
		/// Reference to the responseBytes
		/// </summary>
		[NonSerialized]
		private byte[] responseBytes;
		/// <summary>
		/// REference to the result exception thrown
		/// </summary>
		[NonSerialized]
		protected System.Exception throwable;

		/// <summary>
		/// Reference to the client routing context
		/// </summary>
		[NonSerialized]
		private byte[] clientRoutingContext = EMPTY_BYTE_ARRAY;

		/// <summary>
		/// Constructor
		/// </summary>
		public ResponseSystemEvent()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="request">the RequestSystemEvent object that this instance to be build from</param>
		/// <param name="servicedGMID">the client owner id per request</param>
		/// <param name="messageVersion">the messageVersion for this client</param>
		public ResponseSystemEvent(RequestSystemEvent request, string servicedGMID, short messageVersion) : base(request, servicedGMID, messageVersion)
		{
			// Security context, request id, arrival time and compression policy are copied from
			// the request so the reply matches it; the session context is not copied.
			this.csContext = request.csContext;
			this.perRequestIdentifier = request.perRequestIdentifier;
			this.initialRequestArrivalTime = request.initialRequestArrivalTime;
			this.compressionPolicy = request.compressionPolicy;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="messageVersion">the messageVersion for this client</param>
		/// <param name="objectGridName">the objectgrid name</param>
		/// <param name="mapName">the mapname</param>
		/// <param name="rgmID">the rgmid where the client was serviced</param>
		/// <param name="qs">whether the response is to be quiesced or not</param>
		/// <param name="result">did this request produce the wanted result</param>
		/// <param name="resultException">if result is false, the exception that caused it</param>
		/// <param name="messageType">the original message type sent which this response is the result of</param>
		public ResponseSystemEvent(short messageVersion, string objectGridName, string mapName, string rgmID, bool qs, bool result, System.Exception resultException, int messageType) : base(messageVersion, objectGridName, mapName, rgmID, qs)
		{
			// result and resultException are stored apart, so a caller should check result before
			// reading the exception.
			this.result = result;
			this.resultException = resultException;
			this.messageType = messageType;
		}

		/// <summary>
		/// Returns the messageType
		/// </summary>
		/// <returns>the messageType of this response</returns>
		public int getMessageType()
		{
			return this.messageType;
		}

		/// <summary>
		/// Sets the messageType of this response
		/// </summary>
		/// <param name="messageType">the messageType of this response</param>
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
		/// <param name="context">A byte array containing the client routing context.</param>
		public void setClientRoutingContext(byte[] context)
		{
			// Unlike the request side, null is accepted here, so getClientRoutingContext can
			// return null after this call.
			clientRoutingContext = context;
		}

		/// <summary>
		/// Returns the result of the transaction.
		/// </summary>
		/// <returns>boolean - true if success, false otherwise</returns>
		public bool getTransactionResult()
		{
			return result;
		}

		/// <summary>
		/// Sets the result flag to the given value
		/// </summary>
		/// <param name="result">boolean - true if success, false otherwise</param>
		public void setTransactionResult(bool result)
		{
			this.result = result;
		}

		/// <summary>
		/// Returns the resultException
		/// </summary>
		/// <returns>resultException</returns>
		public System.Exception getResultException()
		{
			return resultException;
		}

		/// <summary>
		/// Sets the resultException to the given value
		/// </summary>
		/// <param name="resultException">the value to be set</param>
		public void setResultException(System.Exception resultException)
		{
			this.resultException = resultException;
		}

		/// <summary>
		/// Gets the throwable received 
		/// </summary>
		/// <returns>the throwable received on the server</returns>
		public System.Exception getThrowable()
		{
			// Separate from resultException; the two are set on their own and neither clears the
			// other.
			return this.throwable;
		}

		/// <summary>
		/// Sets the throwable in the Response
		/// </summary>
		/// <param name="resultException">exception received on the server</param>
		public void setThrowable(System.Exception resultException)
		{
			this.throwable = resultException;
		}

		/// <summary>
		/// Overriding the ToString in class Object
		/// </summary>
		/// <returns>string representation of this Object</returns>
		public override string ToString()
		{
			StringBuilder s = new StringBuilder(base.ToString());

			if (resultException != null)
			{
				s.Append("[ ResultException =" + resultException + " ] ");
			}

			if (csContext != null)
			{
				s.Append("[ ClientSecurityContext =" + csContext + " ] ");
			}
			if (sessionContext != null)
			{
				s.Append("[ SessionSecurityContext =" + sessionContext + " ] ");
			}

			return s.ToString();
		}

		/// <summary>
		/// Returns the Client SecurityContext
		/// </summary>
		/// <returns>the client SecurityContext, or null if it is not set</returns>
		public ClientSecurityContext getCsContext()
		{
			return csContext;
		}

		/// <summary>
		/// Sets the Client SecurityContext
		/// </summary>
		/// <param name="c">the ClientSecurityContext</param>
		public void setCsContext(ClientSecurityContext c)
		{
			this.csContext = c;
		}

		/// <summary>
		/// Returns the session context, or null if it is not set
		/// </summary>
		/// <returns>SessionSecurityContext</returns>
		public SessionSecurityContext getSessionContext()
		{
			return this.sessionContext;
		}

		/// <summary>
		/// Sets the session security context
		/// </summary>
		/// <param name="aSsessionContext">the context</param>
		public void setSessionContext(SessionSecurityContext aSsessionContext)
		{
			this.sessionContext = aSsessionContext;
		}

		/// <summary>
		/// Returns the perRequestIdentifier
		/// </summary>
		/// <returns>int perRequestIdentifier</returns>
		public int getPerRequestIdentifier()
		{
			return perRequestIdentifier;
		}

		/// <summary>
		/// Sets the perRequestIdentifier to the given value
		/// </summary>
		/// <param name="perRequestIdentifier">the identifier</param>
		public void setPerRequestIdentifier(int perRequestIdentifier)
		{
			this.perRequestIdentifier = perRequestIdentifier;
		}

		/// <summary>
		/// Returns the client request Identifier.
		/// </summary>
		/// <returns>client request identifier as a string</returns>
		public string getClientRequestID()
		{
			// Calls ToString on the Xid, so it throws when no Xid has been set, unlike the request
			// version that prints it as empty.
			return getXid().ToString() + "_" + perRequestIdentifier;
		}

		/// <summary>
		/// Returns the time the initial request arrived.
		/// </summary>
		/// <returns>initialRequestArrivalTime</returns>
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
		/// Returns the time the message came through on the server.
		/// </summary>
		/// <returns>messageServerTransmissionTime</returns>
		public long getMessageServerTransmissionTime()
		{
			return this.messageServerTransmissionTime;
		}

		/// <summary>
		/// Sets the time of the messsage arrival at the server.
		/// </summary>
		/// <param name="messageServerTransmissionTime">the time the message came through on the server</param>
		public void setMessageServerTransmissionTime(long messageServerTransmissionTime)
		{
			this.messageServerTransmissionTime = messageServerTransmissionTime;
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
		/// Sets the result bytes of this Response object.
		/// </summary>
		/// <param name="cachedResponseBytes">- the result in byte[]</param>
		public void setResponseBytes(byte[] cachedResponseBytes)
		{
			// The array is kept as given, not copied.
			responseBytes = cachedResponseBytes;
		}

		/// <summary>
		/// Returns the response bytes, or null if they are not set.
		/// </summary>
		/// <returns>response bytes</returns>
		public byte[] getResponseBytes()
		{
			return responseBytes;
		}
	}
}
