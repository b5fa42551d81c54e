/*
 * Read-only contract exposing a name and an options object of a type the implementer chooses.
 */
namespace Google.ProtocolBuffers.DescriptorProtos
{
    public interface IDescriptorProto<TOptions>
    {
        string Name { get; }

        TOptions Options { get; }
    }
}
