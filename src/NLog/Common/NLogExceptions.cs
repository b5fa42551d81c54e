using System;

namespace NLog.Common
{
    /// <summary>
    /// Callback used by asynchronous methods.
    /// </summary>
    /// <param name="exception">Exception or null if no exception occurred.</param>
    public delegate void AsyncContinuation(Exception exception);

    /// <summary>
    /// Represents asynchronous operation.
    /// </summary>
    public delegate void AsynchronousAction(AsyncContinuation asyncContinuation);

    /// <summary>
    /// Represents asynchronous operation.
    /// </summary>
    /// <typeparam name="T">The type of the parameter.</typeparam>
    /// <param name="argument">The argument.</param>
    /// <param name="asyncContinuation">The asynchronous continuation.</param>
    public delegate void AsynchronousAction<in T>(T argument, AsyncContinuation asyncContinuation);
}
