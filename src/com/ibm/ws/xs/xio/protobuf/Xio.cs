/*
 * Loads the protocol-buffer schema for the XIO messages and links each message class to its
 * descriptor and its reflection field accessors. The first time Xio is used, the static
 * constructor decodes an embedded Base64 literal into serialized file-descriptor bytes and passes
 * them to the Google.ProtocolBuffers runtime. The runtime builds the root FileDescriptor and then
 * calls an assigner delegate with it. The assigner stores that root, then walks its message types
 * by position from 0 to 24. For each one it saves the MessageDescriptor and a FieldAccessorTable
 * built from that message's property names. All of this static state is written inside the static
 * constructor and is read afterwards through the Descriptor property and the internal fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace com.ibm.ws.xs.xio.protobuf {
  
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("ProtoGen", "2.4.1.473")]
  public static partial class Xio {
    #region Static variables
    /// <summary>
    /// Each message type gets a pair of internal static fields: its MessageDescriptor and its
    /// FieldAccessorTable. All 25 pairs start out null. The assigner in the static constructor
    /// fills them, and C# runs that constructor before any static member of Xio is first used. Code
    /// outside the constructor therefore sees them already assigned.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_XIORef__Descriptor;
    /// <summary>
    /// The generic arguments bind reflective field access to the XIORef message class and its
    /// Builder. The table is built from the descriptor in the field above, so that descriptor must
    /// be assigned before this table is created.
    /// </summary>
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XIORef, global::com.ibm.ws.xs.xio.protobuf.XIORef.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_XIORef__FieldAccessorTable;
    /// <summary>
    /// Descriptor for the message at position 1 of the schema. Its accessor table on the next line
    /// lists eight property names, from MessageId to WorkClass.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_XIOMessageHdr__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XIOMessageHdr, global::com.ibm.ws.xs.xio.protobuf.XIOMessageHdr.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_XIOMessageHdr__FieldAccessorTable;
    /// <summary>
    /// Descriptor and table pair for Endpoint, at position 2. It is filled in the same order as it
    /// is declared here, but the assigner's order is what matters, not the declaration order.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_Endpoint__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.Endpoint, global::com.ibm.ws.xs.xio.protobuf.Endpoint.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_Endpoint__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_EndpointList__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EndpointList, global::com.ibm.ws.xs.xio.protobuf.EndpointList.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_EndpointList__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_BootStrapRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.BootStrapRequest, global::com.ibm.ws.xs.xio.protobuf.BootStrapRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_BootStrapRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_BootStrapResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.BootStrapResponse, global::com.ibm.ws.xs.xio.protobuf.BootStrapResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_BootStrapResponse__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_XIORefLookupRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XIORefLookupRequest, global::com.ibm.ws.xs.xio.protobuf.XIORefLookupRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_XIORefLookupRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_XIORefLookupResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XIORefLookupResponse, global::com.ibm.ws.xs.xio.protobuf.XIORefLookupResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_XIORefLookupResponse__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_XIORefIOR__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XIORefIOR, global::com.ibm.ws.xs.xio.protobuf.XIORefIOR.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_XIORefIOR__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_Request1__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.Request1, global::com.ibm.ws.xs.xio.protobuf.Request1.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_Request1__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_Response1__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.Response1, global::com.ibm.ws.xs.xio.protobuf.Response1.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_Response1__FieldAccessorTable;
    /// <summary>
    /// Descriptor for ExceptionMessage, at position 11. Its accessor table, on the next line,
    /// carries the longest name list in this class: sixteen entries.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_ExceptionMessage__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ExceptionMessage, global::com.ibm.ws.xs.xio.protobuf.ExceptionMessage.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_ExceptionMessage__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_ClientHelloRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ClientHelloRequest, global::com.ibm.ws.xs.xio.protobuf.ClientHelloRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_ClientHelloRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_ServerHelloRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ServerHelloRequest, global::com.ibm.ws.xs.xio.protobuf.ServerHelloRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_ServerHelloRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_ServerHelloResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ServerHelloResponse, global::com.ibm.ws.xs.xio.protobuf.ServerHelloResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_ServerHelloResponse__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_ClientHelloResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ClientHelloResponse, global::com.ibm.ws.xs.xio.protobuf.ClientHelloResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_ClientHelloResponse__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_EndpointHelloRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EndpointHelloRequest, global::com.ibm.ws.xs.xio.protobuf.EndpointHelloRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_EndpointHelloRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_EndpointHelloResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EndpointHelloResponse, global::com.ibm.ws.xs.xio.protobuf.EndpointHelloResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_EndpointHelloResponse__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_EndpointLookupRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EndpointLookupRequest, global::com.ibm.ws.xs.xio.protobuf.EndpointLookupRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_EndpointLookupRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_EndpointLookupResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EndpointLookupResponse, global::com.ibm.ws.xs.xio.protobuf.EndpointLookupResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_EndpointLookupResponse__FieldAccessorTable;
    /// <summary>
    /// EmptyMessage's table is built with an empty name array, so it exposes no field accessors.
    /// The same applies to ForceJavaCore below.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_EmptyMessage__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EmptyMessage, global::com.ibm.ws.xs.xio.protobuf.EmptyMessage.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_EmptyMessage__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_Header__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.Header, global::com.ibm.ws.xs.xio.protobuf.Header.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_Header__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_ForceJavaCore__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ForceJavaCore, global::com.ibm.ws.xs.xio.protobuf.ForceJavaCore.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_ForceJavaCore__FieldAccessorTable;
    /// <summary>
    /// The two security-context message types take the last two positions, 23 and 24. They are also
    /// the last pairs the assigner fills.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_ClientSecurityContextMessage__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ClientSecurityContextMessage, global::com.ibm.ws.xs.xio.protobuf.ClientSecurityContextMessage.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_ClientSecurityContextMessage__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_SessionSecurityContextMessage__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.SessionSecurityContextMessage, global::com.ibm.ws.xs.xio.protobuf.SessionSecurityContextMessage.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_SessionSecurityContextMessage__FieldAccessorTable;
    #endregion
    #region Extensions
    /// <summary>
    /// Adds nothing to the registry it receives, so calling it with any registry has no effect.
    /// This matches the assigner, which returns null and supplies no extension registry of its own.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    #region Static variables
    /// <summary>
    /// Root descriptor for the whole schema. It is private and written in only one place, the
    /// assigner's first statement. Because a static constructor runs once per type, that assignment
    /// happens once.
    /// </summary>
    private static pbd::FileDescriptor descriptor;
    #endregion
    #region Descriptor
    /// <summary>
    /// Returns the root descriptor. For callers outside Xio, touching this property first triggers
    /// the static constructor, so the descriptor has already been built when they read it. Inside
    /// the assigner it is also safe, because the field is set before the property is first read
    /// there.
    /// </summary>
    public static pbd::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    #endregion
    #region Constructor
    /// <summary>
    /// Performs three steps in a fixed order: decode the schema bytes, define the assigner, then
    /// run the build. The build call must come last, because it both uses the bytes and invokes the
    /// assigner before it returns. Any exception thrown here makes every later use of Xio fail with
    /// a TypeInitializationException that wraps the original error.
    /// </summary>
    static Xio() {
      // Convert.FromBase64String turns the joined literal pieces into the serialized schema bytes.
      // The pieces only make sense together, so none can be dropped or reordered. A malformed
      // character or wrong padding throws FormatException, which ends the static constructor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          "Cgl4aW8ucHJvdG8SGmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmIjgKBlhJT1Jl" +
          "ZhIKCgJpZBgBIAEoBRINCgVpbmRleBgCIAEoBRITCgtlbmRwb2ludF9pZBgDIAEo" +
          "DCKTAwoNWElPTWVzc2FnZUhkchIRCgltZXNzYWdlSWQYASABKAMSNwoLdGFyZ2V0" +
          "UmVmSWQYAiABKAsyIi5jb20uaWJtLndzLnhzLnhpby5wcm90b2J1Zi5YSU9SZWYS" +
          "NwoLc2VuZGVyUmVmSWQYAyABKAsyIi5jb20uaWJtLndzLnhzLnhpby5wcm90b2J1" +
          "Zi5YSU9SZWYSEwoLbWVzc2FnZVR5cGUYBCABKAUSFwoLY2h1bmtfc2l6ZXMYBSAD" +
          "KAVCAhABEloKGGNsaWVudFNlY3VyaXR5Q29udGV4dE1zZxgGIAEoCzI4LmNvbS5p" +
          "Ym0ud3MueHMueGlvLnByb3RvYnVmLkNsaWVudFNlY3VyaXR5Q29udGV4dE1lc3Nh" +
          "Z2USYAodc2Vzc2lvblNlY3VyaXR5Q29udGV4dE1lc3NhZ2UYByABKAsyOS5jb20u" +
          "aWJtLndzLnhzLnhpby5wcm90b2J1Zi5TZXNzaW9uU2VjdXJpdHlDb250ZXh0TWVz" +
          "c2FnZRIRCgl3b3JrQ2xhc3MYCCABKAUiJgoIRW5kcG9pbnQSDAoEaG9zdBgBIAEo" +
          "CRIMCgRwb3J0GAIgASgFIkcKDEVuZHBvaW50TGlzdBI3CgllbmRwb2ludHMYASAD" +
          "KAsyJC5jb20uaWJtLndzLnhzLnhpby5wcm90b2J1Zi5FbmRwb2ludCJgChBCb290" +
          "U3RyYXBSZXF1ZXN0EhMKC2VuZHBvaW50X2lkGAEgASgMEjcKCWVuZHBvaW50cxgC" +
          "IAMoCzIkLmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmLkVuZHBvaW50IjgKEUJv" +
          "b3RTdHJhcFJlc3BvbnNlEhMKC2VuZHBvaW50X2lkGAEgASgMEg4KBmRvbWFpbhgC" +
          "IAEoCSIrChNYSU9SZWZMb29rdXBSZXF1ZXN0EhQKDHhpb19yZWZfbmFtZRgBIAEo" +
          "CSJLChRYSU9SZWZMb29rdXBSZXNwb25zZRIzCgd4aW9fcmVmGAEgASgLMiIuY29t" +
          "LmlibS53cy54cy54aW8ucHJvdG9idWYuWElPUmVmIn0KCVhJT1JlZklPUhI3Cgt0" +
          "YXJnZXRSZWZJZBgBIAEoCzIiLmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmLlhJ" +
          "T1JlZhI3CgllbmRwb2ludHMYAiADKAsyJC5jb20uaWJtLndzLnhzLnhpby5wcm90" +
          "b2J1Zi5FbmRwb2ludCIXCghSZXF1ZXN0MRILCgNzeW4YASABKAkiGAoJUmVzcG9u" +
          "c2UxEgsKA2FjaxgBIAEoCSK4CAoQRXhjZXB0aW9uTWVzc2FnZRJdCg5leGNlcHRp" +
          "b25fdHlwZRgBIAEoDjI6LmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmLkV4Y2Vw" +
          "dGlvbk1lc3NhZ2UuRXhjZXB0aW9uVHlwZToJVU5ERUZJTkVEEhQKDGV4Y2VwdGlv" +
          "bl9pZBgCIAEoBRIZChFleGNlcHRpb25fbWVzc2FnZRgDIAEoCRITCgtlbmRwb2lu" +
          "dF9pZBgEIAEoDBI4Cgx0YXJnZXRfYWN0b3IYBSABKAsyIi5jb20uaWJtLndzLnhz" +
          "Lnhpby5wcm90b2J1Zi5YSU9SZWYSEgoKbWlub3JfY29kZRgGIAEoBRIRCgljb21w" +
          "bGV0ZWQYByABKAgSHQoVY2F1c2VkX2J5X2VuZHBvaW50X2lkGAggASgMEhwKFGNh" +
          "dXNlZF9ieV9tZXNzYWdlX2lkGAkgASgDEhIKCmNsYXNzX25hbWUYCiABKAkSGAoQ" +
          "b2JqZWN0X2dyaWRfbmFtZRgLIAEoCRIQCghtYXBfbmFtZRgMIAEoCRILCgNrZXkY" +
          "DSADKAwSPwoJY2F1c2VkX2J5GA4gASgLMiwuY29tLmlibS53cy54cy54aW8ucHJv" +
          "dG9idWYuRXhjZXB0aW9uTWVzc2FnZRIaChJhdmFpbGFiaWxpdHlfc3RhdGUYDyAB" +
          "KAUSEAoIbWRfZXBvY2gYECABKAMipAQKDUV4Y2VwdGlvblR5cGUSDQoJVU5ERUZJ" +
          "TkVEEAASEQoNQUxSRUFEWV9CT1VORBABEhMKD0lOVkFMSURfWElPX1JFRhACEhMK" +
          "D0FDVE9SX05PVF9GT1VORBADEhYKEkFMUkVBRFlfUkVHSVNURVJFRBAEEhIKDkRV" +
          "UExJQ0FURV9OQU1FEAUSFgoSRlVUVVJFX0lOVEVSUlVQVEVEEAYSFAoQTUVTU0FH" +
          "RV9USU1FX09VVBAHEhgKFFVOS05PV05fTUVTU0FHRV9UWVBFEAgSFwoTTk9fTUVT" +
          "U0FHRV9TVVBQTElFRBAJEhYKEkVORFBPSU5UX05PVF9GT1VORBAKEhYKEkNPTk5F" +
          "Q1RJT05fUkVGVVNFRBALEg0KCVRSQU5TSUVOVBAMEgwKCElOVEVSTkFMEA0SEQoN" +
          "QkFEX09QRVJBVElPThAOEg0KCUJBRF9QQVJBTRAPEgsKB01BUlNIQUwQEBIRCg1O" +
          "T19QRVJNSVNTSU9OEBESDwoLTk9fUkVTUE9OU0UQEhIPCgtPQkpfQURBUFRFUhAT" +
          "EhQKEE9CSkVDVF9OT1RfRVhJU1QQFBIQCgxDT01NX0ZBSUxVUkUQFRIZChVUUkFO" +
          "U0FDVElPTl9FWENFUFRJT04QFhIYChRPUFRJTUlTVElDX0NPTExJU0lPThAXEhAK" +
          "DFhBX0VYQ0VQVElPThAYEhoKFkFWQUlMQUJJTElUWV9FWENFUFRJT04QGSJuChJD" +
          "bGllbnRIZWxsb1JlcXVlc3QSDwoHdmVyc2lvbhgBIAEoBRIeChZyYW5kb21fc2Vx" +
          "dWVuY2VfbnVtYmVyGAIgASgMEhAKCGlzU2VydmVyGAMgASgIEhUKDWxpc3RlbmVy" +
          "X3BvcnQYECABKAUibAoSU2VydmVySGVsbG9SZXF1ZXN0Eg8KB3ZlcnNpb24YASAB" +
          "KAUSGAoQcmFuZG9tX2NoYWxsZW5nZRgCIAEoDBILCgNtYWMYAyABKAwSHgoWc2Vy" +
          "dmVyX25lZWRzX2VuZHBvaW50cxgEIAEoCCI6ChNTZXJ2ZXJIZWxsb1Jlc3BvbnNl" +
          "EgsKA21hYxgBIAEoDBIWCg5hdXRoX3N1Y2NlZWRlZBgCIAEoCCItChNDbGllbnRI" +
          "ZWxsb1Jlc3BvbnNlEhYKDmF1dGhfc3VjY2VlZGVkGAEgASgIImQKFEVuZHBvaW50" +
          "SGVsbG9SZXF1ZXN0EhMKC2VuZHBvaW50X2lkGAEgASgMEjcKCWVuZHBvaW50cxgC" +
          "IAMoCzIkLmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmLkVuZHBvaW50ImUKFUVu" +
          "ZHBvaW50SGVsbG9SZXNwb25zZRITCgtlbmRwb2ludF9pZBgBIAEoDBI3CgllbmRw" +
          "b2ludHMYAiADKAsyJC5jb20uaWJtLndzLnhzLnhpby5wcm90b2J1Zi5FbmRwb2lu" +
          "dCIsChVFbmRwb2ludExvb2t1cFJlcXVlc3QSEwoLZW5kcG9pbnRfaWQYASADKAwi" +
          "WgoWRW5kcG9pbnRMb29rdXBSZXNwb25zZRJACg5lbmRwb2ludF9saXN0cxgBIAMo" +
          "CzIoLmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmLkVuZHBvaW50TGlzdCIOCgxF" +
          "bXB0eU1lc3NhZ2UiSwoGSGVhZGVyEhQKDG1lc3NhZ2VfdHlwZRgBIAEoBRIXCgtj" +
          "aHVua19zaXplcxgCIAMoBUICEAESEgoKcmVxdWVzdF9pZBgQIAEoAyIPCg1Gb3Jj" +
          "ZUphdmFDb3JlItkBChxDbGllbnRTZWN1cml0eUNvbnRleHRNZXNzYWdlEh4KFml2" +
          "Q3JlZGVudGlhbEF1dGhlblR5cGUYASABKAUSFgoOaXZDY0F1dGhlblR5cGUYAiAB" +
          "KAUSGQoRaXZTZWN1cml0eUVuYWJsZWQYAyABKAgSFAoMaXZTU09FbmFibGVkGAQg" +
          "ASgIEhQKDGl2Q3JlZGVudGlhbBgFIAEoDBISCgppdlNTT1Rva2VuGAYgASgMEiYK" +
          "HmNyZWRlbnRpYWxTZXJpYWxpemVkRGVzY3JpcHRvchgHIAEoDCJxCh1TZXNzaW9u" +
          "U2VjdXJpdHlDb250ZXh0TWVzc2FnZRIUCgxpdkNyZWRlbnRpYWwYASABKAwSEgoK" +
          "aXZTU09Ub2tlbhgCIAEoDBImCh5jcmVkZW50aWFsU2VyaWFsaXplZERlc2NyaXB0" +
          "b3IYAyABKAxCKgoaY29tLmlibS53cy54cy54aW8ucHJvdG9idWZCClhJT01lc3Nh" +
          "Z2VIAQ==");
      // The runtime calls this delegate with the fully built root descriptor. The delegate copies
      // that root and each message descriptor into the static fields, then ends by returning null.
      pbd::FileDescriptor.InternalDescriptorAssigner assigner = delegate(pbd::FileDescriptor root) {
        // This must come first. Every following line reads Descriptor, which returns this field,
        // so moving this assignment lower would make the first MessageTypes lookup dereference
        // null.
        descriptor = root;
        // Positions in MessageTypes follow the order in which messages are declared in the schema.
        // Position 0 must therefore be XIORef. A shifted index would pair a message class with
        // another message's descriptor.
        internal__static_com_ibm_ws_xs_xio_protobuf_XIORef__Descriptor = Descriptor.MessageTypes[0];
        // FieldAccessorTable matches property names to the descriptor's fields by position. Here
        // Id goes with the first field, Index with the second and EndpointId with the third. The
        // array therefore needs one name per field, in field order.
        internal__static_com_ibm_ws_xs_xio_protobuf_XIORef__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XIORef, global::com.ibm.ws.xs.xio.protobuf.XIORef.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_XIORef__Descriptor,
                new string[] { "Id", "Index", "EndpointId", });
        // Position 1 maps to XIOMessageHdr. Its table, next, pairs eight names with the
        // descriptor's fields in order, from MessageId through the two security-context properties
        // to WorkClass.
        internal__static_com_ibm_ws_xs_xio_protobuf_XIOMessageHdr__Descriptor = Descriptor.MessageTypes[1];
        internal__static_com_ibm_ws_xs_xio_protobuf_XIOMessageHdr__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XIOMessageHdr, global::com.ibm.ws.xs.xio.protobuf.XIOMessageHdr.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_XIOMessageHdr__Descriptor,
                new string[] { "MessageId", "TargetRefId", "SenderRefId", "MessageType", "ChunkSizes", "ClientSecurityContextMsg", "SessionSecurityContextMessage", "WorkClass", });
        // Position 2 maps to Endpoint, a two-name table holding Host then Port. The names are C#
        // property names, which must exist on the Endpoint class for reflective access to work.
        internal__static_com_ibm_ws_xs_xio_protobuf_Endpoint__Descriptor = Descriptor.MessageTypes[2];
        internal__static_com_ibm_ws_xs_xio_protobuf_Endpoint__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.Endpoint, global::com.ibm.ws.xs.xio.protobuf.Endpoint.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_Endpoint__Descriptor,
                new string[] { "Host", "Port", });
        // Position 3 maps to EndpointList. Its single name, Endpoints, is plural because it refers
        // to a repeated field's list property.
        internal__static_com_ibm_ws_xs_xio_protobuf_EndpointList__Descriptor = Descriptor.MessageTypes[3];
        internal__static_com_ibm_ws_xs_xio_protobuf_EndpointList__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EndpointList, global::com.ibm.ws.xs.xio.protobuf.EndpointList.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_EndpointList__Descriptor,
                new string[] { "Endpoints", });
        // Position 4 maps to BootStrapRequest. It pairs EndpointId with Endpoints, the same name
        // pair used by EndpointHelloRequest and EndpointHelloResponse further down.
        internal__static_com_ibm_ws_xs_xio_protobuf_BootStrapRequest__Descriptor = Descriptor.MessageTypes[4];
        internal__static_com_ibm_ws_xs_xio_protobuf_BootStrapRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.BootStrapRequest, global::com.ibm.ws.xs.xio.protobuf.BootStrapRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_BootStrapRequest__Descriptor,
                new string[] { "EndpointId", "Endpoints", });
        // Position 5 maps to BootStrapResponse, which has EndpointId followed by Domain.
        internal__static_com_ibm_ws_xs_xio_protobuf_BootStrapResponse__Descriptor = Descriptor.MessageTypes[5];
        internal__static_com_ibm_ws_xs_xio_protobuf_BootStrapResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.BootStrapResponse, global::com.ibm.ws.xs.xio.protobuf.BootStrapResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_BootStrapResponse__Descriptor,
                new string[] { "EndpointId", "Domain", });
        // Position 6 maps to XIORefLookupRequest. Its one name, XioRefName, is the property name
        // for the message's single field.
        internal__static_com_ibm_ws_xs_xio_protobuf_XIORefLookupRequest__Descriptor = Descriptor.MessageTypes[6];
        internal__static_com_ibm_ws_xs_xio_protobuf_XIORefLookupRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XIORefLookupRequest, global::com.ibm.ws.xs.xio.protobuf.XIORefLookupRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_XIORefLookupRequest__Descriptor,
                new string[] { "XioRefName", });
        // Position 7 maps to XIORefLookupResponse, with the single property XioRef.
        internal__static_com_ibm_ws_xs_xio_protobuf_XIORefLookupResponse__Descriptor = Descriptor.MessageTypes[7];
        internal__static_com_ibm_ws_xs_xio_protobuf_XIORefLookupResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XIORefLookupResponse, global::com.ibm.ws.xs.xio.protobuf.XIORefLookupResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_XIORefLookupResponse__Descriptor,
                new string[] { "XioRef", });
        // Position 8 maps to XIORefIOR, which has TargetRefId followed by Endpoints.
        internal__static_com_ibm_ws_xs_xio_protobuf_XIORefIOR__Descriptor = Descriptor.MessageTypes[8];
        internal__static_com_ibm_ws_xs_xio_protobuf_XIORefIOR__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.XIORefIOR, global::com.ibm.ws.xs.xio.protobuf.XIORefIOR.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_XIORefIOR__Descriptor,
                new string[] { "TargetRefId", "Endpoints", });
        // Positions 9 and 10 map to Request1 and Response1, each with one property: Syn and Ack
        // respectively.
        internal__static_com_ibm_ws_xs_xio_protobuf_Request1__Descriptor = Descriptor.MessageTypes[9];
        internal__static_com_ibm_ws_xs_xio_protobuf_Request1__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.Request1, global::com.ibm.ws.xs.xio.protobuf.Request1.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_Request1__Descriptor,
                new string[] { "Syn", });
        internal__static_com_ibm_ws_xs_xio_protobuf_Response1__Descriptor = Descriptor.MessageTypes[10];
        internal__static_com_ibm_ws_xs_xio_protobuf_Response1__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.Response1, global::com.ibm.ws.xs.xio.protobuf.Response1.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_Response1__Descriptor,
                new string[] { "Ack", });
        // Position 11 maps to ExceptionMessage. This is the largest table here, with sixteen names
        // that must keep the descriptor's field order.
        internal__static_com_ibm_ws_xs_xio_protobuf_ExceptionMessage__Descriptor = Descriptor.MessageTypes[11];
        // ExceptionMessage_ ends with an underscore because C# does not allow a member to have the
        // same name as its enclosing type. The property for ExceptionMessage's own
        // exception_message field therefore takes the suffixed name.
        internal__static_com_ibm_ws_xs_xio_protobuf_ExceptionMessage__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ExceptionMessage, global::com.ibm.ws.xs.xio.protobuf.ExceptionMessage.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_ExceptionMessage__Descriptor,
                new string[] { "ExceptionType", "ExceptionId", "ExceptionMessage_", "EndpointId", "TargetActor", "MinorCode", "Completed", "CausedByEndpointId", "CausedByMessageId", "ClassName", "ObjectGridName", "MapName", "Key", "CausedBy", "AvailabilityState", "MdEpoch", });
        // Position 12 maps to ClientHelloRequest, with four names from Version through
        // ListenerPort, in field order.
        internal__static_com_ibm_ws_xs_xio_protobuf_ClientHelloRequest__Descriptor = Descriptor.MessageTypes[12];
        internal__static_com_ibm_ws_xs_xio_protobuf_ClientHelloRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ClientHelloRequest, global::com.ibm.ws.xs.xio.protobuf.ClientHelloRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_ClientHelloRequest__Descriptor,
                new string[] { "Version", "RandomSequenceNumber", "IsServer", "ListenerPort", });
        // Position 13 maps to ServerHelloRequest. It has four names: Version, RandomChallenge, Mac
        // and ServerNeedsEndpoints.
        internal__static_com_ibm_ws_xs_xio_protobuf_ServerHelloRequest__Descriptor = Descriptor.MessageTypes[13];
        internal__static_com_ibm_ws_xs_xio_protobuf_ServerHelloRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ServerHelloRequest, global::com.ibm.ws.xs.xio.protobuf.ServerHelloRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_ServerHelloRequest__Descriptor,
                new string[] { "Version", "RandomChallenge", "Mac", "ServerNeedsEndpoints", });
        // Position 14 maps to ServerHelloResponse, which has Mac followed by AuthSucceeded.
        internal__static_com_ibm_ws_xs_xio_protobuf_ServerHelloResponse__Descriptor = Descriptor.MessageTypes[14];
        internal__static_com_ibm_ws_xs_xio_protobuf_ServerHelloResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ServerHelloResponse, global::com.ibm.ws.xs.xio.protobuf.ServerHelloResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_ServerHelloResponse__Descriptor,
                new string[] { "Mac", "AuthSucceeded", });
        // Position 15 maps to ClientHelloResponse, which carries only AuthSucceeded.
        internal__static_com_ibm_ws_xs_xio_protobuf_ClientHelloResponse__Descriptor = Descriptor.MessageTypes[15];
        internal__static_com_ibm_ws_xs_xio_protobuf_ClientHelloResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ClientHelloResponse, global::com.ibm.ws.xs.xio.protobuf.ClientHelloResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_ClientHelloResponse__Descriptor,
                new string[] { "AuthSucceeded", });
        // Positions 16 and 17 map to EndpointHelloRequest and EndpointHelloResponse. Both use the
        // same two-name list, EndpointId then Endpoints, yet each keeps its own descriptor and
        // table.
        internal__static_com_ibm_ws_xs_xio_protobuf_EndpointHelloRequest__Descriptor = Descriptor.MessageTypes[16];
        internal__static_com_ibm_ws_xs_xio_protobuf_EndpointHelloRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EndpointHelloRequest, global::com.ibm.ws.xs.xio.protobuf.EndpointHelloRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_EndpointHelloRequest__Descriptor,
                new string[] { "EndpointId", "Endpoints", });
        internal__static_com_ibm_ws_xs_xio_protobuf_EndpointHelloResponse__Descriptor = Descriptor.MessageTypes[17];
        internal__static_com_ibm_ws_xs_xio_protobuf_EndpointHelloResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EndpointHelloResponse, global::com.ibm.ws.xs.xio.protobuf.EndpointHelloResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_EndpointHelloResponse__Descriptor,
                new string[] { "EndpointId", "Endpoints", });
        // Position 18 maps to EndpointLookupRequest, with the single name EndpointId.
        internal__static_com_ibm_ws_xs_xio_protobuf_EndpointLookupRequest__Descriptor = Descriptor.MessageTypes[18];
        internal__static_com_ibm_ws_xs_xio_protobuf_EndpointLookupRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EndpointLookupRequest, global::com.ibm.ws.xs.xio.protobuf.EndpointLookupRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_EndpointLookupRequest__Descriptor,
                new string[] { "EndpointId", });
        // Position 19 maps to EndpointLookupResponse, with the single name EndpointLists.
        internal__static_com_ibm_ws_xs_xio_protobuf_EndpointLookupResponse__Descriptor = Descriptor.MessageTypes[19];
        internal__static_com_ibm_ws_xs_xio_protobuf_EndpointLookupResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EndpointLookupResponse, global::com.ibm.ws.xs.xio.protobuf.EndpointLookupResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_EndpointLookupResponse__Descriptor,
                new string[] { "EndpointLists", });
        // Position 20 maps to EmptyMessage. The empty name array is correct only while the
        // descriptor has no fields. Adding a field to the schema would require adding a name here.
        internal__static_com_ibm_ws_xs_xio_protobuf_EmptyMessage__Descriptor = Descriptor.MessageTypes[20];
        internal__static_com_ibm_ws_xs_xio_protobuf_EmptyMessage__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EmptyMessage, global::com.ibm.ws.xs.xio.protobuf.EmptyMessage.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_EmptyMessage__Descriptor,
                new string[] { });
        // Position 21 maps to Header, with three names: MessageType, ChunkSizes and RequestId.
        // These are in the same relative order as the matching names in XIOMessageHdr's table.
        internal__static_com_ibm_ws_xs_xio_protobuf_Header__Descriptor = Descriptor.MessageTypes[21];
        internal__static_com_ibm_ws_xs_xio_protobuf_Header__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.Header, global::com.ibm.ws.xs.xio.protobuf.Header.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_Header__Descriptor,
                new string[] { "MessageType", "ChunkSizes", "RequestId", });
        // Position 22 maps to ForceJavaCore. Like EmptyMessage, it is given an empty name array,
        // so its table exposes no accessors.
        internal__static_com_ibm_ws_xs_xio_protobuf_ForceJavaCore__Descriptor = Descriptor.MessageTypes[22];
        internal__static_com_ibm_ws_xs_xio_protobuf_ForceJavaCore__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ForceJavaCore, global::com.ibm.ws.xs.xio.protobuf.ForceJavaCore.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_ForceJavaCore__Descriptor,
                new string[] { });
        // Position 23 maps to ClientSecurityContextMessage, with seven names from
        // IvCredentialAuthenType to CredentialSerializedDescriptor.
        internal__static_com_ibm_ws_xs_xio_protobuf_ClientSecurityContextMessage__Descriptor = Descriptor.MessageTypes[23];
        internal__static_com_ibm_ws_xs_xio_protobuf_ClientSecurityContextMessage__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ClientSecurityContextMessage, global::com.ibm.ws.xs.xio.protobuf.ClientSecurityContextMessage.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_ClientSecurityContextMessage__Descriptor,
                new string[] { "IvCredentialAuthenType", "IvCcAuthenType", "IvSecurityEnabled", "IvSSOEnabled", "IvCredential", "IvSSOToken", "CredentialSerializedDescriptor", });
        // Position 24 is the highest index read here, so the decoded schema must declare at least
        // 25 message types. A shorter list would make this lookup throw and abort the static
        // constructor.
        internal__static_com_ibm_ws_xs_xio_protobuf_SessionSecurityContextMessage__Descriptor = Descriptor.MessageTypes[24];
        // SessionSecurityContextMessage's three names repeat the last three names of
        // ClientSecurityContextMessage, but this table is bound to its own class and descriptor.
        internal__static_com_ibm_ws_xs_xio_protobuf_SessionSecurityContextMessage__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.SessionSecurityContextMessage, global::com.ibm.ws.xs.xio.protobuf.SessionSecurityContextMessage.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_SessionSecurityContextMessage__Descriptor,
                new string[] { "IvCredential", "IvSSOToken", "CredentialSerializedDescriptor", });
        // Returning null supplies no extension registry. This is consistent with
        // RegisterAllExtensions, which registers nothing.
        return null;
      };
      // Builds the FileDescriptor from the decoded bytes and passes an empty dependency array, so
      // the build has no other file descriptors to resolve references against. The runtime invokes
      // the assigner before this call returns, which is why every static field is set by the time
      // the constructor ends.
      pbd::FileDescriptor.InternalBuildGeneratedFileFrom(descriptorData,
          new pbd::FileDescriptor[] {
          }, assigner);
    }
    #endregion
    
  }
}

#endregion Designer generated code
