/*
 * Single-method contract receiving a MessageInfo.
 */
namespace IBM.Ws.Caching.Xio
{
    internal interface Acting
    {
        void Receive(MessageInfo messageInfo);
    }
}
