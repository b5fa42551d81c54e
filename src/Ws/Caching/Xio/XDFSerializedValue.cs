namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Bundles an object with its serialized bytes and descriptor.
	/// </summary>
	internal interface XDFSerializedValue
	{
		object getObject();

		/**
		 * NOTE: This value should only be used for input parameters, and should not be
		 *  retained or manipulated.  The input is shared across objects to reduce garbage.
		 */
		byte[] getSerializedBytes();

		byte[] getSerializedDescriptor();

		bool wasDescriptorUpdated();
	}
}
