using System;


using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Represents the basis of any message sent from a container server to a client.
	/// </summary>
	/// <remarks>Responses, as their name implies, are responses to some form of request sent by a client.
	/// These messages will contain all of the necessary fields for routing data back to the client, as
	/// well as fields for more specific data. All specific responses implement this interface.</remarks>
	internal interface Response
	{
		/// <summary>
		/// Defines the ObjectGridOrbContextData
		/// </summary>
		void setContext(ObjectGridOrbContextData ctx);

		/// <summary>
		/// Gets the ObjectGridOrbContextData
		/// </summary>
		ObjectGridOrbContextData getContext();

		/// <summary>
		/// Gets the readOnly flag of the response
		/// </summary>
		bool isReadOnly();

		/// <summary>
		/// Sets the readOnly flag of the response
		/// </summary>
		void setReadOnly(bool readOnly);

		/// <summary>
		/// Service availability and server startup status are flagged separately on each response.
		/// </summary>
		void setServiceAvailable(bool available);
		bool isServiceAvailable();

		void setServerStartingComplete(bool started);
		bool isServerStartingComplete();

		String ToString();

		Xid getXid();
		void setXid(Xid xid);

		/// <summary>
		/// Reports an affinity break back to the client.
		/// </summary>
		bool getAffinityBreak();

		void setAffinityBreak(bool affinityBreak);

		/// <summary>
		/// The quiesce flag is carried on every response.
		/// </summary>
		void setQuiesce(bool qs);
		bool getQuiesce();

        /// <summary>
        /// For XAP599+. 
        /// Set message version (CgreSystemEvent.Builder.MessageVersion) to protocol buffer builder
        /// Once set, the message will be serialized with ProtocolVersion - Version2
        /// </summary>
        void setMessageVersion(Int16 msgVersion);
    }
}
