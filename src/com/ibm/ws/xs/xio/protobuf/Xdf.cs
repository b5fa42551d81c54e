/*
 * Builds and holds the Protocol Buffers runtime metadata for three message types:
 * XDFDescriptorFieldProto, XDFDescriptorProto and XDFDescriptorSetProto. The static constructor
 * decodes an embedded Base64 descriptor and hands it, with the Xio file's descriptor as a
 * dependency, to the library's file builder. The builder then calls back into a delegate, which
 * stores the root descriptor and, for each message, its descriptor and a field accessor table. The
 * message types are read by position 0, 1 and 2, and each table's property-name array is read in
 * order. Both orders must stay aligned with the embedded descriptor, or messages are bound to the
 * wrong metadata.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace com.ibm.ws.xs.xio.protobuf {
  
  /// <summary>
  /// A static holder, so the constructor that fills its fields runs once per application domain,
  /// before the first access to any of its static members.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("ProtoGen", "2.4.1.473")]
  public static class Xdf {
    #region Static variables
    /// <summary>
    /// Stays null until the assigner delegate runs inside the static constructor, and then holds
    /// message type 0 of the built file.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorFieldProto__Descriptor;
    /// <summary>
    /// Pairs message type 0 with the message and builder classes so the library can reach their
    /// fields by the property names listed in the assigner.
    /// </summary>
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorFieldProto, global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorFieldProto.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorFieldProto__FieldAccessorTable;
    /// <summary>
    /// Holds message type 1 once the assigner has run.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorProto__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorProto, global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorProto.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorProto__FieldAccessorTable;
    /// <summary>
    /// Holds message type 2 once the assigner has run.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorSetProto__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorSetProto, global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorSetProto.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorSetProto__FieldAccessorTable;
    #endregion
    #region Extensions
    /// <summary>
    /// The body is empty, so calling this with any registry leaves that registry as it was.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    #region Descriptor
    /// <summary>
    /// Reading this property triggers the static constructor on first use, so a caller outside this
    /// class never sees the value before the build finishes.
    /// </summary>
    public static pbd::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only inside the assigner delegate, which runs while the static constructor
    /// executes.
    /// </summary>
    private static pbd::FileDescriptor descriptor;
    
    static Xdf() {
      // The concatenated text is a serialized file descriptor. Any change to a character breaks
      // the decode here or the parse in the build step, and either failure surfaces as a type
      // initialization error.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          "Cgl4ZGYucHJvdG8SGmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmGgl4aW8u" +
          "cHJvdG8i1gEKF1hERkRlc2NyaXB0b3JGaWVsZFByb3RvEhAKCGZpZWxkX2lk" +
          "GAEgAigFEhUKDWRlc2NyaXB0b3JfaWQYAiACKAUSDAoEbmFtZRgDIAIoCRIZ" +
          "ChFvd25pbmdfY2xhc3NfbmFtZRgEIAEoCRIYChBmaWVsZF9uYW1lX2FsaWFz" +
          "GAUgASgJEhoKEm93bmluZ19jbGFzc19hbGlhcxgGIAEoCRIeChZmaWVsZF9k" +
          "b21haW5faGFzaF9jb2RlGAcgASgFEhMKC2Fubm90YXRpb25zGAggAygJIpoF" +
          "ChJYREZEZXNjcmlwdG9yUHJvdG8SFQoNZGVzY3JpcHRvcl9pZBgBIAIoBRIY" +
          "ChBkb21haW5faGFzaF9jb2RlGAIgAigFEjAKBHR5cGUYAyACKA4yIi5jb20u" +
          "aWJtLndzLnhzLnhpby5wcm90b2J1Zi5UeXBlSWQSEgoKY2xhc3NfbmFtZRgE" +
          "IAIoCRITCgtjbGFzc19hbGlhcxgFIAEoCRJDCgZmaWVsZHMYBiADKAsyMy5j" +
          "b20uaWJtLndzLnhzLnhpby5wcm90b2J1Zi5YREZEZXNjcmlwdG9yRmllbGRQ" +
          "cm90bxIfChdhc3NlbWJseV9xdWFsaWZpZWRfbmFtZRgHIAEoCRIeChZlcXVp" +
          "dmFsZW50X2NsYXNzX25hbWVzGAggAygJEhwKFG51bV9hcnJheV9kaW1lbnNp" +
          "b25zGAkgASgFEiMKG2FycmF5X2VsZW1lbnRfZGVzY3JpcHRvcl9pZBgKIAEo" +
          "BRIVCg1udWxsYWJsZV90eXBlGAsgASgFEiYKHmFycmF5X2VsZW1lbnRfZG9t" +
          "YWluX2hhc2hfY29kZRgMIAEoBRJNChRzZXJpYWxpemF0aW9uX2Zvcm1hdBgN" +
          "IAEoDjIvLmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmLlNlcmlhbGl6YXRp" +
          "b25Gb3JtYXQSGgoSZGVmaW5lZF9pbnRlcmZhY2VzGA4gAygJEhMKC2Fubm90" +
          "YXRpb25zGA8gAygJEh8KF2phdmFTZXJpYWxpemVWZXJzaW9uVUlEGBAgASgD" +
          "EiUKHWVuY2xvc2luZ19jbGFzc19kZXNjcmlwdG9yX2lkGBEgASgFEigKIGVu" +
          "Y2xvc2luZ19jbGFzc19kb21haW5faGFzaF9jb2RlGBIgASgFIlsKFVhERkRl" +
          "c2NyaXB0b3JTZXRQcm90bxJCCgpkZXNjcmlwdG9yGAEgAygLMi4uY29tLmli" +
          "bS53cy54cy54aW8ucHJvdG9idWYuWERGRGVzY3JpcHRvclByb3RvKvQNCgZU" +
          "eXBlSWQSCAoETlVMTBAAEgoKBlNUUklORxABEgwKCFZBUklOVDMyEAISDAoI" +
          "VkFSSU5UNjQQAxIMCghWQVJJTlQxNhAEEgkKBUlOVDMyEAUSCQoFSU5UNjQQ" +
          "BhIICgRDSEFSEAcSCAoEQllURRAIEgsKB0JPT0xFQU4QCRIKCgZET1VCTEUQ" +
          "ChIJCgVGTE9BVBALEgwKCERBVEVUSU1FEAwSEQoNU1FMX1RJTUVTVEFNUBAN" +
          "EgoKBkJJR0lOVBAOEgsKB0RFQ0lNQUwQDxIMCghDQUxFTkRBUhAQEhMKD0pB" +
          "VkFfU0VSSUFMSVpFRBAREhUKEUNTSEFSUF9TRVJJQUxJWkVEEBISCQoFQllU" +
          "RVMQExIPCgtJTlQzMl9BUlJBWRAUEg4KCkNIQVJfQVJSQVkQFRIRCg1CT09M" +
          "RUFOX0FSUkFZEBYSEAoMRE9VQkxFX0FSUkFZEBcSDwoLRkxPQVRfQVJSQVkQ" +
          "GBIPCgtJTlQxNl9BUlJBWRAZEg8KC0lOVDY0X0FSUkFZEBoSEQoNREVDSU1B" +
          "TF9BUlJBWRAcEhAKDFNUUklOR19BUlJBWRAdEgkKBUFSUkFZEB4SCQoFSU5U" +
          "MTYQHxIICgRFTlVNECASDQoJVVZBUklOVDMyECESDQoJVVZBUklOVDY0ECIS" +
          "DQoJVVZBUklOVDE2ECMSCQoFVUJZVEUQJBIQCgxVSU5UMTZfQVJSQVkQJRIQ" +
          "CgxVSU5UMzJfQVJSQVkQJhIQCgxVSU5UNjRfQVJSQVkQJxIKCgZVQllURVMQ" +
          "KBIWChJKQVZBX1NFUklBTElaRURfVjIQKRIICgRMSVNUECsSDQoJQVJSQVlM" +
          "SVNUECwSCQoFU1RBQ0sQLRIKCgZWRUNUT1IQLhIOCgpMSU5LRURMSVNUEC8S" +
          "CwoHSEFTSE1BUBAwEg4KClhERl9JRF9LRVkQMRIRCg1YREZfQ0xBU1NfS0VZ" +
          "EDISDAoIU1FMX0RBVEUQMxIMCghTUUxfVElNRRA0EgwKCE5ERUNJTUFMEDUS" +
          "DQoJTlZBUklOVDMyEDYSDQoJTlZBUklOVDY0EDcSDQoJTlZBUklOVDE2EDgS" +
          "DgoKTlVWQVJJTlQzMhA5Eg4KCk5VVkFSSU5UNjQQOhIOCgpOVVZBUklOVDE2" +
          "EDsSCQoFTkJZVEUQPBIKCgZOVUJZVEUQPRILCgdORE9VQkxFED4SCgoGTkZM" +
          "T0FUED8SCQoFTkNIQVIQQBIMCghOQk9PTEVBThBBEgsKB05CSUdJTlQQQhIN" +
          "CglIQVNIVEFCTEUQQxILCgdIQVNIU0VUEEQSDQoJVVNFUl9UWVBFEEYSDwoK" +
          "Q1JFREVOVElBTBCAARIiCh1DTElFTlRfQ0VSVElGSUNBVEVfQ1JFREVOVElB" +
          "TBCBARIdChhVU0VSX1BBU1NXT1JEX0NSRURFTlRJQUwQggESJwoiRVhQSVJB" +
          "QkxFX1VTRVJfUEFTU1dPUkRfQ1JFREVOVElBTBCDARIXChJXU1RPS0VOX0NS" +
          "RURFTlRJQUwQhAESEAoLQ0VSVElGSUNBVEUQhQESFgoRQ0VSVElGSUNBVEVf" +
          "QVJSQVkQhgESEwoOTkRFQ0lNQUxfQVJSQVkQhwESFAoPTlZBUklOVDMyX0FS" +
          "UkFZEIgBEhQKD05WQVJJTlQ2NF9BUlJBWRCJARIUCg9OVkFSSU5UMTZfQVJS" +
          "QVkQigESFQoQTlVWQVJJTlQzMl9BUlJBWRCLARIVChBOVVZBUklOVDY0X0FS" +
          "UkFZEIwBEhUKEE5VVkFSSU5UMTZfQVJSQVkQjQESEAoLTkJZVEVfQVJSQVkQ" +
          "jgESEQoMTlVCWVRFX0FSUkFZEI8BEhIKDU5ET1VCTEVfQVJSQVkQkAESEQoM" +
          "TkZMT0FUX0FSUkFZEJEBEhAKC05DSEFSX0FSUkFZEJIBEhMKDk5CT09MRUFO" +
          "X0FSUkFZEJMBEhIKDU5CSUdJTlRfQVJSQVkQlAESEQoMQklHSU5UX0FSUkFZ" +
          "EJUBEhcKElhERl9SRUNPVkVSWV9BR0VOVBCWARITCg5MSVNUX0lOVEVSRkFD" +
          "RRCXARISCg1NQVBfSU5URVJGQUNFEJgBEgsKBk9CSkVDVBCZARIMCgdUUkVF" +
          "TUFQEJoBEhMKDkxJTktFRF9IQVNITUFQEJsBEhcKEkNPTkNVUlJFTlRfSEFT" +
          "SE1BUBCcARIPCgpKQVZBX0NMQVNTEJ0BEh0KGEpBVkFfT0JKRUNUX1NUUkVB" +
          "TV9DTEFTUxCeARIQCgtEQVRFVElNRV9WMhCfARIQCgtTUUxfREFURV9WMhCg" +
          "ARIQCgtTUUxfVElNRV9WMhChARIVChBTUUxfVElNRVNUQU1QX1YyEKIBEhcK" +
          "EkpBVkFfU0VSSUFMSVpFRF9WMxCjASq/AwoTU2VyaWFsaXphdGlvbkZvcm1h" +
          "dBIRCg1GT1JNQVRfQ1VTVE9NEAASEwoPRk9STUFUX1ZBUklOVDE2EAESEwoP" +
          "Rk9STUFUX1ZBUklOVDMyEAISEwoPRk9STUFUX1ZBUklOVDY0EAMSGQoVRk9S" +
          "TUFUX1ZBUklOVDE2X0FSUkFZEAQSGQoVRk9STUFUX1ZBUklOVDMyX0FSUkFZ" +
          "EAUSGQoVRk9STUFUX1ZBUklOVDY0X0FSUkFZEAYSEAoMRk9STUFUX0FSUkFZ" +
          "EAcSDwoLRk9STUFUX0xJU1QQCBIOCgpGT1JNQVRfTUFQEAkSFgoSRk9STUFU" +
          "X1ZBUkxFTl9EQVRBEAoSEwoPRk9STUFUX0RBVEVUSU1FEAsSFgoSRk9STUFU" +
          "X0pBVkFfTkFUSVZFEAwSGAoURk9STUFUX0NTSEFSUF9OQVRJVkUQDRIZChVG" +
          "T1JNQVRfQ09NUExFWF9PQkpFQ1QQDhIOCgpGT1JNQVRfU0VUEA8SFwoTRk9S" +
          "TUFUX0pBVkFfTkFUSVZFMhAQEhYKEkZPUk1BVF9EQVRFVElNRV9WMhAREhcK" +
          "E0ZPUk1BVF9KQVZBX05BVElWRTMQEiovCghEYXRlS2luZBIHCgNVVEMQABIP" +
          "CgtVTlNQRUNJRklFRBABEgkKBUxPQ0FMEAIqgQEKFkphdmFTZXJpYWxpemF0" +
          "aW9uQ2h1bmsSDgoKUFVUX0ZJRUxEUxABEhcKE0RFRkFVTFRfV1JJVEVPQkpF" +
          "Q1QQAhIYChRFWFBMSUNJVF9XUklURU9CSkVDVBADEhIKDldSSVRFX0VYVEVS" +
          "TkFMEAQSEAoMV1JJVEVfTEVWRUxTEAVCKwoaY29tLmlibS53cy54cy54aW8u" +
          "cHJvdG9idWZCC1hERk1lc3NhZ2VzSAE=");
      // The build step calls this delegate once the root descriptor exists, so every static field
      // is set before the static constructor returns.
      pbd::FileDescriptor.InternalDescriptorAssigner assigner = delegate(pbd::FileDescriptor root) {
        // This assignment must come first, because the lines below read the Descriptor property,
        // which returns this field.
        descriptor = root;
        internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorFieldProto__Descriptor = Descriptor.MessageTypes[0];
        // The names are matched one-to-one, in order, with the fields of message type 0, eight in
        // all. A name that does not match a property on the message or builder fails when the
        // table is built.
        internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorFieldProto__FieldAccessorTable =
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorFieldProto, global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorFieldProto.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorFieldProto__Descriptor,
                new string[] { "FieldId", "DescriptorId", "Name", "OwningClassName", "FieldNameAlias", "OwningClassAlias", "FieldDomainHashCode", "Annotations", });
        // Index 1 must be the second message declared in the embedded descriptor, which this table
        // binds to XDFDescriptorProto.
        internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorProto__Descriptor = Descriptor.MessageTypes[1];
        // This message has eighteen property names, mapped in the order of its fields. "Fields"
        // covers the repeated field entries, so XDFDescriptorFieldProto must already be
        // resolvable.
        internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorProto__FieldAccessorTable =
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorProto, global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorProto.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorProto__Descriptor,
                new string[] { "DescriptorId", "DomainHashCode", "Type", "ClassName", "ClassAlias", "Fields", "AssemblyQualifiedName", "EquivalentClassNames", "NumArrayDimensions", "ArrayElementDescriptorId", "NullableType", "ArrayElementDomainHashCode", "SerializationFormat", "DefinedInterfaces", "Annotations", "JavaSerializeVersionUID", "EnclosingClassDescriptorId", "EnclosingClassDomainHashCode", });
        // Index 2 is the last of the three message types this file binds.
        internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorSetProto__Descriptor = Descriptor.MessageTypes[2];
        // A single name, "Descriptor", maps the one field of XDFDescriptorSetProto.
        internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorSetProto__FieldAccessorTable =
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorSetProto, global::com.ibm.ws.xs.xio.protobuf.XDFDescriptorSetProto.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_XDFDescriptorSetProto__Descriptor,
                new string[] { "Descriptor", });
        // Returning null supplies no extension registry, which matches the empty
        // RegisterAllExtensions above.
        return null;
      };
      // Reading Xio.Descriptor here runs that class's static initializer first, so its descriptor
      // is complete before this file is built against it as a dependency. The dependency array's
      // contents and order must match what the embedded descriptor expects.
      pbd::FileDescriptor.InternalBuildGeneratedFileFrom(descriptorData, 
          new pbd::FileDescriptor[] {
          global::com.ibm.ws.xs.xio.protobuf.Xio.Descriptor, 
          }, assigner);
    }
    #endregion
  }
}

#endregion Designer generated code
