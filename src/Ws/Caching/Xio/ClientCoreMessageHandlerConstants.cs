/*
 * Holds one static ResponseSystemEvent instance, created once when the class is first used and
 * then shared by all its callers.
 */
namespace IBM.Ws.Caching.Xio
{
    class ClientCoreMessageHandlerConstants
    {
        public ClientCoreMessageHandlerConstants() { }

        public static ResponseSystemEvent useReceiveMessageForResponse = new ResponseSystemEvent();
    }
}
