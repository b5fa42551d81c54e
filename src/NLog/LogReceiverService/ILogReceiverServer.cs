using System.ServiceModel;

namespace NLog.LogReceiverService
{
    /// <summary>
    /// Contract for WCF service which receives NLog events.
    /// </summary>
    [ServiceContract(Namespace = "http://nlog-project.org/ws/")]
    public interface ILogReceiverServer
    {
        /// <summary>
        /// Processes the log messages.
        /// </summary>
        /// <param name="events">The events.</param>
        [OperationContract]
        void ProcessLogMessages(NLogEvents events);
    }
}
