namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Helper class for use with @{link MapDataDescriptor}
    /// </summary>
    internal class MapDataDescriptorConstants
    {
        /// <summary>
        /// Addressable key name is key
        /// </summary>
        public const string DEFAULT_ADDRESSABLEKEYNAME = "key";

    }

}
