/*
 * Part of a static class that exposes a protocol-buffer file descriptor and an
 * extension-registration hook, which leaves any registry passed to it unchanged.
 */
using pb = global::Google.ProtocolBuffers;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace com.ibm.ws.xs.xio.protobuf {
  #region Designer generated code

  public static partial class Catalog {
    /// <summary>
    /// The empty body registers no extensions.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    public static pbd::FileDescriptor Descriptor {
      get { return descriptor; }
    }
  }

  #endregion Designer generated code
}
