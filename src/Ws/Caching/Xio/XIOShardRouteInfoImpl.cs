using System;
using System.Text;
using IBM.Ws.Caching.Logging;

using com.ibm.ws.xs.xio.protobuf;
using IBM.VeltaNor.Caching;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Wraps a protobuf route-info builder; every setter edits the builder in place.
    /// </summary>
    class XIOShardRouteInfoImpl : IShardRouteInfo
    {

        static readonly ClientLogger logger = ClientLogger.GetClientLogger(
            "Client.Xio", "XIOShardRouteInfoImpl");
        private ShardRouteInfo.Builder sriBldr;
        private XIORemoteShardImpl shard;

        /// <summary>
        /// Builds a copy of sri, so later edits here do not change the passed message.
        /// </summary>
        public XIOShardRouteInfoImpl(ShardRouteInfo sri, XIOServiceMessageHandler serviceMessageHandler)
        {
            sriBldr = ShardRouteInfo.CreateBuilder(sri);
            shard = new XIORemoteShardImpl(sriBldr.Shard, serviceMessageHandler);
        }

        public IShard getShard()
        {
            if (shard == null)
            {
                // Reached only after setShard(null); the rebuilt shard has no message handler, and
                // this throws if the builder no longer has an endpoint.
                shard = new XIORemoteShardImpl(sriBldr.Shard);
            }
            return shard;
        }

        public void setShard(IShard shard)
        {
            if (shard == null)
            {
                this.shard = null;
                sriBldr.ClearShard();
            }
            else
            {
                // The cast assumes any IShard given here returns an XIORef from getRef.
                sriBldr.SetShard((XIORef)shard.getRef());
                XIORemoteShardImpl shardImpl = shard as XIORemoteShardImpl;
                if (shardImpl != null)
                {
                    this.shard = shardImpl;
                }
                else
                {
                    // A foreign IShard is wrapped in a fresh proxy built from its ref, dropping
                    // any handler it had.
                    this.shard = new XIORemoteShardImpl(sriBldr.Shard);
                }
            }
        }

        public IRoutingTags getRoutingTags()
        {
            return new XIORoutingTagsWrapper(sriBldr.Tags);
        }

        public void setRoutingTags(IRoutingTags routingTags)
        {
            if (routingTags != null)
            {
                sriBldr.SetTags(XSConvert.abstractToProtoRoutingTags(routingTags));
            }
            else
            {//routingTags = null
                sriBldr.ClearTags();
            }
        }

        public string getRepresentation()
        {
            return sriBldr.Representation;
        }

        public void setRepresentation(string representation)
        {
            if (representation != null)
            {//representation != null
                sriBldr.SetRepresentation(representation);
            }
            else
            {//representation = null
                sriBldr.ClearRepresentation();
            }
        }

        /// <summary>
        /// Prints the protobuf message
        /// </summary>
        /// <returns>String representation of this class</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetType().Name).Append('@').Append(this.GetHashCode());
            sb.Append(" msg=[");
            // Builds from a clone, so printing leaves the live builder still editable.
            sb.Append(sriBldr.Clone().Build());
            sb.Append(']');
            return sb.ToString();

        }

        /// <summary>
        /// Called to see if 2 instances of this class are equal.
        /// If the 2 instances are the same instance or refer to equivalent shards,
        /// returns true; else returns false to indicate no match.
        /// </summary>
        /// <returns>true or false</returns>
        public override Boolean Equals(Object other)
        {
            // if arg refers to same instance, return true
            if (this == other)
                return true;

            // if arg is a null reference, return false
            if (other == null)
                return false;
            // verify that arg is the correct type; if not return false
            if (!(other is XIOShardRouteInfoImpl))
                return false;

            // cast arg to this object's type
            XIOShardRouteInfoImpl objB = (XIOShardRouteInfoImpl)other;
            // Equality looks only at the shard ref; tags and representation are ignored, and
            // GetHashCode is not overridden to match.
            if (!XIORefUtility.isEquivalent(sriBldr.Shard, objB.sriBldr.Shard))
                return false;

            return true;
        }
    }
}
