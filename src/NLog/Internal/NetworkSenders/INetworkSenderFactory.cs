/*
 * Abstracts creating a network sender from a URL string.
 */
namespace NLog.Internal.NetworkSenders
{
   internal interface INetworkSenderFactory
    {
        NetworkSender Create(string url);
    }
}
