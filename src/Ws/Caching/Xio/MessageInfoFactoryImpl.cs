/*
 * Builds MessageInfoImpl instances with no arguments, from a protobuf message, or from a message
 * plus a sender actor, and returns them as the MessageInfo base type. The
 * CreateReusableMessageInfo overloads build the same three shapes and call SetReusableMessage on
 * each one before returning it.
 */
using Google.ProtocolBuffers;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// The implementation of the message factory.
    /// </summary>
    internal class MessageInfoFactoryImpl : MessageInfoFactory
    {

        /// <summary>
        /// Every call returns a new instance, and nothing is cached or shared between calls.
        /// </summary>
        public override MessageInfo CreateMessageInfo()
        {
            return new MessageInfoImpl();
        }

        public override MessageInfo CreateMessageInfo(IMessage m)
        {
            return new MessageInfoImpl(m);
        }

        public override MessageInfo CreateMessageInfo(IMessage m, ActorRef sender)
        {
            return new MessageInfoImpl(m, sender);
        }


        /// <summary>
        /// Create a Reusable MessageInfo
        /// </summary>
        public override MessageInfo CreateReusableMessageInfo()
        {
            MessageInfoImpl msgInfo = new MessageInfoImpl();
            // The reusable mark is set after construction, so each reusable overload differs from
            // its plain counterpart only by this call.
            msgInfo.SetReusableMessage();
            return msgInfo;
        }

        /// <summary>
        /// Create a reusable MessageInfo
        /// </summary>
        public override MessageInfo CreateReusableMessageInfo(IMessage m)
        {
            MessageInfoImpl msgInfo = new MessageInfoImpl(m);
            msgInfo.SetReusableMessage();
            return msgInfo;
        }

        /// <summary>
        /// Create a reusable MessageInfo
        /// </summary>
        public override MessageInfo CreateReusableMessageInfo(IMessage m, ActorRef sender)
        {
            MessageInfoImpl msgInfo = new MessageInfoImpl(m, sender);
            msgInfo.SetReusableMessage();
            return msgInfo;
        }
    }
}
