/*
 * Core message contract covering initialization state, serialized size, writing to coded,
 * delimited and plain streams, conversion to byte strings and arrays, text printing, and untyped
 * builder and default-instance access; the generic form adds a typed default instance.
 */
namespace Google.ProtocolBuffers
{
    public interface IMessageLite
    {
        bool IsInitialized { get; }

        void WriteTo(ICodedOutputStream output);

        void WriteDelimitedTo(System.IO.Stream output);

        int SerializedSize { get; }

        void PrintTo(System.IO.TextWriter writer);

        ByteString ToByteString();

        byte[] ToByteArray();

        void WriteTo(System.IO.Stream output);

        IBuilderLite WeakCreateBuilderForType();

        IBuilderLite WeakToBuilder();

        IMessageLite WeakDefaultInstanceForType { get; }
    }

    public interface IMessageLite<TMessage> : IMessageLite
    {
        TMessage DefaultInstanceForType { get; }
    }
}
