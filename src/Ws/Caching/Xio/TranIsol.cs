/*
 * Casting a SessionConstants code to TranIsol gives the matching member. Any other code gives an
 * unnamed value.
 */
namespace IBM.Ws.Caching.Xio
{
    /// <summary>Transaction isolation levels (codes of SessionConstants).</summary>
    internal enum TranIsol
    {
        READ_UNCOMMITTED = SessionConstants.TRANSACTION_READ_UNCOMMITTED,
        READ_COMMITTED = SessionConstants.TRANSACTION_READ_COMMITTED,
        REPEATABLE_READ = SessionConstants.TRANSACTION_REPEATABLE_READ,
    }
}
