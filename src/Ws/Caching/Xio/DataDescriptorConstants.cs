namespace IBM.Ws.Caching.Xio
{	
	/// <summary>
    /// The DataDescriptorConstants contains the definitions and serializers for the DataDescriptor.
    /// </summary>

	internal class DataDescriptorConstants
	{
		/// <summary>
		/// The default separator between the parts of a field path is ".".
		/// </summary>
		public const string DEFAULT_PATHSEPARATOR = ".";
	}
}
