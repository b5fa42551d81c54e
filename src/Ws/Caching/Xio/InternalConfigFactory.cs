using System;
using System.Security;
using Microsoft.Win32;
using com.ibm.veltanor.objectgrid;
using com.ibm.veltanor.objectgrid.security;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This is an interface class for accessing internal Logging.Xio classes
    /// that the public ObjectGrid API can't directly provide. This file includes
    /// shim code to provide the direct exposure that internal classes need,
    /// and provides the interface (class InternalConfigFactory) for accessing it.
    /// </summary>
    internal class InternalConfigFactory
    {
        /// <summary>
        /// Create a new IBackingMapConfiguration. This allows for setting the internalOnly flag
        /// to true for when the map isn't an internal usage.
        /// </summary>
        /// <param name="backingMapConfigName">The name of the BackingMapConfiguration to create.</param>
        /// <param name="internalOnly">flag to indicate whether the BackingMapConfiguration is used for internal purpose only.</param>
        /// <returns>the new IBackingMapConfiguration</returns>
        public static IBackingMapConfiguration createBackingMapConfiguration(String backingMapConfigName, bool internalOnly)
        {
            // Construction is delegated to BackingMapConfigurationImpl, so callers get the
            // interface type and do not depend on the implementation class.
            return new BackingMapConfigurationImpl(backingMapConfigName, internalOnly);
        }
    }
}
