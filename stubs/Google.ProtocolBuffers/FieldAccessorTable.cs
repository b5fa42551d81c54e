// Stand-in for the old protobuf C# runtime (Google.ProtocolBuffers): pairs each descriptor field
// with the generated property of that name, which gives the field's CLR type and default value.
using System;
using System.Globalization;
using System.Reflection;
using Google.ProtocolBuffers.Descriptors;

namespace Google.ProtocolBuffers.FieldAccess
{
    public abstract class FieldAccessorTable
    {
        private readonly string[] propertyNames;
        private readonly Type messageType;
        private Type[] types;
        private object[] defaults;

        internal FieldAccessorTable(MessageDescriptor descriptor, string[] propertyNames, Type messageType)
        {
            Descriptor = descriptor;
            this.propertyNames = propertyNames;
            this.messageType = messageType;
        }

        public MessageDescriptor Descriptor { get; private set; }

        /// <summary>The field's CLR type (the element type for a repeated field).</summary>
        internal Type TypeOf(int i) { Init(); return types[i]; }

        /// <summary>The field's default value (the element's for a repeated field).</summary>
        internal object DefaultOf(int i) { Init(); return defaults[i]; }

        /// <summary>Resolved on first use, once every holder's static constructor has run.</summary>
        private void Init()
        {
            if (types != null) return;
            int n = Descriptor.Fields.Count;
            Type[] ts = new Type[n];
            object[] ds = new object[n];
            for (int i = 0; i < n; i++)
            {
                FieldDescriptor f = Descriptor.Fields[i];
                PropertyInfo p = messageType.GetProperty(propertyNames[i] + (f.IsRepeated ? "List" : ""),
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                Type t = p.PropertyType;
                ts[i] = f.IsRepeated ? t.GetGenericArguments()[0] : t;
                ds[i] = Default(f, ts[i]);
            }
            defaults = ds;
            types = ts;
        }

        private static object Default(FieldDescriptor f, Type t)
        {
            string dv = f.DefaultValue;
            switch (f.FieldType)
            {
                case FieldType.Message:
                    return t.GetProperty("DefaultInstance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null, null);
                case FieldType.Enum:
                    return dv.Length > 0 ? Enum.Parse(t, dv) : Enum.ToObject(t, f.EnumType.Values[0].Number);
                case FieldType.String:
                    return dv;
                case FieldType.Bytes:
                    return ByteString.Empty;
                default:
                    return dv.Length > 0 ? Convert.ChangeType(dv, t, CultureInfo.InvariantCulture) : Activator.CreateInstance(t);
            }
        }
    }

    public sealed class FieldAccessorTable<TMessage, TBuilder> : FieldAccessorTable
    {
        public FieldAccessorTable(MessageDescriptor descriptor, string[] propertyNames)
            : base(descriptor, propertyNames, typeof(TMessage)) { }
    }
}
