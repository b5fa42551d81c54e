using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal static class CopyModeUtil
    {
        /// <summary>
        /// Turns a backing map configuration copy-mode code (BackingMapConfigurationConstants,
        /// 31..36) into the CopyMode; any other code, such as -1 for unset, gives the default
        /// COPY_ON_READ_AND_COMMIT.
        /// </summary>
        public static CopyMode CreateCopyModeFromBackingMapCopyMode(int copyMode)
        {
            switch (copyMode)
            {
                case BackingMapConfigurationConstants.COPY_ON_READ: return CopyMode.COPY_ON_READ;
                case BackingMapConfigurationConstants.COPY_ON_WRITE: return CopyMode.COPY_ON_WRITE;
                case BackingMapConfigurationConstants.NO_COPY: return CopyMode.NO_COPY;
                case BackingMapConfigurationConstants.COPY_TO_BYTES: return CopyMode.COPY_TO_BYTES;
                case BackingMapConfigurationConstants.COPY_TO_BYTES_RAW: return CopyMode.COPY_TO_BYTES_RAW;
                default: return CopyMode.COPY_ON_READ_AND_COMMIT;
            }
        }
    }
}
