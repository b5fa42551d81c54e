/*
 * Generic message contract that redeclares DefaultInstanceForType with the type TMessage.
 */
namespace Google.ProtocolBuffers
{
    public interface IMessage<TMessage> : IMessage, IMessageLite<TMessage>, IMessageLite
    {
        new TMessage DefaultInstanceForType { get; }
    }
}
