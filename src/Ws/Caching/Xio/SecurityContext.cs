using System;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// SecurityContext represents the security authentication and authorization 
    /// data or information between the Client and Server. Client must present
    /// SecurityContext of an established session to the server in order for the 
    /// server to deem the session as valid.  
    /// </summary>
    abstract class SecurityContext
    {

    #region CTOR
        public SecurityContext()
        {
        // default transportType to Constants.UNDEFINED_PROTOCOL
        }

    #endregion

    #region Public

    /// <summary>
    /// Get the type of transport protocol use for transporting data over connection 
    /// associated with this SecurityContext.
    /// </summary>
    /// <returns> the type of connection over which calls with this SecurityContext was authenticated against.</returns>

        public int getTransportType()
        {
            return transportType;
        }

        /// <summary>
        /// Only the TCP/IP, SSL and undefined constants are accepted. Any other value throws
        /// ArgumentException and keeps the previous type.
        /// </summary>
        public void setTransportType(int type)
        {
            if ( type != Constants.TCP_IP_PROTOCOL && type != Constants.SSL_PROTOCOL 
                     && type != Constants.UNDEFINED_PROTOCOL )
            {
                throw new ArgumentException("Unknown transport type");
            }
            transportType = type;
        }

    #endregion

        /// <summary>
        /// Marked NonSerialized, so the transport type is not kept across serialization.
        /// </summary>
        [NonSerialized()]
        protected int transportType = Constants.UNDEFINED_PROTOCOL;
    }
}
