using System;
using IBM.VeltaNor.Caching.Security;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Security
{
	/// <summary>
	/// This class is to store all the session security information according to the VR compatibility specifications.
	/// </summary>
	internal class SessionSecurityContext
	{
		/// <summary>
		/// The client side logger for this class
		/// </summary>
		static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Security", "SessionSecurityContext");

		/// <summary>
		/// Setters keep and getters return the caller's arrays by reference; no copy is made, so
		/// changes made to an array outside this class show through here.
		/// </summary>
		private byte[] ivCredential;
		private byte[] ivCredentialDescriptor;
		private byte[] ivSSOToken;

		/// <summary>
		/// Left out of serialization, so a deserialized context has no generator until setCredGen
		/// is called again.
		/// </summary>
		[NonSerialized]
		private ICredentialGenerator credGen;

		public SessionSecurityContext ()
		{
		}

		public byte[] getCredential ()
		{
			return ivCredential;
		}

		public void setCredential (byte[] credential)
		{
			ivCredential = credential;
		}

		public byte[] getCredentialSerializedDescriptor ()
		{
			return ivCredentialDescriptor;
		}

		public void setCredentialSerializedDescriptor (byte[] descriptor)
		{
			ivCredentialDescriptor = descriptor;
		}

		public byte[] getSSOToken ()
		{
			return ivSSOToken;
		}

		public void setSSOToken (byte[] ssoToken)
		{
			ivSSOToken = ssoToken;
		}

		public ICredentialGenerator getCredGen ()
		{
			return credGen;
		}

		public void setCredGen (ICredentialGenerator credGen)
		{
			this.credGen = credGen;
		}
	}
}
