/*
 * Read-only contract exposing a connection context's domain name.
 */
namespace IBM.VeltaNor.Caching
{
    public interface IClientConnectionContext
    {
        string DomainName { get; }
    }
}
