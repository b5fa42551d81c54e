/*
 * Runs a work item by calling run() when it is a Runnable and ignores anything else.
 */
#region


#endregion

namespace IBM.Ws.Caching.Xio
{
    internal static class RunTask
    {
        internal static void Work(object work)
        {
            if (work is Runnable)
            {
                ((Runnable) work).run();
            }
        }
    }
}
