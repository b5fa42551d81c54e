// Stand-in for ProtoGen, the generator named in the generated files' headers: runs protoc on .proto
// files and writes, per file, <Holder>Messages.cs with the message and enum classes for the
// Google.ProtocolBuffers stand-in, plus the holder class (descriptor + accessor tables) where the
// output folder has none yet. Types the folder already declares are not generated again.
// Usage: ProtoGen <proto dir> <output dir> <file.proto>...
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Google.Protobuf.Reflection;
using Type = Google.Protobuf.Reflection.FieldDescriptorProto.Types.Type;
using Label = Google.Protobuf.Reflection.FieldDescriptorProto.Types.Label;

string protoDir = args[0], outDir = args[1];
string tools = typeof(Gen).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProtocTools").Value;
string protoc = Path.Combine(tools, RuntimeInformation.OSArchitecture == Architecture.Arm64 ? "linux_aarch64" : "linux_x64", "protoc");
File.SetUnixFileMode(protoc, File.GetUnixFileMode(protoc) | UnixFileMode.UserExecute);
string set = Path.GetTempFileName();
var psi = new ProcessStartInfo(protoc, new[] { "-I" + protoDir, "-I" + tools, "--include_imports", "--descriptor_set_out=" + set }.Concat(args.Skip(2)));
using (var p = Process.Start(psi)) { p.WaitForExit(); if (p.ExitCode != 0) return p.ExitCode; }
var files = FileDescriptorSet.Parser.ParseFrom(File.ReadAllBytes(set)).File;
File.Delete(set);
var existing = Directory.GetFiles(outDir, "*.cs").Where(f => !f.EndsWith("Messages.cs")).ToDictionary(f => f, File.ReadAllText);
var gen = new Gen(files, existing);
foreach (var f in files.Where(f => args.Skip(2).Contains(f.Name)))
    File.WriteAllText(Path.Combine(outDir, Gen.Holder(f.Name) + "Messages.cs"), gen.File(f));
return 0;

class Gen
{
    const string Attr = "[global::System.CodeDom.Compiler.GeneratedCodeAttribute(\"ProtoGen\", \"2.4.1.473\")]";
    readonly Dictionary<string, string> clr = new(), fileNs = new();
    readonly HashSet<string> declared;
    readonly Dictionary<string, string> existing;
    readonly StringBuilder sb = new();

    public Gen(IEnumerable<FileDescriptorProto> files, Dictionary<string, string> existing)
    {
        this.existing = existing;
        declared = existing.Values.SelectMany(t => Regex.Matches(t, @"\b(?:class|enum)\s+(\w+)").Select(m => m.Groups[1].Value)).ToHashSet();
        foreach (var f in files)
        {
            string ns = fileNs[f.Name] = "global::" + (f.Options?.CsharpNamespace is { Length: > 0 } n ? n : f.Package);
            foreach (var m in f.MessageType) Map(m, "." + f.Package + ".", ns + ".");
            foreach (var e in f.EnumType) clr["." + f.Package + "." + e.Name] = ns + "." + e.Name;
        }
    }

    void Map(DescriptorProto m, string proto, string cs)
    {
        clr[proto + m.Name] = cs + m.Name;
        foreach (var n in m.NestedType) Map(n, proto + m.Name + ".", cs + m.Name + ".Types.");
        foreach (var e in m.EnumType) clr[proto + m.Name + "." + e.Name] = cs + m.Name + ".Types." + e.Name;
    }

    /// <summary>common-runtime.proto -> Commonruntime: letters and digits of the base name, the first one upper case.</summary>
    public static string Holder(string file)
    {
        string s = new string(Path.GetFileNameWithoutExtension(file).Where(char.IsLetterOrDigit).ToArray());
        return char.ToUpperInvariant(s[0]) + s.Substring(1);
    }

    static string Pascal(string name)
    {
        var s = new StringBuilder();
        bool up = true;
        foreach (char c in name)
        {
            if (c == '_') { up = true; continue; }
            s.Append(up ? char.ToUpperInvariant(c) : c);
            up = false;
        }
        return s.ToString();
    }

    static string Prop(FieldDescriptorProto f, string owner) { string p = Pascal(f.Name); return p == owner ? p + "_" : p; }

    /// <summary>Names that a simple type name would bind to inside a message or builder class.</summary>
    static readonly string[] Members = { "Builder", "Types", "Has", "Get", "List", "Count", "Set", "Clear", "AddRange", "Build",
        "BuildPartial", "Clone", "MergeFrom", "Descriptor", "DefaultInstance", "CreateBuilder", "ParseFrom", "AllFields" };
    HashSet<string> taken;
    string ns0;

    /// <summary>The short name where it binds to the same type, else the global:: name.</summary>
    string Short(string full)
    {
        if (taken == null || !full.StartsWith(ns0 + ".")) return full;
        string rest = full.Substring(ns0.Length + 1);
        return taken.Contains(rest.Split('.')[0]) ? full : rest;
    }

    string TypeOf(FieldDescriptorProto f) => f.Type switch
    {
        Type.Double => "double", Type.Float => "float", Type.Bool => "bool", Type.String => "string", Type.Bytes => "pb::ByteString",
        Type.Int64 or Type.Sint64 or Type.Sfixed64 => "long", Type.Uint64 or Type.Fixed64 => "ulong",
        Type.Int32 or Type.Sint32 or Type.Sfixed32 => "int", Type.Uint32 or Type.Fixed32 => "uint",
        _ => Short(clr[f.TypeName]),
    };

    void L(string indent, string line) => sb.Append(indent).Append(line).Append('\n');

    public string File(FileDescriptorProto f)
    {
        sb.Clear();
        L("", "// Generated by ProtoGen (the stand-in in stubs/ProtoGen) from " + f.Name + ".  DO NOT EDIT!");
        L("", "#pragma warning disable 1591, 0612, 3021");
        L("", "#region Designer generated code");
        L("", "");
        L("", "using pb = global::Google.ProtocolBuffers;");
        L("", "using pbc = global::Google.ProtocolBuffers.Collections;");
        L("", "using pbd = global::Google.ProtocolBuffers.Descriptors;");
        L("", "using scg = global::System.Collections.Generic;");
        L("", "namespace " + fileNs[f.Name].Substring("global::".Length) + " {");
        HolderClass(f);
        foreach (var e in f.EnumType.Where(e => !declared.Contains(e.Name))) Enum(e, "  ");
        foreach (var m in f.MessageType.Where(m => !declared.Contains(m.Name))) Message(f, m, "  ", f.Package + "." + m.Name);
        L("", "}");
        L("", "");
        L("", "#endregion Designer generated code");
        return sb.ToString();
    }

    void HolderClass(FileDescriptorProto f)
    {
        string h = Holder(f.Name);
        var part = existing.Values.FirstOrDefault(t => Regex.IsMatch(t, @"\bclass\s+" + h + @"\b"));
        if (part != null && part.Contains("static " + h + "()")) return;
        var all = new List<(string Name, string Cs, string Parent, int Index, DescriptorProto M)>();
        void Walk(DescriptorProto m, string name, string parent, int i)
        {
            all.Add((name, clr["." + name], parent, i, m));
            for (int k = 0; k < m.NestedType.Count; k++) Walk(m.NestedType[k], name + "." + m.NestedType[k].Name, name, k);
        }
        for (int k = 0; k < f.MessageType.Count; k++) Walk(f.MessageType[k], f.Package + "." + f.MessageType[k].Name, null, k);
        static string Id(string name) => "internal__static_" + name.Replace('.', '_');
        L("  ", Attr);
        L("  ", "public static partial class " + h + " {");
        foreach (var m in all)
        {
            L("    ", "internal static pbd::MessageDescriptor " + Id(m.Name) + "__Descriptor;");
            L("    ", "internal static pb::FieldAccess.FieldAccessorTable<" + m.Cs + ", " + m.Cs + ".Builder> " + Id(m.Name) + "__FieldAccessorTable;");
        }
        if (part == null || !part.Contains("RegisterAllExtensions"))
            L("    ", "public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {\n    }");
        L("    ", "private static pbd::FileDescriptor descriptor;");
        if (part == null || !part.Contains("FileDescriptor Descriptor"))
            L("    ", "public static pbd::FileDescriptor Descriptor {\n      get { return descriptor; }\n    }");
        L("    ", "static " + h + "() {");
        string b64 = Convert.ToBase64String(FileProto(f));
        L("      ", "byte[] descriptorData = global::System.Convert.FromBase64String(");
        for (int i = 0; i < b64.Length; i += 64)
            L("          ", "\"" + b64.Substring(i, Math.Min(64, b64.Length - i)) + "\"" + (i + 64 < b64.Length ? " +" : ");"));
        L("      ", "pbd::FileDescriptor.InternalDescriptorAssigner assigner = delegate(pbd::FileDescriptor root) {");
        L("        ", "descriptor = root;");
        foreach (var m in all)
        {
            L("        ", Id(m.Name) + "__Descriptor = " + (m.Parent == null ? "Descriptor.MessageTypes" : Id(m.Parent) + "__Descriptor.NestedTypes") + "[" + m.Index + "];");
            L("        ", Id(m.Name) + "__FieldAccessorTable = ");
            L("            ", "new pb::FieldAccess.FieldAccessorTable<" + m.Cs + ", " + m.Cs + ".Builder>(" + Id(m.Name) + "__Descriptor,");
            L("                ", "new string[] { " + string.Concat(m.M.Field.Select(fd => "\"" + Prop(fd, m.M.Name) + "\", ")) + "});");
        }
        L("        ", "return null;");
        L("      ", "};");
        L("      ", "pbd::FileDescriptor.InternalBuildGeneratedFileFrom(descriptorData,");
        L("          ", "new pbd::FileDescriptor[] {");
        foreach (var d in f.Dependency) L("          ", fileNs[d] + "." + Holder(d) + ".Descriptor, ");
        L("          ", "}, assigner);");
        L("    ", "}");
        L("  ", "}");
    }

    /// <summary>The file's descriptor as the holder embeds it: without json names and source info.</summary>
    static byte[] FileProto(FileDescriptorProto f)
    {
        var p = f.Clone();
        p.SourceCodeInfo = null;
        void Strip(DescriptorProto m) { foreach (var fd in m.Field) fd.ClearJsonName(); foreach (var n in m.NestedType) Strip(n); }
        foreach (var m in p.MessageType) Strip(m);
        return Google.Protobuf.MessageExtensions.ToByteArray(p);
    }

    void Enum(EnumDescriptorProto e, string i)
    {
        L(i, Attr);
        L(i, "public enum " + e.Name + " {");
        for (int k = 0; k < e.Value.Count; k++) L(i + "  ", e.Value[k].Name + " = " + e.Value[k].Number + (k + 1 < e.Value.Count ? "," : ""));
        L(i, "}");
        L("", "");
    }

    void Message(FileDescriptorProto file, DescriptorProto m, string i, string full)
    {
        string name = m.Name, id = "internal__static_" + full.Replace('.', '_');
        ns0 = fileNs[file.Name];
        taken = i.Length > 2 ? null : m.Field.Select(f => Prop(f, name)).Concat(m.NestedType.Select(n => n.Name)).Concat(m.EnumType.Select(e => e.Name)).Concat(Members).ToHashSet();
        L(i, Attr);
        L(i, "public sealed partial class " + name + " : pb::GeneratedMessage<" + name + ", " + name + ".Builder> {");
        L(i + "  ", "protected override pb::FieldAccess.FieldAccessorTable<" + name + ", Builder> InternalFieldAccessors {");
        L(i + "    ", "get { return " + Short(fileNs[file.Name] + "." + Holder(file.Name)) + "." + id + "__FieldAccessorTable; }");
        L(i + "  ", "}");
        var b = new StringBuilder();
        for (int k = 0; k < m.Field.Count; k++)
        {
            var f = m.Field[k];
            string p = Prop(f, name), t = TypeOf(f);
            bool msg = f.Type == Type.Message;
            if (f.Label != Label.Repeated)
            {
                L(i + "  ", $"public bool Has{p} {{ get {{ return Has({k}); }} }}");
                L(i + "  ", $"public {t} {p} {{ get {{ return Get<{t}>({k}); }} }}");
                b.Append($"{i}    public bool Has{p} {{ get {{ return Has({k}); }} }}\n");
                b.Append($"{i}    public {t} {p} {{ get {{ return Get<{t}>({k}); }} set {{ Set({k}, value); }} }}\n");
                b.Append($"{i}    public Builder Set{p}({t} value) {{ return Set({k}, value); }}\n");
                if (msg) b.Append($"{i}    public Builder Set{p}({t}.Builder builderForValue) {{ return Set({k}, builderForValue.Build()); }}\n");
            }
            else
            {
                L(i + "  ", $"public scg::IList<{t}> {p}List {{ get {{ return List<{t}>({k}); }} }}");
                L(i + "  ", $"public int {p}Count {{ get {{ return Count({k}); }} }}");
                L(i + "  ", $"public {t} Get{p}(int index) {{ return List<{t}>({k})[index]; }}");
                b.Append($"{i}    public scg::IList<{t}> {p}List {{ get {{ return List<{t}>({k}); }} }}\n");
                b.Append($"{i}    public int {p}Count {{ get {{ return List<{t}>({k}).Count; }} }}\n");
                b.Append($"{i}    public {t} Get{p}(int index) {{ return List<{t}>({k})[index]; }}\n");
                b.Append($"{i}    public Builder Set{p}(int index, {t} value) {{ List<{t}>({k})[index] = value; return this; }}\n");
                b.Append($"{i}    public Builder Add{p}({t} value) {{ List<{t}>({k}).Add(value); return this; }}\n");
                if (msg) b.Append($"{i}    public Builder Add{p}({t}.Builder builderForValue) {{ List<{t}>({k}).Add(builderForValue.Build()); return this; }}\n");
                b.Append($"{i}    public Builder AddRange{p}(scg::IEnumerable<{t}> values) {{ return AddRange({k}, values); }}\n");
            }
            b.Append($"{i}    public Builder Clear{p}() {{ return Clear({k}); }}\n");
        }
        if (m.EnumType.Count + m.NestedType.Count > 0)
        {
            L(i + "  ", Attr);
            L(i + "  ", "public static partial class Types {");
            foreach (var e in m.EnumType) Enum(e, i + "    ");
            foreach (var n in m.NestedType) Message(file, n, i + "    ", full + "." + n.Name);
            L(i + "  ", "}");
        }
        L(i + "  ", Attr);
        L(i + "  ", "public sealed partial class Builder : pb::GeneratedBuilder<" + name + ", Builder> {");
        sb.Append(b);
        L(i + "  ", "}");
        L(i, "}");
        L("", "");
    }
}
