namespace IBM.Ws.Caching.Xio
{
    /// <summary>The request event types the client core message handler sends to a container.</summary>
    internal static class MessageType
    {
        public const int GET_CONTAINER = SystemEventTypeCatalog.GET_REQUEST_EVENT;
        public const int READ_WRITE_CONTAINER = SystemEventTypeCatalog.READWRITE_REQUEST_EVENT;
        public const int DYNAMICMAP_CONTAINER = SystemEventTypeCatalog.DYNAMIC_MAP_CREATION_REQUEST_EVENT;
        public const int COMMAND = SystemEventTypeCatalog.COMMAND;
    }
}
