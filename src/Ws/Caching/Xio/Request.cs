using System;


namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Common fields of a client request: context, epoch, transaction UUID, time and grid name
	/// index.
	/// </summary>
	internal interface Request
	{
		void setContext(ObjectGridOrbContextData ctx);

		ObjectGridOrbContextData getContext();

		/// <summary>
		/// The epoch is given through a parameter named version.
		/// </summary>
		long getEpoch();
		void setEpoch(long version);

		bool isReadOnly();
		void setReadOnly(bool readOnly);

		String ToString();

		IBM.Ws.Caching.Utils.UUID getTxUUID();
		void setTxUUID(IBM.Ws.Caching.Utils.UUID uuid);

		/// <summary>
		/// The client count is a short, set through setClientCount.
		/// </summary>
		short getClientCount();

		long getTime();
		void setTime(long time);

		int getTxRGM();
		void setTxRGM(int txRGM);

		void setClientCount(short cid);

		/// <summary>
		/// The grid is identified by an index instead of by its name.
		/// </summary>
		int getObjectGridNameIndex();

		void setObjectGridNameIndex(int objectGridNameIndex);

		/// <summary>
		/// For XAP599+. 
		/// Set message version (RequestSystemEvent.Builder.MessageVersion) to protocol buffer builder
		/// Once set, the message will be serialized with ProtocolVersion - Version2
		/// </summary>
		void setMessageVersion(Int16 msgVersion);

		/// <summary>
		/// For XAP599+.
		/// Get the messageVersion field in the protocol buffer
		/// </summary>
		Int16 getMessageVersion();
	}
}
