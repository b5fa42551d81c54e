/*
 * Three lock strengths numbered 0 to 2: Shared, Upgradable, Exclusive.
 */
namespace IBM.VeltaNor.Caching.Map
{
    public enum LockMode
    {
        Shared = 0,
        Upgradable = 1,
        Exclusive = 2,
    }
}
