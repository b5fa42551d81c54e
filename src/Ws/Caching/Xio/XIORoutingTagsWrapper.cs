/*
 * Wraps a protobuf RoutingTags builder behind the IRoutingTags getters and setters. The builder is
 * the only store for zone, IP, tags, load, version, domain, container and placement fields. Each
 * string setter clears its field on null, and the placement setters clear theirs on -1. The
 * placement getters also narrow whatever value is stored to a small set of values. The heartbeat
 * interval is the one value kept in the wrapper itself. Callers that need the wire form take the
 * builder from getProtoTagsBuilder.
 */
using System;
using System.Text;

using IBM.Ws.Caching;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    internal class XIORoutingTagsWrapper : IRoutingTags
    {
        /// <summary>
        /// Shared with callers through getProtoTagsBuilder, so changes made there and through the
        /// setters here land in the same builder.
        /// </summary>
        private com.ibm.ws.xs.xio.protobuf.RoutingTags.Builder builder;
        /// <summary>
        /// Kept outside the builder, so it never appears in the protobuf tags or in ToString.
        /// </summary>
        private long heartbeatIntervalMS;

        public com.ibm.ws.xs.xio.protobuf.RoutingTags.Builder getProtoTagsBuilder()
        {
            return builder;
        }

        /// <summary>
        /// The builder starts from the fields of tags, and later setters change the builder, not
        /// the message that was passed in.
        /// </summary>
        public XIORoutingTagsWrapper(com.ibm.ws.xs.xio.protobuf.RoutingTags tags) : base()
        {
            builder = com.ibm.ws.xs.xio.protobuf.RoutingTags.CreateBuilder(tags);
        }

        /// <summary>
        /// Null strings and a -1 placement scope or strategy are turned into cleared fields by the
        /// setters, so callers can mark an argument as absent.
        /// </summary>
        public XIORoutingTagsWrapper(String zone, String ip, String tag, int load, String domainName, String containerName, int placementScope, int placementStrategy, int version) : base()
        {
            builder = com.ibm.ws.xs.xio.protobuf.RoutingTags.CreateBuilder();
            this.setZoneName(zone);
            this.setIPAddress(ip);
            this.setLoad(load);
            this.setTags(tag);
            this.setDomainName(domainName);
            this.setContainerName(containerName);
            this.setPlacementScope(placementScope);
            this.setPlacementStrategy(placementStrategy);
            this.setVersion(version);
        }

        /// <summary>
        /// Domain, container, placement and version are not set here, so their getters return
        /// whatever the builder holds for unset fields.
        /// </summary>
        public XIORoutingTagsWrapper(String zone, String ip, String tag, int load) 
        {
            builder = com.ibm.ws.xs.xio.protobuf.RoutingTags.CreateBuilder();
            this.setZoneName(zone);
            this.setIPAddress(ip);
            this.setLoad(load);
            this.setTags(tag);
        }

        /// <seealso cref="IRoutingTags.getZoneName"></seealso>
        public String getZoneName()
        {
            return builder.ZoneName;
        }

        /// <seealso cref="IRoutingTags.setZoneName"></seealso>
        public void setZoneName(String name)
        {
            // A null name clears the field instead of storing null.
            if (name != null)
            {
                builder.SetZoneName(name);
            }
            else
            {
                builder.ClearZoneName();
            }
        }

        /// <seealso cref="IRoutingTags.getIPAddress"></seealso>
        public String getIPAddress()
        {
            return builder.IpAddress;
        }

        /// <seealso cref="IRoutingTags.setIPAddress"></seealso>
        public void setIPAddress(String ipAddress)
        {
            if (ipAddress != null)
            {
                builder.SetIpAddress(ipAddress);
            }
            else
            {
                builder.ClearIpAddress();
            }
        }

        /// <seealso cref="IRoutingTags.getTags"></seealso>
        public String getTags()
        {
            return this.builder.Tags;
        }

        /// <seealso cref="IRoutingTags.setTags"></seealso>
        public void setTags(String tags)
        {
            if (tags != null)
            {
                this.builder.SetTags(tags);
            }
            else
            {
                this.builder.ClearTags();
            }
        }

        /// <seealso cref="IRoutingTags.getLoad"></seealso>
        public int getLoad()
        {
            return this.builder.Load;
        }

        /// <seealso cref="IRoutingTags.setLoad"></seealso>
        public void setLoad(int load)
        {
            this.builder.SetLoad(load);
        }

        /// <seealso cref="IRoutingTags.getVersion"></seealso>
        public int getVersion()
        {
            return this.builder.Version;
        }

        public void setVersion(int version)
        {
            this.builder.SetVersion(version);
        }

        public void setDestinationVersionForTransfer(int version)
        {
            this.builder.SetDestinationVersionForTransfer(version);
        }

        public String getContainerName()
        {
            return this.builder.ContainerName;
        }

        public String getDomainName()
        {
            return this.builder.DomainName;
        }

        /// <summary>
        /// Only 2 and 4 pass through; 3 and every other stored value, including an unset one, read
        /// as 2. For example a stored 7 is reported as 2.
        /// </summary>
        public byte getPlacementScope()
        {
            switch (this.builder.PlacementScope)
            {
                case 2: return 2;
                case 4: return 4;
                case 3:
                default: return 2;
            }
        }

        /// <summary>
        /// -1 clears the field. The nine-argument constructor is the only caller and passes the
        /// caller's value through.
        /// </summary>
        private void setPlacementStrategy(int placementStrategy)
        {
            if (placementStrategy != -1)
            {
                this.builder.PlacementStrategy = placementStrategy;
            }
            else
            {
                this.builder.ClearPlacementStrategy();
            }
        }

        /// <summary>
        /// Values other than 0 and 1 read as 0, so a stored 5 is reported as 0.
        /// </summary>
        public byte getPlacementStrategy()
        {
            switch (this.builder.PlacementStrategy)
            {
                case 0: return 0;
                case 1: return 1;
                default: return 0;
            }
        }

        private void setPlacementScope(int placementScope)
        {
            if (placementScope != -1)
            {
                this.builder.PlacementScope = placementScope;
            }
            else
            {
                this.builder.ClearPlacementScope();
            }
        }

        private void setContainerName(String containerName)
        {
            if (containerName != null)
            {
                this.builder.ContainerName = containerName;
            }
            else
            {
                this.builder.ClearContainerName();
            }
        }

        private void setDomainName(String domainName)
        {
            if (domainName != null)
            {
                this.builder.DomainName = domainName;
            }
            else
            {
                this.builder.ClearDomainName();
            }
        }

        /// <summary>
        /// Gets the current heartbeat interval that is associated with the routing tags. This value is transient
        /// for the client so there wouldn't be much value overriding this interval at the client at this time.
        /// </summary>
        /// <returns></returns>
        public long getHeartbeatInterval()
        {
            // Stays zero until setHeartbeatInterval is called, because nothing in the constructors
            // sets it.
            return heartbeatIntervalMS;
        }

        /// <summary>
        /// Sets the hearbeat interval. This value is transient and shouldn't be overridden.
        /// This is used by the container in a response to the client on what the HB interval should be.
        /// </summary>
        public void setHeartbeatInterval(long hbIntervalMS)
        {
            this.heartbeatIntervalMS = hbIntervalMS;
        }

        /// <summary>
        /// Produces text such as "XIORoutingTagsWrapper@&lt;hash&gt; zone=... ip=..."; placement
        /// values appear after the mapping in their getters, not as stored.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetType().Name).Append('@').Append(this.GetHashCode());
            sb.Append(" zone=").Append(this.getZoneName());
            sb.Append(" ip=").Append(this.getIPAddress());
            sb.Append(" load=").Append(this.getLoad());
            sb.Append(" tags=").Append(this.getTags());
            sb.Append(" domain=").Append(this.getDomainName());
            sb.Append(" container=").Append(this.getContainerName());
            sb.Append(" placemntscope=").Append(this.getPlacementScope());
            sb.Append(" placemntstrat=").Append(this.getPlacementStrategy());
            sb.Append(" version=").Append(this.getVersion());
            return sb.ToString();
        }
    }
}
