/*
 * Service contract: its descriptor, a method invoker, and per-method request and response
 * prototypes.
 */
namespace Google.ProtocolBuffers
{
    public interface IService
    {
        Google.ProtocolBuffers.Descriptors.ServiceDescriptor DescriptorForType { get; }

        /// <summary>
        /// Takes no response prototype, unlike IRpcChannel.CallMethod; GetResponsePrototype returns
        /// one for each method.
        /// </summary>
        void CallMethod(Google.ProtocolBuffers.Descriptors.MethodDescriptor method, IRpcController controller,
                        IMessage request, System.Action<IMessage> done);

        IMessage GetRequestPrototype(Google.ProtocolBuffers.Descriptors.MethodDescriptor method);

        IMessage GetResponsePrototype(Google.ProtocolBuffers.Descriptors.MethodDescriptor method);
    }
}
