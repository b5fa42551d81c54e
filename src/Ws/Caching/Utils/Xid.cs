/*
 * Exposes an int format id, a branch qualifier and a global transaction id.
 */
namespace IBM.Ws.Caching.Utils
{
    internal interface Xid
    {
        byte[] getBranchQualifier();

        int getFormatId();

        byte[] getGlobalTransactionId();
    }
}
