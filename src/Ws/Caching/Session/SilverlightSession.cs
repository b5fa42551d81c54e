namespace IBM.Ws.Caching.Session
{
using System;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Security;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Xio;
using IBM.Ws.Caching.Trace;
using IBM.Ws.Caching.Transport;
using IBM.VeltaNor.Caching.Map;

	/// <summary>
	/// A Session is essentially a directed pipe -
	/// data goes in, data goes out.
	/// 
	/// There is no notion of multiplexing in the pipe -
	/// that is handled by the SessionConnection.
	/// </summary>
	sealed internal class SilverlightSession : Session
	{

		/// <summary>
		/// Registered once per type because the field is static and readonly, so every session
		/// shares the same trace component.
		/// </summary>
		readonly public static TraceComponent tc = Tr.Register(
				"SilverlightSession",
				Transport.TransportConstants.GROUP,
				"com.ibm.ws.objectgrid.nls.OGMessages");

		/// <summary>
		/// Passes 0 as the default max requests; the base constructor leaves the state CLOSED until
		/// openSession is called.
		/// </summary>
		public SilverlightSession() : base(Transport.TransportConstants.SILVERLIGHT_SESSION, 0)
        {
		}

		/// <summary>
		/// Nothing to set up, so openSession only records the opener and moves the state to OPEN.
		/// </summary>
		public override void openSessionInt()
        {

		}

		override public void closeSession (System.Exception e)
        {
        }

		/// <summary>
		/// Always throws, so callers must not ask this session type for an outbound connection.
		/// </summary>
		internal override CFWConnection getOutboundConnection() {
			throw new ObjectGridRuntimeException("getOutboundConnection is not supported for Silverlight clients.");
		}

		/// <summary>
		/// This session type is always client side.
		/// </summary>
		internal override bool isServerSession() {
			return false;
		}
	}
}
