using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Provides a reference to a read-only descriptor cache.
	/// </summary>
	internal interface ReadOnlyDescriptorCache
	{
		/// <summary>
		/// Looks up a descriptor by its id key rather than by class.
		/// </summary>
		XDFDescriptor getDescriptorFromID(XDFDescriptorKey id);

		/// <summary>
		/// Retrieves a data descriptor from the cache based on the given class name.
		/// </summary>
		XDFDescriptor getDescriptor(String className);

		/// <summary>
		/// Retrieves a data descriptor from the cache based on the given class.
		/// </summary>
		XDFDescriptor getDescriptor(Type clazz);
	}
}
