namespace IBM.Ws.Caching.Xio
{
    /// <summary>A key held in its serialized form.</summary>
    internal interface SerializedKey : DataObjectKey, SerializedEntryExtensions, Key
    {
    }
}
