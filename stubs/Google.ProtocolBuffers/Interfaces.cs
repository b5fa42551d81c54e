// Stand-in for the old protobuf C# runtime (Google.ProtocolBuffers): the untyped message and
// builder interfaces, exceptions and small types that callers and fragments name.
using System;
using System.Collections.Generic;
using System.IO;
using Google.ProtocolBuffers.Descriptors;

namespace Google.ProtocolBuffers
{
    public interface IMessage : IMessageLite
    {
        MessageDescriptor DescriptorForType { get; }

        /// <summary>The fields that are set (repeated ones when not empty), in field order.</summary>
        IDictionary<FieldDescriptor, object> AllFields { get; }

        bool HasField(FieldDescriptor field);

        int GetRepeatedFieldCount(FieldDescriptor field);

        object this[FieldDescriptor field] { get; }

        object this[FieldDescriptor field, int index] { get; }

        new IBuilder WeakCreateBuilderForType();

        new IBuilder WeakToBuilder();
    }

    public interface IBuilderLite
    {
        bool IsInitialized { get; }
    }

    public interface IBuilder : IBuilderLite
    {
        IBuilder WeakMergeFrom(CodedInputStream input);

        IBuilder WeakMergeFrom(CodedInputStream input, ExtensionRegistry registry);

        IMessage WeakBuild();

        IMessage WeakBuildPartial();
    }

    public interface IFieldDescriptorLite
    {
    }

    public interface IRpcController
    {
    }

    public sealed class ExtensionRegistry
    {
        private ExtensionRegistry() { }

        /// <summary>
        /// Only this empty registry exists and nothing can be added to it, where the real registry
        /// has CreateInstance and Add for extensions.
        /// </summary>
        public static ExtensionRegistry Empty { get; } = new ExtensionRegistry();
    }

    public class InvalidProtocolBufferException : IOException
    {
        public InvalidProtocolBufferException(string message) : base(message) { }
    }

    public class UninitializedMessageException : Exception
    {
        /// <summary>
        /// The message names only the type, where the real runtime lists the missing required
        /// fields.
        /// </summary>
        public UninitializedMessageException(IMessage message)
            : base("Message " + message.DescriptorForType.FullName + " is missing required fields") { }

        public InvalidProtocolBufferException AsInvalidProtocolBufferException() { return new InvalidProtocolBufferException(Message); }
    }
}

namespace Google.ProtocolBuffers.Collections
{
    public sealed class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }
    }
}
