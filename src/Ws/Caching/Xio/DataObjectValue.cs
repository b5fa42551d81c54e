namespace IBM.Ws.Caching.Xio
{
    /// <summary>A value that can give back its object.</summary>
    internal interface DataObjectValue : DataObjectEntry
    {
    }
}
