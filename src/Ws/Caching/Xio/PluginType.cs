namespace IBM.Ws.Caching.Xio
{
    /// <summary>The kind of a plug-in; instances are the constants of PluginTypeImpl.</summary>
    internal interface PluginType
    {
    }
}
