// Stand-in for the old protobuf C# runtime (Google.ProtocolBuffers): descriptors built from the
// serialized FileDescriptorProto that each generated holder class embeds.
using System;
using System.Collections.Generic;
using System.Linq;
using GR = Google.Protobuf.Reflection;

namespace Google.ProtocolBuffers.Descriptors
{
    /// <summary>Numbered as in descriptor.proto's FieldDescriptorProto.Type.</summary>
    public enum FieldType
    {
        Double = 1, Float, Int64, UInt64, Int32, Fixed64, Fixed32, Bool, String, Group, Message, Bytes,
        UInt32, Enum, SFixed32, SFixed64, SInt32, SInt64,
    }

    public sealed class FileDescriptor
    {
        public delegate ExtensionRegistry InternalDescriptorAssigner(FileDescriptor descriptor);

        private readonly Dictionary<string, object> symbols = new Dictionary<string, object>();

        public string Name { get; private set; }
        public string Package { get; private set; }
        public IList<FileDescriptor> Dependencies { get; private set; }
        public IList<MessageDescriptor> MessageTypes { get; private set; }
        public IList<EnumDescriptor> EnumTypes { get; private set; }

        /// <summary>
        /// The file's services and extensions are not read, so no ServiceDescriptor or extension
        /// field is ever built here; the real runtime lists them in Services and Extensions.
        /// </summary>
        private FileDescriptor(GR.FileDescriptorProto proto, FileDescriptor[] dependencies)
        {
            Name = proto.Name;
            Package = proto.Package;
            // A dependency that is not supplied throws ArgumentException in this stub, where the
            // real runtime throws DescriptorValidationException.
            Dependencies = proto.Dependency.Select(d => dependencies.FirstOrDefault(f => f != null && f.Name == d)
                ?? throw new ArgumentException(Name + ": dependency " + d + " was not supplied")).ToList().AsReadOnly();
            string prefix = Package.Length == 0 ? "" : Package + ".";
            MessageTypes = proto.MessageType.Select(m => new MessageDescriptor(m, this, null, prefix)).ToList().AsReadOnly();
            EnumTypes = proto.EnumType.Select(e => new EnumDescriptor(e, this, prefix)).ToList().AsReadOnly();
            foreach (MessageDescriptor m in MessageTypes) m.CrossLink();
        }

        internal void Add(string fullName, object descriptor) { symbols[fullName] = descriptor; }

        internal object Find(string fullName)
        {
            object d;
            if (symbols.TryGetValue(fullName, out d)) return d;
            return Dependencies.Select(f => f.Find(fullName)).FirstOrDefault(x => x != null);
        }

        public static FileDescriptor InternalBuildGeneratedFileFrom(byte[] descriptorData, FileDescriptor[] dependencies, InternalDescriptorAssigner descriptorAssigner)
        {
            FileDescriptor file = new FileDescriptor(GR.FileDescriptorProto.Parser.ParseFrom(descriptorData), dependencies);
            // The ExtensionRegistry the assigner returns is dropped, so custom options are never
            // read; the real runtime re-parses the descriptor with that registry when it is not
            // null.
            descriptorAssigner(file);
            return file;
        }
    }

    public sealed class MessageDescriptor
    {
        private readonly Dictionary<int, FieldDescriptor> byNumber;

        internal MessageDescriptor(GR.DescriptorProto proto, FileDescriptor file, MessageDescriptor containingType, string prefix)
        {
            Name = proto.Name;
            FullName = prefix + proto.Name;
            File = file;
            ContainingType = containingType;
            file.Add(FullName, this);
            NestedTypes = proto.NestedType.Select(m => new MessageDescriptor(m, file, this, FullName + ".")).ToList().AsReadOnly();
            EnumTypes = proto.EnumType.Select(e => new EnumDescriptor(e, file, FullName + ".")).ToList().AsReadOnly();
            Fields = proto.Field.Select((f, i) => new FieldDescriptor(f, this, i)).ToList().AsReadOnly();
            byNumber = Fields.ToDictionary(f => f.FieldNumber);
        }

        public string Name { get; private set; }
        public string FullName { get; private set; }
        public FileDescriptor File { get; private set; }
        public MessageDescriptor ContainingType { get; private set; }
        public IList<FieldDescriptor> Fields { get; private set; }
        public IList<MessageDescriptor> NestedTypes { get; private set; }
        public IList<EnumDescriptor> EnumTypes { get; private set; }

        public FieldDescriptor FindFieldByNumber(int number)
        {
            FieldDescriptor f;
            return byNumber.TryGetValue(number, out f) ? f : null;
        }

        public FieldDescriptor FindFieldByName(string name) { return Fields.FirstOrDefault(f => f.Name == name); }

        internal void CrossLink()
        {
            foreach (FieldDescriptor f in Fields) f.CrossLink();
            foreach (MessageDescriptor m in NestedTypes) m.CrossLink();
        }

        public override string ToString() { return FullName; }
    }

    public sealed class FieldDescriptor : IFieldDescriptorLite
    {
        private readonly string typeName;

        internal FieldDescriptor(GR.FieldDescriptorProto proto, MessageDescriptor containingType, int index)
        {
            Name = proto.Name;
            FullName = containingType.FullName + "." + proto.Name;
            FieldNumber = proto.Number;
            Index = index;
            ContainingType = containingType;
            FieldType = (FieldType)proto.Type;
            IsRequired = proto.Label == GR.FieldDescriptorProto.Types.Label.Required;
            IsRepeated = proto.Label == GR.FieldDescriptorProto.Types.Label.Repeated;
            IsPacked = proto.Options != null && proto.Options.Packed;
            // This stays the raw text from the .proto, empty when none is given, where the real
            // runtime's DefaultValue is the parsed value of the field's type.
            DefaultValue = proto.DefaultValue;
            typeName = proto.TypeName;
        }

        internal void CrossLink()
        {
            if (typeName.Length == 0) return;
            object t = ContainingType.File.Find(typeName.TrimStart('.'));
            // An undefined type throws ArgumentException here; the real runtime reports it as
            // DescriptorValidationException.
            if (t == null) throw new ArgumentException(FullName + ": type " + typeName + " is not defined");
            MessageType = t as MessageDescriptor;
            EnumType = t as EnumDescriptor;
        }

        public string Name { get; private set; }
        public string FullName { get; private set; }
        public int FieldNumber { get; private set; }
        public int Index { get; private set; }
        public MessageDescriptor ContainingType { get; private set; }
        public FieldType FieldType { get; private set; }
        public bool IsRequired { get; private set; }
        public bool IsRepeated { get; private set; }
        public bool IsPacked { get; private set; }
        /// <summary>
        /// This is always false because no extension field is built; the real runtime gives true
        /// for extension fields.
        /// </summary>
        public bool IsExtension { get { return false; } }
        public string DefaultValue { get; private set; }
        public MessageDescriptor MessageType { get; private set; }
        public EnumDescriptor EnumType { get; private set; }

        public override string ToString() { return FullName; }
    }

    public sealed class EnumDescriptor
    {
        internal EnumDescriptor(GR.EnumDescriptorProto proto, FileDescriptor file, string prefix)
        {
            Name = proto.Name;
            FullName = prefix + proto.Name;
            file.Add(FullName, this);
            Values = proto.Value.Select(v => new EnumValueDescriptor(v.Name, v.Number)).ToList().AsReadOnly();
        }

        public string Name { get; private set; }
        public string FullName { get; private set; }
        public IList<EnumValueDescriptor> Values { get; private set; }
    }

    public sealed class EnumValueDescriptor : IEnumLite
    {
        internal EnumValueDescriptor(string name, int number) { Name = name; Number = number; }

        public string Name { get; private set; }
        public int Number { get; private set; }
    }

    /// <summary>Named by the RPC fragments only; no service is described here.</summary>
    public sealed class MethodDescriptor
    {
        private MethodDescriptor() { }
    }

    public sealed class ServiceDescriptor
    {
        private ServiceDescriptor() { }
    }
}
