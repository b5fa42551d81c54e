/*
 * Single-method contract that calls a described method with a controller, a request, a response
 * prototype and a completion callback.
 */
namespace Google.ProtocolBuffers
{
    public interface IRpcChannel
    {
        void CallMethod(Google.ProtocolBuffers.Descriptors.MethodDescriptor method, IRpcController controller,
                        IMessage request, IMessage responsePrototype, System.Action<IMessage> done);
    }
}
