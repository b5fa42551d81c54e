namespace IBM.Ws.Caching.Xio
{
    class LogSequenceExtensionConstants
    {
        /** System Class Descriptor Map Const */
	    public const int SYSTEM_CLASS_DESCRIPTOR_MAP_TYPE = 1;
    }
}
