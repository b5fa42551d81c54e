using NLog.Config;

namespace NLog.Internal
{
   /// <summary>
   /// Implementers report which StackTraceUsage level they need, from None to WithSource.
   /// </summary>
   internal interface IUsesStackTrace
    {
        /// <summary>
        /// Gets the stack trace usage.
        /// </summary>
        StackTraceUsage StackTraceUsage { get; }
    }
}
