/*
 * Declares handling of an exception raised while updating local deployment policy info, and
 * creation of a dummy IObjectGridRouteInfo, both for a given domain name and ObjectGrid name.
 */
using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal interface IClusterStore
    {
        void handleException_updateLocalDeploymentPolicyInfo(Exception e, String domainName, String objectGridName);
        IObjectGridRouteInfo createDummyIObjectGridInfo(String domainName, String objectGridName);
    }
}
