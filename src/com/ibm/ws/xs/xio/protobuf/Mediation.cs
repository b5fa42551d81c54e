/*
 * Holds the protocol buffer file descriptor for fourteen mediation message types, plus each type's
 * message descriptor and field accessor table that the message classes read for reflection-style
 * field access. The first use of the class runs the static constructor, which decodes an embedded
 * Base64 descriptor and hands it, with four dependency descriptors, to the protobuf library. A
 * callback then fills every static field from the built result. The Descriptor property and all
 * internal fields stay null until that callback has run, and every read of them relies on the
 * runtime running the static constructor once before any member access.
 */
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;

namespace com.ibm.ws.xs.xio.protobuf {
  /// <summary>
  /// Tells the debugger to step over this class's members instead of stopping inside them.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("ProtoGen", "2.4.1.473")]
  public static class Mediation {
    #region Static variables
    /// <summary>
    /// Each message type gets a pair: its MessageDescriptor and a FieldAccessorTable that binds
    /// that descriptor's fields to the message and builder classes. Both are assigned only inside
    /// the assigner callback in the static constructor. The index used there, from 0 for
    /// MediationInfoData through 13 for JCacheMapMMRData, decides which descriptor each pair
    /// receives.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_MediationInfoData__Descriptor;
    /// <summary>
    /// The table is typed on both the message and its Builder, so its accessors serve built
    /// messages and mutable builders alike.
    /// </summary>
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.MediationInfoData, global::com.ibm.ws.xs.xio.protobuf.MediationInfoData.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_MediationInfoData__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_BindInfoMessageTuple__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.BindInfoMessageTuple, global::com.ibm.ws.xs.xio.protobuf.BindInfoMessageTuple.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_BindInfoMessageTuple__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_ExchangeRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ExchangeRequest, global::com.ibm.ws.xs.xio.protobuf.ExchangeRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_ExchangeRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_ExchangeResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ExchangeResponse, global::com.ibm.ws.xs.xio.protobuf.ExchangeResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_ExchangeResponse__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_DismissLinkRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.DismissLinkRequest, global::com.ibm.ws.xs.xio.protobuf.DismissLinkRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_DismissLinkRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_DismissLinkResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.DismissLinkResponse, global::com.ibm.ws.xs.xio.protobuf.DismissLinkResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_DismissLinkResponse__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_EstablishLinkRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EstablishLinkRequest, global::com.ibm.ws.xs.xio.protobuf.EstablishLinkRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_EstablishLinkRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_EstablishLinkResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EstablishLinkResponse, global::com.ibm.ws.xs.xio.protobuf.EstablishLinkResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_EstablishLinkResponse__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsRequest, global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsResponse, global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsResponse__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsWithGridsRequest__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsWithGridsRequest, global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsWithGridsRequest.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsWithGridsRequest__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsWithGridsResponse__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsWithGridsResponse, global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsWithGridsResponse.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsWithGridsResponse__FieldAccessorTable;
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_GetAllLinkedDomains__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.GetAllLinkedDomains, global::com.ibm.ws.xs.xio.protobuf.GetAllLinkedDomains.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_GetAllLinkedDomains__FieldAccessorTable;
    /// <summary>
    /// Last pair, which must receive the descriptor at index 13, the final entry of MessageTypes.
    /// Adding a message type means adding a pair here and an index in the callback, in the same
    /// order.
    /// </summary>
    internal static pbd::MessageDescriptor internal__static_com_ibm_ws_xs_xio_protobuf_JCacheMapMMRData__Descriptor;
    internal static pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.JCacheMapMMRData, global::com.ibm.ws.xs.xio.protobuf.JCacheMapMMRData.Builder> internal__static_com_ibm_ws_xs_xio_protobuf_JCacheMapMMRData__FieldAccessorTable;
    #endregion
    #region Descriptor
    /// <summary>
    /// Reading this property forces the static constructor to finish first, so callers get the
    /// fully built descriptor rather than null.
    /// </summary>
    public static pbd::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Backing field, set as the very first step of the assigner callback; other code reaches the
    /// root descriptor through the property above.
    /// </summary>
    private static pbd::FileDescriptor descriptor;
    /// <summary>
    /// The body is empty, so the registry passed in is left exactly as it was and nothing is added
    /// for this file.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    /// <summary>
    /// Runs once per application domain, guarded by the runtime, before the first access to any
    /// member of Mediation. If decoding or building throws, the exception surfaces as a
    /// TypeInitializationException. Every later access to the class then fails the same way, so a
    /// failure here disables the whole class, not just one call.
    /// </summary>
    static Mediation() {
      // The string holds the serialized descriptor of the file, split into concatenated literals.
      // It is only decoded to raw bytes here; the protobuf library parses it below. Its contents
      // must stay consistent with the indices and name lists in the callback. An invalid Base64
      // character makes FromBase64String throw a FormatException.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          "Cg9tZWRpYXRpb24ucHJvdG8SGmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmGgl4" +
          "aW8ucHJvdG8aFGNvbW1vbi1ydW50aW1lLnByb3RvGg1jYXRhbG9nLnByb3RvGhFj" +
          "bGllbnQtaW5mby5wcm90byKMAwoRTWVkaWF0aW9uSW5mb0RhdGESEwoLZG9tYWlu" +
          "X25hbWUYASABKAgSGAoQZG9tYWluX25hbWVfZGF0YRgCIAEoCRINCgVlcG9jaBgD" +
          "IAEoCBISCgplcG9jaF9kYXRhGAQgASgDEhIKCmVuZF9wb2ludHMYBSABKAgSFwoP" +
          "ZW5kX3BvaW50c19kYXRhGAYgASgJEhAKCG1hcF9zZXRzGAcgASgIEhUKDW1hcF9z" +
          "ZXRzX2RhdGEYCCABKAwSEgoKcGFydGl0aW9ucxgJIAEoCBIXCg9wYXJ0aXRpb25z" +
          "X2RhdGEYCiABKAwSDwoHZGlzbWlzcxgLIAEoCBJOChRiaW5kSW5mb01lc3NhZ2VU" +
          "dXBsZRgMIAMoCzIwLmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmLkJpbmRJbmZv" +
          "TWVzc2FnZVR1cGxlEkEKC2pjYWNoZV9kYXRhGA0gASgLMiwuY29tLmlibS53cy54" +
          "cy54aW8ucHJvdG9idWYuSkNhY2hlTWFwTU1SRGF0YSJpChRCaW5kSW5mb01lc3Nh" +
          "Z2VUdXBsZRISCgpib3VuZF9uYW1lGAEgASgJEj0KCGJpbmRJbmZvGAIgASgLMisu" +
          "Y29tLmlibS53cy54cy54aW8ucHJvdG9idWYuQmluZEluZm9NZXNzYWdlImcKD0V4" +
          "Y2hhbmdlUmVxdWVzdBITCgtkb21haW5fbmFtZRgBIAEoCRI/CghleGNoYW5nZRgC" +
          "IAEoCzItLmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmLk1lZGlhdGlvbkluZm9E" +
          "YXRhIlMKEEV4Y2hhbmdlUmVzcG9uc2USPwoIZXhjaGFuZ2UYAiABKAsyLS5jb20u" +
          "aWJtLndzLnhzLnhpby5wcm90b2J1Zi5NZWRpYXRpb25JbmZvRGF0YSI4ChJEaXNt" +
          "aXNzTGlua1JlcXVlc3QSEwoLZG9tYWluX25hbWUYASABKAkSDQoFZm9yY2UYAiAB" +
          "KAgiIwoTRGlzbWlzc0xpbmtSZXNwb25zZRIMCgRkYXRhGAEgASgMIj8KFEVzdGFi" +
          "bGlzaExpbmtSZXF1ZXN0EhMKC2RvbWFpbl9uYW1lGAEgASgJEhIKCmVuZF9wb2lu" +
          "dHMYAiABKAkiJQoVRXN0YWJsaXNoTGlua1Jlc3BvbnNlEgwKBGRhdGEYASABKAwi" +
          "GQoXR2V0TGlua2VkRG9tYWluc1JlcXVlc3QiKAoYR2V0TGlua2VkRG9tYWluc1Jl" +
          "c3BvbnNlEgwKBGRhdGEYASABKAwiIgogR2V0TGlua2VkRG9tYWluc1dpdGhHcmlk" +
          "c1JlcXVlc3QiMQohR2V0TGlua2VkRG9tYWluc1dpdGhHcmlkc1Jlc3BvbnNlEgwK" +
          "BGRhdGEYASABKAwiIwoTR2V0QWxsTGlua2VkRG9tYWlucxIMCgRkYXRhGAEgASgM" +
          "IqICChBKQ2FjaGVNYXBNTVJEYXRhEhMKC2RvbWFpbl9uYW1lGAEgASgJEkYKEGNy" +
          "ZWF0ZU1hcFJlcXVlc3QYAiABKAsyLC5jb20uaWJtLndzLnhzLnhpby5wcm90b2J1" +
          "Zi5DcmVhdGVNYXBSZXF1ZXN0EkgKDXJlc3BvbnNlX2NvZGUYAyABKA4yMS5jb20u" +
          "aWJtLndzLnhzLnhpby5wcm90b2J1Zi5DcmVhdGVNYXBSZXNwb25zZUNvZGUSFQoN" +
          "b3B0aW9uYWxfdGV4dBgEIAMoCRIOCgZjcmVhdGUYBSABKAgSEAoIbWFwX25hbWUY" +
          "BiABKAkSGAoQb2JqZWN0X2dyaWRfbmFtZRgHIAEoCRIUCgxtYXBfc2V0X25hbWUY" +
          "CCABKAkqaAoVQ3JlYXRlTWFwUmVzcG9uc2VDb2RlEhQKEFJFUVVFU1RfQUNDRVBU" +
          "RUQQABIWChJNQVBfRVhJU1RTX01BVENIRVMQARIXChNNQVBfRVhJU1RTX01JU01B" +
          "VENIEAISCAoETk9PUBADQjEKGmNvbS5pYm0ud3MueHMueGlvLnByb3RvYnVmQhFN" +
          "ZWRpYXRpb25NZXNzYWdlc0gB");
      // The library calls this delegate after building the FileDescriptor from the bytes and
      // dependencies, passing in the finished root. Static state is filled here rather than
      // directly in the constructor because the descriptor only exists once the build completes.
      pbd::FileDescriptor.InternalDescriptorAssigner assigner = delegate(pbd::FileDescriptor root) {
        // Must stay first: every following line reads Descriptor, which returns this field. Moving
        // this assignment down would make MessageTypes be read from null and throw.
        descriptor = root;
        // MessageTypes lists the top-level messages in the order the serialized file declares
        // them, so index 0 must be the message MediationInfoData represents. A wrong index would
        // pair a class with another message's fields.
        internal__static_com_ibm_ws_xs_xio_protobuf_MediationInfoData__Descriptor = Descriptor.MessageTypes[0];
        // The names are property names on the message and builder classes, matched to the
        // descriptor's fields by position. The array therefore needs exactly one entry per field,
        // in field order: here 13 entries, from DomainName to JcacheData.
        internal__static_com_ibm_ws_xs_xio_protobuf_MediationInfoData__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.MediationInfoData, global::com.ibm.ws.xs.xio.protobuf.MediationInfoData.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_MediationInfoData__Descriptor,
                new string[] { "DomainName", "DomainNameData", "Epoch", "EpochData", "EndPoints", "EndPointsData", "MapSets", "MapSetsData", "Partitions", "PartitionsData", "Dismiss", "BindInfoMessageTuple", "JcacheData", });
        // Two names for two fields, BoundName first and then BindInfo, under the same positional
        // rule as above.
        internal__static_com_ibm_ws_xs_xio_protobuf_BindInfoMessageTuple__Descriptor = Descriptor.MessageTypes[1];
        internal__static_com_ibm_ws_xs_xio_protobuf_BindInfoMessageTuple__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.BindInfoMessageTuple, global::com.ibm.ws.xs.xio.protobuf.BindInfoMessageTuple.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_BindInfoMessageTuple__Descriptor,
                new string[] { "BoundName", "BindInfo", });
        // Indices rise by one per message type, and each step pairs the next descriptor with its
        // class. Inserting a message in the serialized data would shift every later index.
        internal__static_com_ibm_ws_xs_xio_protobuf_ExchangeRequest__Descriptor = Descriptor.MessageTypes[2];
        internal__static_com_ibm_ws_xs_xio_protobuf_ExchangeRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ExchangeRequest, global::com.ibm.ws.xs.xio.protobuf.ExchangeRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_ExchangeRequest__Descriptor,
                new string[] { "DomainName", "Exchange", });
        // This response has only the Exchange field, so its name list has a single entry.
        internal__static_com_ibm_ws_xs_xio_protobuf_ExchangeResponse__Descriptor = Descriptor.MessageTypes[3];
        internal__static_com_ibm_ws_xs_xio_protobuf_ExchangeResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.ExchangeResponse, global::com.ibm.ws.xs.xio.protobuf.ExchangeResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_ExchangeResponse__Descriptor,
                new string[] { "Exchange", });
        // DomainName then Force: the order of the names, not their spelling alone, decides which
        // descriptor field each accessor serves.
        internal__static_com_ibm_ws_xs_xio_protobuf_DismissLinkRequest__Descriptor = Descriptor.MessageTypes[4];
        internal__static_com_ibm_ws_xs_xio_protobuf_DismissLinkRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.DismissLinkRequest, global::com.ibm.ws.xs.xio.protobuf.DismissLinkRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_DismissLinkRequest__Descriptor,
                new string[] { "DomainName", "Force", });
        // The responses at indices 5, 7, 9, 11 and 12 each expose one field named Data, so each
        // gets a one-entry list.
        internal__static_com_ibm_ws_xs_xio_protobuf_DismissLinkResponse__Descriptor = Descriptor.MessageTypes[5];
        internal__static_com_ibm_ws_xs_xio_protobuf_DismissLinkResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.DismissLinkResponse, global::com.ibm.ws.xs.xio.protobuf.DismissLinkResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_DismissLinkResponse__Descriptor,
                new string[] { "Data", });
        internal__static_com_ibm_ws_xs_xio_protobuf_EstablishLinkRequest__Descriptor = Descriptor.MessageTypes[6];
        internal__static_com_ibm_ws_xs_xio_protobuf_EstablishLinkRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EstablishLinkRequest, global::com.ibm.ws.xs.xio.protobuf.EstablishLinkRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_EstablishLinkRequest__Descriptor,
                new string[] { "DomainName", "EndPoints", });
        internal__static_com_ibm_ws_xs_xio_protobuf_EstablishLinkResponse__Descriptor = Descriptor.MessageTypes[7];
        internal__static_com_ibm_ws_xs_xio_protobuf_EstablishLinkResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.EstablishLinkResponse, global::com.ibm.ws.xs.xio.protobuf.EstablishLinkResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_EstablishLinkResponse__Descriptor,
                new string[] { "Data", });
        // An empty name array fits a message with no fields. The table is still built so that
        // reflection over this type behaves like it does for the others.
        internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsRequest__Descriptor = Descriptor.MessageTypes[8];
        internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsRequest, global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsRequest__Descriptor,
                new string[] { });
        internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsResponse__Descriptor = Descriptor.MessageTypes[9];
        internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsResponse, global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsResponse__Descriptor,
                new string[] { "Data", });
        // Also empty, for the same reason as the request at index 8.
        internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsWithGridsRequest__Descriptor = Descriptor.MessageTypes[10];
        internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsWithGridsRequest__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsWithGridsRequest, global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsWithGridsRequest.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsWithGridsRequest__Descriptor,
                new string[] { });
        internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsWithGridsResponse__Descriptor = Descriptor.MessageTypes[11];
        internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsWithGridsResponse__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsWithGridsResponse, global::com.ibm.ws.xs.xio.protobuf.GetLinkedDomainsWithGridsResponse.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_GetLinkedDomainsWithGridsResponse__Descriptor,
                new string[] { "Data", });
        internal__static_com_ibm_ws_xs_xio_protobuf_GetAllLinkedDomains__Descriptor = Descriptor.MessageTypes[12];
        internal__static_com_ibm_ws_xs_xio_protobuf_GetAllLinkedDomains__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.GetAllLinkedDomains, global::com.ibm.ws.xs.xio.protobuf.GetAllLinkedDomains.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_GetAllLinkedDomains__Descriptor,
                new string[] { "Data", });
        // Index 13 is the last message type. Its table lists 8 names, which must match that
        // message's 8 fields in order: for example, ResponseCode sits at position 3 and MapSetName
        // at position 8.
        internal__static_com_ibm_ws_xs_xio_protobuf_JCacheMapMMRData__Descriptor = Descriptor.MessageTypes[13];
        internal__static_com_ibm_ws_xs_xio_protobuf_JCacheMapMMRData__FieldAccessorTable = 
            new pb::FieldAccess.FieldAccessorTable<global::com.ibm.ws.xs.xio.protobuf.JCacheMapMMRData, global::com.ibm.ws.xs.xio.protobuf.JCacheMapMMRData.Builder>(internal__static_com_ibm_ws_xs_xio_protobuf_JCacheMapMMRData__Descriptor,
                new string[] { "DomainName", "CreateMapRequest", "ResponseCode", "OptionalText", "Create", "MapName", "ObjectGridName", "MapSetName", });
        // Returning null gives the library no extension registry to apply after the assignment.
        return null;
      };
      // Builds the descriptor from the decoded bytes and then invokes the assigner with the
      // result. Reading each dependency's Descriptor property runs that class's static constructor
      // first, so those four files are built before this one and cross-file type references in
      // these messages can be resolved. The array must list the files this one depends on, in the
      // order the serialized data names them.
      pbd::FileDescriptor.InternalBuildGeneratedFileFrom(descriptorData, 
          new pbd::FileDescriptor[] {
            global::com.ibm.ws.xs.xio.protobuf.Xio.Descriptor, 
            global::com.ibm.ws.xs.xio.protobuf.Commonruntime.Descriptor, 
            global::com.ibm.ws.xs.xio.protobuf.Catalog.Descriptor, 
            global::com.ibm.ws.xs.xio.protobuf.Clientinfo.Descriptor, 
          }, assigner);
    }
    #endregion
    
  }
}
