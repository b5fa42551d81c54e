/*
 * Credential contract requiring typed equality against another ICredential and a hash code.
 */
namespace IBM.VeltaNor.Caching.Security
{
    public interface ICredential
    {
        bool Equals(ICredential credential);

        int GetHashCode();
    }
}
