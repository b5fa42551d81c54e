namespace IBM.Ws.Caching.Xio
{
    /// <summary>Values of ObjectGridImpl.getObjectGridType().</summary>
    internal static class ObjectGridType
    {
        public const int CLIENT = ObjectGridConstants.CLIENT;
        /// <summary>The grid of a container server; never the type of a grid in this client.</summary>
        public const int CORE = 3;
    }

    /// <summary>Owners of a serialization domain (ObjectGridImpl.getDomainForOwner).</summary>
    internal static class ContainerStartMode
    {
        public const short STATELESS = 0;
    }
}
