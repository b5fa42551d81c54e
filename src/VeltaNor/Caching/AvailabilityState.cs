/*
 * Five availability states numbered 0 to 4, OFFLINE first and UNKNOWN last.
 */
namespace IBM.VeltaNor.Caching
{
    public enum AvailabilityState
    {
        OFFLINE = 0,
        PRELOAD = 1,
        ONLINE = 2,
        QUIESCE = 3,
        UNKNOWN = 4,
    }
}
