/*
 * Adds a host and a JMX service URL to the XIO bind data, always with version 55. Its remotable
 * object is an XIO grid server built from the reference's target id.
 */
using com.ibm.ws.xs.xio.protobuf;
using IBM.VeltaNor.Caching;
using System;


namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Wrapper of XIORefIor that implements ServerBindInfo interface.
    /// </summary>
    class XIOServerBindInfo : XIOBindInfo, ServerBindInfo
    {

        private string host;

        private string jmxServiceURL;

        public XIOServerBindInfo(String host, String jmxServiceURL, XIORefIOR ior, bool generateName)
            : base(generateName, 55, ior)
        {
            this.host = host;
            this.jmxServiceURL = jmxServiceURL;
        }

        /// <summary>
        /// Builds a new server object on each call.
        /// </summary>
        public override Remotable getRemotable() {
            return new XIOObjectGridServer(getXIORefIOR().TargetRefId);
        }

        public String getJMXServiceURL() {
            return jmxServiceURL;
        }

        public String getHost()
        {
            return host;
        }
    }
}
