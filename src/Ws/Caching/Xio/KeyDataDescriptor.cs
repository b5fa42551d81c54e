namespace IBM.Ws.Caching.Xio
{
    /// <summary>Describes the attributes of a map's keys.</summary>
    internal interface KeyDataDescriptor : DataDescriptor
    {
    }
}
