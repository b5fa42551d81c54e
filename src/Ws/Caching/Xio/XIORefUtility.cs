/*
 * Null-tolerant helpers for XIORef protobuf messages: an equality test, and readable strings for
 * an XIORef and for an XIORefIOR. In both strings, an absent optional field prints as "-". The IOR
 * string embeds the XIORef string and lists endpoints as host:port.
 */
using System;
using System.Collections.Generic;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    internal class XIORefUtility
    {

        /// <summary>
        /// Two nulls are equivalent, while one null and one non-null are not. Otherwise the result
        /// comes from the first reference's Equals.
        /// </summary>
        public static bool isEquivalent(XIORef xioRef1, XIORef xioRef2)
        {
            if (xioRef1 == null)
                return xioRef2 == null;
            else
                return xioRef1.Equals(xioRef2);
        }

        public static String toString(XIORef value)
        {
            if (value == null)
                return "null";

            StringBuilder sbuff = new StringBuilder(32);

            // Example: id 5 with no index and no endpoint gives "[XIORef id: 5 index: -
            // endpoint_id: -]".
            sbuff.Append("[XIORef");

            if (value.HasId)
                sbuff.Append(" id: ").Append(value.Id);
            else
                sbuff.Append(" id: -");

            if (value.HasIndex)
                sbuff.Append(" index: ").Append(value.Index);
            else
                sbuff.Append(" index: -");

            // The endpoint id is printed in quotes as the hex string from
            // XIOProtobufCommonMsgUtil.hexString.
            if (value.HasEndpointId)
                sbuff.Append(" endpoint_id: \"").Append(XIOProtobufCommonMsgUtil.hexString(value.EndpointId)).Append("\"]");
            else
                sbuff.Append(" endpoint_id: -]");

            return (sbuff.ToString());
        }

        public static String toString(XIORefIOR ior)
        {
            if (ior == null)
                return "null";

            StringBuilder sbuff = new StringBuilder(32);

            // Example: an IOR with no target and no endpoints prints "[XIORefIOR XIORef: -,{}]".
            sbuff.Append("[XIORefIOR ");

            if (ior.HasTargetRefId)
                sbuff.Append("XIORef: ").Append(toString(ior.TargetRefId)).Append(',');
            else
                sbuff.Append("XIORef: -,");

            // The first flag puts commas only between entries; for example, two endpoints give
            // "{h1:80,h2:81}".
            IList<Endpoint> endpoints = ior.EndpointsList;
            sbuff.Append('{');
            bool first = true;
            foreach (Endpoint endpoint in endpoints)
            {
                if (!first)
                    sbuff.Append(',');

                sbuff.Append(endpoint.Host).Append(':').Append(endpoint.Port);
                first = false;
            }

            sbuff.Append("}]");

            return (sbuff.ToString());
        }
    }
}
