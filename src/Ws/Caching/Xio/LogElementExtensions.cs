namespace IBM.Ws.Caching.Xio
{
    /// <summary>A log element as the transaction log hands it out.</summary>
    internal interface LogElementExtensions : LogElement
    {
    }
}
