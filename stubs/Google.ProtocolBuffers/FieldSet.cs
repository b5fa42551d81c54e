// Stand-in for the old protobuf C# runtime (Google.ProtocolBuffers): generic serialization of a
// message's field values (one slot per descriptor field; null = not set, a List<T> for repeated).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Google.ProtocolBuffers.Descriptors;
using Google.ProtocolBuffers.FieldAccess;
using G = Google.Protobuf;
using WT = Google.Protobuf.WireFormat.WireType;

namespace Google.ProtocolBuffers
{
    internal static class FieldSet
    {
        private static WT Wire(FieldType t)
        {
            switch (t)
            {
                case FieldType.Double: case FieldType.Fixed64: case FieldType.SFixed64: return WT.Fixed64;
                case FieldType.Float: case FieldType.Fixed32: case FieldType.SFixed32: return WT.Fixed32;
                case FieldType.String: case FieldType.Bytes: case FieldType.Message: return WT.LengthDelimited;
                // Group fields throw here, so writing or reading a message that has one fails,
                // while the real runtime reads and writes groups.
                case FieldType.Group: throw new InvalidProtocolBufferException("Groups are not supported");
                default: return WT.Varint;
            }
        }

        private static bool Packable(FieldType t) { return Wire(t) != WT.LengthDelimited; }

        internal static IList NewList(Type element) { return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element)); }

        private static int Size(FieldType t, object v)
        {
            switch (t)
            {
                case FieldType.Double: return 8;
                case FieldType.Float: return 4;
                case FieldType.Int64: return G.CodedOutputStream.ComputeInt64Size((long)v);
                case FieldType.UInt64: return G.CodedOutputStream.ComputeUInt64Size((ulong)v);
                case FieldType.Int32: return G.CodedOutputStream.ComputeInt32Size((int)v);
                case FieldType.Fixed64: case FieldType.SFixed64: return 8;
                case FieldType.Fixed32: case FieldType.SFixed32: return 4;
                case FieldType.Bool: return 1;
                case FieldType.String: return G.CodedOutputStream.ComputeStringSize((string)v);
                case FieldType.Bytes: return G.CodedOutputStream.ComputeLengthSize(((ByteString)v).Length) + ((ByteString)v).Length;
                case FieldType.UInt32: return G.CodedOutputStream.ComputeUInt32Size((uint)v);
                case FieldType.Enum: return G.CodedOutputStream.ComputeEnumSize(Convert.ToInt32(v));
                case FieldType.SInt32: return G.CodedOutputStream.ComputeSInt32Size((int)v);
                case FieldType.SInt64: return G.CodedOutputStream.ComputeSInt64Size((long)v);
                default: int s = ((IMessage)v).SerializedSize; return G.CodedOutputStream.ComputeLengthSize(s) + s;
            }
        }

        private static void Write(G.CodedOutputStream o, FieldType t, object v)
        {
            switch (t)
            {
                case FieldType.Double: o.WriteDouble((double)v); break;
                case FieldType.Float: o.WriteFloat((float)v); break;
                case FieldType.Int64: o.WriteInt64((long)v); break;
                case FieldType.UInt64: o.WriteUInt64((ulong)v); break;
                case FieldType.Int32: o.WriteInt32((int)v); break;
                case FieldType.Fixed64: o.WriteFixed64((ulong)v); break;
                case FieldType.Fixed32: o.WriteFixed32((uint)v); break;
                case FieldType.Bool: o.WriteBool((bool)v); break;
                case FieldType.String: o.WriteString((string)v); break;
                case FieldType.Bytes: o.WriteBytes(G.UnsafeByteOperations.UnsafeWrap(((ByteString)v).Bytes)); break;
                case FieldType.UInt32: o.WriteUInt32((uint)v); break;
                case FieldType.Enum: o.WriteEnum(Convert.ToInt32(v)); break;
                case FieldType.SFixed32: o.WriteSFixed32((int)v); break;
                case FieldType.SFixed64: o.WriteSFixed64((long)v); break;
                case FieldType.SInt32: o.WriteSInt32((int)v); break;
                case FieldType.SInt64: o.WriteSInt64((long)v); break;
                default: AbstractMessage m = (AbstractMessage)v; o.WriteLength(m.SerializedSize); WriteTo(m.Table, m.Values, o); break;
            }
        }

        private static object Read(G.CodedInputStream i, FieldAccessorTable table, FieldDescriptor f)
        {
            switch (f.FieldType)
            {
                case FieldType.Double: return i.ReadDouble();
                case FieldType.Float: return i.ReadFloat();
                case FieldType.Int64: return i.ReadInt64();
                case FieldType.UInt64: return i.ReadUInt64();
                case FieldType.Int32: return i.ReadInt32();
                case FieldType.Fixed64: return i.ReadFixed64();
                case FieldType.Fixed32: return i.ReadFixed32();
                case FieldType.Bool: return i.ReadBool();
                case FieldType.String: return i.ReadString();
                case FieldType.Bytes: return new ByteString(i.ReadBytes().ToByteArray());
                case FieldType.UInt32: return i.ReadUInt32();
                // A number the CLR enum does not define is kept as an undefined enum value, where
                // the real runtime moves it to the unknown fields.
                case FieldType.Enum: return Enum.ToObject(table.TypeOf(f.Index), i.ReadEnum());
                case FieldType.SFixed32: return i.ReadSFixed32();
                case FieldType.SFixed64: return i.ReadSFixed64();
                case FieldType.SInt32: return i.ReadSInt32();
                case FieldType.SInt64: return i.ReadSInt64();
                default:
                    AbstractBuilder b = (AbstractBuilder)((IMessage)table.DefaultOf(f.Index)).WeakCreateBuilderForType();
                    Merge(b.Table, b.Values, i.ReadBytes().CreateCodedInput());
                    return b.WeakBuildPartial();
            }
        }

        internal static int SizeOf(FieldAccessorTable table, object[] values)
        {
            int size = 0;
            foreach (FieldDescriptor f in table.Descriptor.Fields)
            {
                object v = values[f.Index];
                if (v == null) continue;
                int tag = G.CodedOutputStream.ComputeTagSize(f.FieldNumber);
                if (!f.IsRepeated) { size += tag + Size(f.FieldType, v); continue; }
                IList list = (IList)v;
                if (list.Count == 0) continue;
                int data = 0;
                foreach (object e in list) data += Size(f.FieldType, e);
                size += f.IsPacked ? tag + G.CodedOutputStream.ComputeLengthSize(data) + data : tag * list.Count + data;
            }
            return size;
        }

        internal static void WriteTo(FieldAccessorTable table, object[] values, G.CodedOutputStream o)
        {
            foreach (FieldDescriptor f in table.Descriptor.Fields)
            {
                object v = values[f.Index];
                if (v == null) continue;
                if (!f.IsRepeated) { o.WriteTag(f.FieldNumber, Wire(f.FieldType)); Write(o, f.FieldType, v); continue; }
                IList list = (IList)v;
                if (list.Count == 0) continue;
                if (f.IsPacked)
                {
                    int data = 0;
                    foreach (object e in list) data += Size(f.FieldType, e);
                    o.WriteTag(f.FieldNumber, WT.LengthDelimited);
                    o.WriteLength(data);
                    foreach (object e in list) Write(o, f.FieldType, e);
                }
                else
                    foreach (object e in list) { o.WriteTag(f.FieldNumber, Wire(f.FieldType)); Write(o, f.FieldType, e); }
            }
        }

        /// <summary>Reads fields to the end of the input; unknown fields are skipped.</summary>
        internal static void Merge(FieldAccessorTable table, object[] values, G.CodedInputStream i)
        {
            uint tag;
            while ((tag = i.ReadTag()) != 0)
            {
                FieldDescriptor f = table.Descriptor.FindFieldByNumber(G.WireFormat.GetTagFieldNumber(tag));
                WT wire = G.WireFormat.GetTagWireType(tag);
                if (f == null || (wire != Wire(f.FieldType) && !(f.IsRepeated && wire == WT.LengthDelimited && Packable(f.FieldType))))
                {
                    // Skipped fields, including known ones whose wire type does not match, are
                    // lost for good, where the real runtime keeps them in the message's
                    // UnknownFields and writes them out again.
                    i.SkipLastField();
                    continue;
                }
                if (!f.IsRepeated)
                {
                    object v = Read(i, table, f);
                    values[f.Index] = f.FieldType == FieldType.Message && values[f.Index] != null ? MergeMessages(values[f.Index], v) : v;
                    continue;
                }
                IList list = (IList)(values[f.Index] ?? (values[f.Index] = NewList(table.TypeOf(f.Index))));
                if (wire != WT.LengthDelimited || !Packable(f.FieldType)) { list.Add(Read(i, table, f)); continue; }
                G.CodedInputStream packed = i.ReadBytes().CreateCodedInput();
                while (!packed.IsAtEnd) list.Add(Read(packed, table, f));
            }
        }

        private static object MergeMessages(object a, object b)
        {
            AbstractBuilder builder = (AbstractBuilder)((IMessage)a).WeakCreateBuilderForType();
            MergeFrom(builder.Table, builder.Values, ((AbstractMessage)a).Values);
            MergeFrom(builder.Table, builder.Values, ((AbstractMessage)b).Values);
            return builder.WeakBuildPartial();
        }

        /// <summary>Set singular fields of source overwrite (messages merge), repeated ones append.</summary>
        internal static void MergeFrom(FieldAccessorTable table, object[] values, object[] source)
        {
            foreach (FieldDescriptor f in table.Descriptor.Fields)
            {
                object v = source[f.Index];
                if (v == null) continue;
                if (f.IsRepeated)
                    foreach (object e in (IList)v) ((IList)(values[f.Index] ?? (values[f.Index] = NewList(table.TypeOf(f.Index))))).Add(e);
                else
                    values[f.Index] = f.FieldType == FieldType.Message && values[f.Index] != null ? MergeMessages(values[f.Index], v) : v;
            }
        }

        /// <summary>A copy whose repeated lists are new lists.</summary>
        internal static object[] Copy(object[] values)
        {
            object[] copy = (object[])values.Clone();
            for (int i = 0; i < copy.Length; i++)
            {
                IList list = copy[i] as IList;
                if (list == null) continue;
                IList c = (IList)Activator.CreateInstance(list.GetType());
                foreach (object e in list) c.Add(e);
                copy[i] = c;
            }
            return copy;
        }

        internal static bool IsInitialized(FieldAccessorTable table, object[] values)
        {
            foreach (FieldDescriptor f in table.Descriptor.Fields)
            {
                object v = values[f.Index];
                if (v == null) { if (f.IsRequired) return false; continue; }
                if (f.FieldType != FieldType.Message) continue;
                if (!f.IsRepeated) { if (!((IMessage)v).IsInitialized) return false; continue; }
                foreach (IMessage m in (IList)v) if (!m.IsInitialized) return false;
            }
            return true;
        }

        internal static bool Equal(object[] a, object[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                IList x = a[i] as IList, y = b[i] as IList;
                if (x == null && y == null) { if (!Equals(a[i], b[i])) return false; continue; }
                int nx = x == null ? 0 : x.Count, ny = y == null ? 0 : y.Count;
                if (nx != ny) return false;
                for (int j = 0; j < nx; j++) if (!Equals(x[j], y[j])) return false;
            }
            return true;
        }

        internal static int Hash(object[] values)
        {
            int h = 17;
            foreach (object v in values)
            {
                IList list = v as IList;
                h = h * 31 + (v == null || list != null ? 0 : v.GetHashCode());
                if (list != null) foreach (object e in list) h = h * 31 + e.GetHashCode();
            }
            return h;
        }

        /// <summary>Text format: one "name: value" line per value, nested messages in braces.</summary>
        internal static void Print(FieldAccessorTable table, object[] values, StringBuilder sb, string indent)
        {
            foreach (FieldDescriptor f in table.Descriptor.Fields)
            {
                object v = values[f.Index];
                if (v == null) continue;
                foreach (object e in f.IsRepeated ? (IEnumerable)v : new[] { v })
                {
                    sb.Append(indent).Append(f.Name);
                    AbstractMessage m = e as AbstractMessage;
                    if (m != null) { sb.Append(" {\n"); Print(m.Table, m.Values, sb, indent + "  "); sb.Append(indent).Append("}\n"); continue; }
                    sb.Append(": ");
                    if (e is string) Quote(sb, Encoding.UTF8.GetBytes((string)e));
                    else if (e is ByteString) Quote(sb, ((ByteString)e).Bytes);
                    else if (e is bool) sb.Append((bool)e ? "true" : "false");
                    else sb.Append(Convert.ToString(e, System.Globalization.CultureInfo.InvariantCulture));
                    sb.Append('\n');
                }
            }
        }

        private static void Quote(StringBuilder sb, byte[] bytes)
        {
            sb.Append('"');
            foreach (byte b in bytes)
            {
                // Only the double quote and backslash get a letter escape. Every other byte
                // outside printable ASCII is written as three octal digits, so a newline (10)
                // becomes \012. The real text format writes \n, \t and the like and also escapes
                // the single quote.
                if (b == '"' || b == '\\') sb.Append('\\').Append((char)b);
                else if (b >= 0x20 && b < 0x7f) sb.Append((char)b);
                else sb.Append('\\').Append(Convert.ToString(b, 8).PadLeft(3, '0'));
            }
            sb.Append('"');
        }
    }
}
