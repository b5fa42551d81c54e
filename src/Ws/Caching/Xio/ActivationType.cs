/*
 * Two activation states: NotActivated as 0 and PrimaryClientOrLocal as 1.
 */
namespace IBM.Ws.Caching.Xio
{
    internal enum ActivationType
    {
        NotActivated = 0,
        PrimaryClientOrLocal = 1,
    }
}
