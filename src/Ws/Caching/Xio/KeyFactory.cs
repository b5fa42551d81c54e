namespace IBM.Ws.Caching.Xio
{
    /// <summary>A factory of the keys of one map.</summary>
    internal interface KeyFactory
    {
    }
}
