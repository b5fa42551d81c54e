using IBM.Ws.Caching.Security;

namespace IBM.Ws.Caching.Transport
{
    /// <summary>Transport type codes of a target server; only TCP connects without TLS.</summary>
    internal static class TransportType
    {
        public const int TCP = SecurityConstants.TCP_IP;
    }
}
