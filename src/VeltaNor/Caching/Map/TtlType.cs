/*
 * Selects no eviction basis or one of three timestamps, numbered 0 to 3.
 */
namespace IBM.VeltaNor.Caching.Map
{
    public enum TtlType
    {
        None = 0,
        CreationTime = 1,
        LastAccessTime = 2,
        LastUpdateTime = 3,
    }
}
