/*
 * Read-only extension contract: number, containing type as object, default message instance and
 * field descriptor.
 */
namespace Google.ProtocolBuffers
{
    public interface IGeneratedExtensionLite
    {
        int Number { get; }

        object ContainingType { get; }

        IMessageLite MessageDefaultInstance { get; }

        IFieldDescriptorLite Descriptor { get; }
    }
}
