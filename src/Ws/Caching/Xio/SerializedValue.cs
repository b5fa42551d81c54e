namespace IBM.Ws.Caching.Xio
{
    /// <summary>A value held in its serialized form.</summary>
    internal interface SerializedValue : SerializedEntryExtensions
    {
    }
}
