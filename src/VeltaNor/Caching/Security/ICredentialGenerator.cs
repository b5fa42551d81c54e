/*
 * Yields a credential; its Properties string can be set but not read.
 */
namespace IBM.VeltaNor.Caching.Security
{
    public interface ICredentialGenerator
    {
        ICredential Credential { get; }

        string Properties { set; }
    }
}
