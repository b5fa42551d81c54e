namespace IBM.Ws.Caching.Xio
{
    /// <summary>Describes the attributes of a map's values.</summary>
    internal interface ValueDataDescriptor : DataDescriptor
    {
    }
}
