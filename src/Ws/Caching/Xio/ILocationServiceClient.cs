namespace IBM.Ws.Caching.Xio
{
    /// <summary>A client of one catalog server's location service.</summary>
    internal interface ILocationServiceClient : ILocationService, Remotable
    {
    }
}
