using System;
using IBM.Ws.Caching.Security;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Names and codes the client shares with the grid servers. The string values are this
    /// client's own choice; a server must use the same ones.
    /// </summary>
    internal static class Constants
    {
        public const int defaultCSPort = 2809;
        public static readonly string EOLN = Environment.NewLine;

        public const string SYSTEM_MAP_PREFIX = "IBM_SYSTEM_";
        public const string SYSTEM_ENTITYMANAGER_MAPSET_NAME = MapSetConstants.SYSTEM_ENTITYMANAGER_MAPSET_NAME;
        /// <summary>The XDF metadata maps lack SYSTEM_MAP_PREFIX: they are found through the map set deployed with them.</summary>
        public const string XDF_DESCRIPTOR_CACHE_MAP = "IBM_XDF_DESCRIPTOR_CACHE";
        public const string XDF_CLASS_DEFINITION_CACHE_MAP = "IBM_XDF_CLASS_DEFINITION_CACHE";
        /// <summary>Global index maps are named by appending "_" and a two-digit number; the last three characters vary.</summary>
        public const string GLOBAL_INDEX_BACKINGMAP_NAME = SYSTEM_MAP_PREFIX + "GLOBAL_INDEX_00";
        public const string WRITE_BEHIND_QUEUE_MAP_PREFIX1 = "IBM_WB_QUEUE_";
        public const string WRITE_BEHIND_QUEUE_MAP_PREFIX2 = "IBM_WB_QUEUE2_";

        /// <summary>Put between the client's XIO version and the grid name in route lookups ("55" + token + grid).</summary>
        public const string CLIENT_VERSION_ROUTE_REQUEST_TOKEN = "|";
        public const string CATALOG_ROUTE_XIO_BCAST_NAME = "CatalogRouteBroadcast";
        public const string DEFAULT_ZONE = "DefaultZone";
        /// <summary>Map name a replica answers with when a read-only request found no key there.</summary>
        public const string KEY_NOT_FOUND_RESULT_ON_REPLICA = "KEY_NOT_FOUND_ON_REPLICA";

        public const string NO_MESSAGE_FOUND_EYE_CATCHER = "XIO: no message found: ";
        public const string NO_MESSAGE_TYPE_FOUND_EYE_CATCHER = "XIO: no message type found for id ";

        public const long NO_VALID_METADATA = -1;
        public const int TRANSIENT_QUIESCE_MINOR_CODE = 1;

        public const short TARGET_POLICY_PRIMARY_ONLY = 0;
        public const short TARGET_POLICY_REPLICA_READ_ONLY = 1;

        public const int UNDEFINED_PROTOCOL = -1;
        public const int TCP_IP_PROTOCOL = SecurityConstants.TCP_IP;
        public const int SSL_PROTOCOL = SecurityConstants.SSL_REQUIRED;
        public const string TCP_IP_PROTOCOL_STRING = SecurityConstants.TCPIP_STRING;
        public const string SSL_PROTOCOL_STRING = "SSL";
        public const string AUTHORIZATION_MECHANISM_JAAS_STRING = "JAAS";
        public const string AUTHORIZATION_MECHANISM_CUSTOM_STRING = "Custom";

        public const int TCPIDS_PRIMITIVE_ULONG = (int)XDFTypeConstant.TypeUInt64;
        public const int TCPIDS_NULLABLEUINT64ARRAY = (int)XDFTypeConstant.TypeNullableUInt64Array;
    }

    internal static class ConstantsInternal
    {
        public const int TCPSSLSUPPORTED = SecurityConstants.SSL_SUPPORTED;
        public const int TCPSSLREQUIRED = SecurityConstants.SSL_REQUIRED;
    }

    internal static class ClientConstants
    {
        /// <summary>A time-to-live of -1 means: use the map's default.</summary>
        public const int USE_MAP_DEFAULT = -1;
    }
}
