namespace Google.ProtocolBuffers.DescriptorProtos
{
    [System.CodeDom.Compiler.GeneratedCode("ProtoGen", "2.4.1.473")]
    public enum CSharpServiceType
    {
        NONE = 0,
        GENERIC = 1,
        INTERFACE = 2,
        IRPCDISPATCH = 3,
    }
}
