using IBM.Ws.Caching.Logging;
using System.Threading;
using IBM.VeltaNor.Caching;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Every enqueue goes to the .NET ThreadPool through RunTask.Work, so there is no ordering
    /// between queued items and no limit on the queue.
    /// </summary>
    internal class XIOQueueManager
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "XIOQueueManager");


        /// <summary>
        /// This method queues the XIORegistryRunnable to the GenericThreadPool. It must be in this
        /// manager in order to avoid a circular dependency issue that .NET has.
        /// 
        /// All Registry requests go through this method.
        /// </summary>
        /// <param name="runnable">request o be processed</param>
        public static void QueueIncomingMessageInfo(XIORegistryRunnable runnable)
        {
            if (logger.IsTraceEnabled)
            {
                // The message id is read only when tracing is on, so a runnable without message
                // info fails only under trace.
                logger.Trace("QueueIncomingMessageInfo Queueing msgid={0}",runnable.getMessageInfoImpl().GetRequestID());
            }
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(RunTask.Work), runnable);
        }

        /// <summary>
        /// This method queues the DispatchExceptionRunnable to the GenericThreadPool.
        ///
        /// All Registry requests go through this method.
        /// </summary>
        /// <param name="runnable">request o be processed</param>
        public static void queueDispatchException(DispatchExceptionRunnable runnable)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("queueDispatchException {0}",runnable);
            }
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(RunTask.Work), runnable);
        }

        /// <summary>
        /// This method queues a generic work to the GenericThreadPool. It must be in
        /// this manager in order to avoid a circular dependency issue that .NET has.
        /// 
        /// All generic thread pool dispatches go through this method.
        /// </summary>
        /// <param name="task"> </param>
        public static void queueGenericWork(Runnable task)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("queueGenericWork {0}",task);
            }
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(RunTask.Work), task);
        }

        /// <summary>
        /// This method queues a callback to the GenericThreadPool. It must be in
        /// this manager in order to avoid a circular dependency issue that .NET has.
        /// 
        /// All generic thread pool dispatches go through this method.
        /// </summary>
        /// <param name="task"> </param>
        public static void queueCallback(FutureImpl.CallbackRunner task)
        {
            if (logger.IsTraceEnabled)
            {
                // This concatenates the string eagerly, but only after the trace check, so there
                // is no cost when tracing is off.
                logger.Trace("queueCallback: " + task.getCallback());
            }
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(RunTask.Work), task);
        }

    }
}
