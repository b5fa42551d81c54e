/*
 * Isolation levels as the powers of two 1, 2 and 4, with NotSet as -1.
 */
namespace IBM.VeltaNor.Caching
{
    public enum TxnIsolationLevel
    {
        NotSet = -1,
        ReadUncommitted = 1,
        ReadCommitted = 2,
        RepeatableRead = 4,
    }
}
