using System;

using IBM.VeltaNor.Caching;

using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    class XIOClusterStore : IClusterStore
    {

        static readonly ClientLogger logger = ClientLogger.GetClientLogger(
            "Client.Xio", "XIOClusterStore");

        /// <summary>
        /// Create a dummy IObjectGridRouteInfo for the given domain and
        /// object grid in the default zone
        /// </summary>
        /// <param name="domainName">Name of the domain</param>
        /// <param name="objectGridName">Name of the object grid</param>
        /// <returns>the dummy route info</returns>
        public IObjectGridRouteInfo createDummyIObjectGridInfo(String domainName, String objectGridName)
        {
            return new XIOObjectGridRouteInfoImpl(domainName, Constants.DEFAULT_ZONE, 
                objectGridName);
        }

        /// <summary>
        /// Handle exception during updateLocalDeploymentPolicyInfo
        /// </summary>
        public void handleException_updateLocalDeploymentPolicyInfo(System.Exception e, String domain, String gridName)
        {
            // Timeouts are expected during deployment-policy refresh, so only other errors get a
            // first-failure record.
            if (!(e is MessageTimeOutException))
            {
                logger.FirstFailException("Exception in method 'updateLocalDeploymentPolicyInfo.run'", e);
            }
            if (logger.IsDebugEnabled)
            {
                logger.Debug<String, String, String>("Unexpected error on {0}:{1}, {2}", domain, gridName, e.Message);
            }
        }
    }
}
