// Stand-in for the old protobuf C# runtime (Google.ProtocolBuffers): the bases of the generated
// message and builder classes. A message is immutable; its builder stays usable after Build().
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Google.ProtocolBuffers.Descriptors;
using Google.ProtocolBuffers.FieldAccess;
using G = Google.Protobuf;

namespace Google.ProtocolBuffers
{
    public abstract class AbstractMessage : IMessage
    {
        internal object[] Values;
        private int size = -1;

        internal abstract FieldAccessorTable Table { get; }

        internal AbstractMessage With(object[] values)
        {
            AbstractMessage m = (AbstractMessage)MemberwiseClone();
            m.Values = values;
            m.size = -1;
            return m;
        }

        public MessageDescriptor DescriptorForType { get { return Table.Descriptor; } }

        public IDictionary<FieldDescriptor, object> AllFields
        {
            get
            {
                IDictionary<FieldDescriptor, object> all = new Dictionary<FieldDescriptor, object>();
                foreach (FieldDescriptor f in Table.Descriptor.Fields)
                    if (f.IsRepeated ? GetRepeatedFieldCount(f) > 0 : HasField(f)) all[f] = this[f];
                return all;
            }
        }

        /// <summary>
        /// This also answers for repeated fields, giving true once a list is stored even if it is
        /// empty; the real runtime throws ArgumentException for a repeated field.
        /// </summary>
        public bool HasField(FieldDescriptor field) { return Values[field.Index] != null; }

        public int GetRepeatedFieldCount(FieldDescriptor field) { IList l = (IList)Values[field.Index]; return l == null ? 0 : l.Count; }

        public object this[FieldDescriptor field]
        {
            get { return Values[field.Index] ?? (field.IsRepeated ? FieldSet.NewList(Table.TypeOf(field.Index)) : Table.DefaultOf(field.Index)); }
        }

        public object this[FieldDescriptor field, int index] { get { return ((IList)Values[field.Index])[index]; } }

        public bool IsInitialized { get { return FieldSet.IsInitialized(Table, Values); } }

        public int SerializedSize { get { return size >= 0 ? size : (size = FieldSet.SizeOf(Table, Values)); } }

        /// <summary>
        /// Only this runtime's CodedOutputStream is accepted, and any other ICodedOutputStream
        /// throws InvalidCastException; the real runtime writes through the interface.
        /// </summary>
        public void WriteTo(ICodedOutputStream output) { FieldSet.WriteTo(Table, Values, ((CodedOutputStream)output).Inner); }

        public void WriteTo(Stream output)
        {
            G.CodedOutputStream o = new G.CodedOutputStream(output, true);
            FieldSet.WriteTo(Table, Values, o);
            o.Flush();
        }

        public void WriteDelimitedTo(Stream output)
        {
            G.CodedOutputStream o = new G.CodedOutputStream(output, true);
            o.WriteLength(SerializedSize);
            FieldSet.WriteTo(Table, Values, o);
            o.Flush();
        }

        public byte[] ToByteArray()
        {
            byte[] data = new byte[SerializedSize];
            G.CodedOutputStream o = new G.CodedOutputStream(data);
            FieldSet.WriteTo(Table, Values, o);
            o.CheckNoSpaceLeft();
            return data;
        }

        public ByteString ToByteString() { return new ByteString(ToByteArray()); }

        public void PrintTo(TextWriter writer) { writer.Write(ToString()); }

        public abstract IBuilder WeakCreateBuilderForType();

        public abstract IBuilder WeakToBuilder();

        public abstract IMessageLite WeakDefaultInstanceForType { get; }

        IBuilderLite IMessageLite.WeakCreateBuilderForType() { return WeakCreateBuilderForType(); }

        IBuilderLite IMessageLite.WeakToBuilder() { return WeakToBuilder(); }

        public override bool Equals(object obj)
        {
            AbstractMessage other = obj as AbstractMessage;
            return other != null && other.GetType() == GetType() && FieldSet.Equal(Values, other.Values);
        }

        public override int GetHashCode() { return GetType().GetHashCode() ^ FieldSet.Hash(Values); }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            FieldSet.Print(Table, Values, sb, "");
            return sb.ToString();
        }

        protected bool Has(int index) { return Values[index] != null; }

        protected T Get<T>(int index) { return (T)(Values[index] ?? Table.DefaultOf(index)); }

        /// <summary>
        /// This hands out the message's own List&lt;T&gt;, which callers can change, where the real
        /// runtime's list is read-only.
        /// </summary>
        protected IList<T> List<T>(int index) { return (IList<T>)Values[index] ?? Array.Empty<T>(); }

        protected int Count(int index) { return GetRepeatedFieldCount(Table.Descriptor.Fields[index]); }
    }

    public abstract class GeneratedMessage<TMessage, TBuilder> : AbstractMessage, IMessage<TMessage>
        where TMessage : GeneratedMessage<TMessage, TBuilder>
        where TBuilder : GeneratedBuilder<TMessage, TBuilder>, new()
    {
        private static readonly TMessage defaultInstance;

        static GeneratedMessage()
        {
            defaultInstance = (TMessage)Activator.CreateInstance(typeof(TMessage), true);
            defaultInstance.Values = new object[defaultInstance.Table.Descriptor.Fields.Count];
        }

        protected internal abstract FieldAccessorTable<TMessage, TBuilder> InternalFieldAccessors { get; }

        internal override FieldAccessorTable Table { get { return InternalFieldAccessors; } }

        public static TMessage DefaultInstance { get { return defaultInstance; } }

        public static MessageDescriptor Descriptor { get { return defaultInstance.Table.Descriptor; } }

        public static TBuilder CreateBuilder() { return new TBuilder(); }

        public static TBuilder CreateBuilder(TMessage prototype) { return new TBuilder().MergeFrom(prototype); }

        /// <summary>
        /// Missing required fields throw UninitializedMessageException here, while the real
        /// ParseFrom throws InvalidProtocolBufferException.
        /// </summary>
        public static TMessage ParseFrom(byte[] data) { return new TBuilder().MergeFrom(data).Build(); }

        public static TMessage ParseFrom(ByteString data) { return new TBuilder().MergeFrom(data.Bytes).Build(); }

        public TMessage DefaultInstanceForType { get { return defaultInstance; } }

        public TBuilder ToBuilder() { return CreateBuilder((TMessage)this); }

        public TBuilder CreateBuilderForType() { return new TBuilder(); }

        public override IBuilder WeakCreateBuilderForType() { return new TBuilder(); }

        public override IBuilder WeakToBuilder() { return ToBuilder(); }

        public override IMessageLite WeakDefaultInstanceForType { get { return defaultInstance; } }
    }

    public abstract class AbstractBuilder : IBuilder
    {
        internal object[] Values;

        internal abstract AbstractMessage Prototype { get; }

        internal FieldAccessorTable Table { get { return Prototype.Table; } }

        public bool IsInitialized { get { return FieldSet.IsInitialized(Table, Values); } }

        public IBuilder WeakMergeFrom(CodedInputStream input) { FieldSet.Merge(Table, Values, input.Inner); return this; }

        /// <summary>
        /// The registry is ignored, so extensions are never parsed, unlike in the real runtime.
        /// </summary>
        public IBuilder WeakMergeFrom(CodedInputStream input, ExtensionRegistry registry) { return WeakMergeFrom(input); }

        public IMessage WeakBuild()
        {
            IMessage m = WeakBuildPartial();
            if (!m.IsInitialized) throw new UninitializedMessageException(m);
            return m;
        }

        public IMessage WeakBuildPartial() { return Prototype.With(FieldSet.Copy(Values)); }
    }

    public abstract class GeneratedBuilder<TMessage, TBuilder> : AbstractBuilder
        where TMessage : GeneratedMessage<TMessage, TBuilder>
        where TBuilder : GeneratedBuilder<TMessage, TBuilder>, new()
    {
        protected GeneratedBuilder() { Values = new object[Table.Descriptor.Fields.Count]; }

        internal override AbstractMessage Prototype { get { return GeneratedMessage<TMessage, TBuilder>.DefaultInstance; } }

        private TBuilder ThisBuilder { get { return (TBuilder)this; } }

        public TMessage DefaultInstanceForType { get { return GeneratedMessage<TMessage, TBuilder>.DefaultInstance; } }

        public TMessage Build() { return (TMessage)WeakBuild(); }

        public TMessage BuildPartial() { return (TMessage)WeakBuildPartial(); }

        public TBuilder Clone() { TBuilder b = new TBuilder(); b.Values = FieldSet.Copy(Values); return b; }

        public TBuilder Clear() { Values = new object[Values.Length]; return ThisBuilder; }

        public TBuilder MergeFrom(TMessage other) { FieldSet.MergeFrom(Table, Values, other.Values); return ThisBuilder; }

        public TBuilder MergeFrom(CodedInputStream input) { WeakMergeFrom(input); return ThisBuilder; }

        public TBuilder MergeFrom(byte[] data) { FieldSet.Merge(Table, Values, new G.CodedInputStream(data)); return ThisBuilder; }

        protected bool Has(int index) { return Values[index] != null; }

        protected T Get<T>(int index) { return (T)(Values[index] ?? Table.DefaultOf(index)); }

        /// <summary>
        /// Null is not checked and simply clears the field, where the real generated setters throw
        /// ArgumentNullException.
        /// </summary>
        protected TBuilder Set(int index, object value) { Values[index] = value; return ThisBuilder; }

        protected TBuilder Clear(int index) { Values[index] = null; return ThisBuilder; }

        /// <summary>The builder's own list: changes made through it change the builder.</summary>
        protected IList<T> List<T>(int index) { return (IList<T>)(Values[index] ?? (Values[index] = new List<T>())); }

        protected TBuilder AddRange<T>(int index, IEnumerable<T> values) { ((List<T>)List<T>(index)).AddRange(values); return ThisBuilder; }
    }
}
