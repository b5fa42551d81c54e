/*
 * Extends the client connection context with a cluster name and ClientProperties looked up by
 * ObjectGrid name.
 */
using System;


using IBM.Ws.Caching.Properties;

namespace IBM.Ws.Caching.Xio
{
    internal interface ClientClusterContext : IBM.VeltaNor.Caching.IClientConnectionContext
    {
        String getClusterName();

        ClientProperties getClientProperties(string objectGridName);
	}
	
}
