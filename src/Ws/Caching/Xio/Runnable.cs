
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    ///  In the Java world, this is a java.lang.Runnable.  Within .NET, we don't have that Interface.
    ///  So this needs to exist.
    /// </summary>
    internal interface Runnable
    {
        /// <summary>
        /// Takes no arguments and returns nothing, so any state the work needs must be held by the
        /// implementing object.
        /// </summary>
        void run();
    }
}
