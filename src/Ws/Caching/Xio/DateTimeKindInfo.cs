namespace IBM.Ws.Caching.Xio
{
    /// <summary>DateTime kinds as written in the XDF DateTime format (the xdf DateKind codes).</summary>
    internal enum DateTimeKindInfo
    {
        Utc = 0,
        Unspecified = 1,
        Local = 2,
    }
}
