using System;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// SerializationInfoCacheConstants for .Net clients
    /// </summary>
    internal abstract class SerializationInfoCacheConstants
    {

        /// <summary>
        /// No epoch.
        /// </summary>
        public const Int64 NO_EPOCH = -1;

        /// <summary>
        /// Map services is initializing.
        /// </summary>
        public const Int64 INITIALIZING_EPOCH = -2;
    }
}
