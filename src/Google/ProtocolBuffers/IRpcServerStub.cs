/*
 * Disposable contract that takes a method name, coded input and extension registry, and returns a
 * message.
 */
namespace Google.ProtocolBuffers
{
    public interface IRpcServerStub : System.IDisposable
    {
        IMessageLite CallMethod(string methodName, ICodedInputStream input, ExtensionRegistry registry);
    }
}
