/*
 * Carries a container's binding details: it passes the IOR with fixed arguments to the XIOBindInfo
 * base and keeps the zone name, containing server name and container policy as given, returning
 * them through plain getters.
 */
using System.Security.Cryptography;
using IBM.VeltaNor.Caching;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Transport;

namespace IBM.Ws.Caching.Xio
{
    internal class XIOContainerBindInfo : XIOBindInfo, ContainerBindInfo, BindInfo
    {

        private string zoneName;

        private string containingServerName;

        private ContainerPolicy policy;

        /// <summary>
        /// All three values are stored unchecked, so a null argument comes back as null from its
        /// getter.
        /// </summary>
        public XIOContainerBindInfo(string zoneName, string containingServerName, XIORefIOR ior, ContainerPolicy containerPolicy) :
            base(true, 55, ior)
        {
            this.zoneName = zoneName;
            this.containingServerName = containingServerName;
            this.policy = containerPolicy;
        }

        /// <summary>
        /// This always returns null, so callers must handle having no Remotable.
        /// </summary>
        public override Remotable getRemotable()
        {
            return null;
        }

        public string getZoneName()
        {
            return zoneName;
        }

        public string getContainingServerName()
        {
            return containingServerName;
        }

        public ContainerPolicy getPolicy()
        {
            return policy;
        }
    }
}
