using Google.ProtocolBuffers;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// MessageInfoFactory is an abstract factory for MessageInfo objects, which wrap a protocol buffers message
    /// and, optionally, its sender. The derived class MessageInfoFactoryImpl is the default implementation.
    /// </summary>
    abstract class MessageInfoFactory
    {

        /// <summary>
        /// Public and writable, so assigning it replaces the factory that GetInstance returns.
        /// </summary>
        public static MessageInfoFactory instance = new MessageInfoFactoryImpl();

        /// <summary>
        /// Returns the shared factory instance.
        /// </summary>
        /// <returns></returns>
        public static MessageInfoFactory GetInstance()
        {
            return instance;
        }

        public abstract MessageInfo CreateMessageInfo();
        public abstract MessageInfo CreateMessageInfo(IMessage m);
        public abstract MessageInfo CreateMessageInfo(IMessage m, ActorRef sender);
        /// <summary>
        /// The reusable variants mirror the plain ones with the same argument sets.
        /// </summary>
        public abstract MessageInfo CreateReusableMessageInfo();
        public abstract MessageInfo CreateReusableMessageInfo(IMessage m);
        public abstract MessageInfo CreateReusableMessageInfo(IMessage m, ActorRef sender);

    }
}
