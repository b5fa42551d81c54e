namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This class contains all the version numbers used to serialize our objects.  All
    /// serialization versions will need to be checked and alter the appropriate fields
    /// and their serializer classes appropriately. :
    /// 
    /// Version cheat sheet:
    /// 
    /// VERSION_601             = 0,
    /// VERSION_61              = 1,
    /// VERSION_6101            = 2,
    /// VERSION_6102FIX2        = 3, 
    /// VERSION_6103            = 6,
    /// VERSION_6104            = 10,
    /// VERSION_6105            = 15,
    /// VERSION_6105FIX3        = 17, 
    /// VERSION_70              = 20,
    /// VERSION_71              = 25,
    /// VERSION_71FIX2          = 26,
    /// VERSION_7102FIX1        = 27,
    /// VERSION_711             = 35,
    /// VERSION_85              = 39, 
    /// VERSION_8502            = 40,
    /// VERSION_8502_UPSERTFIX  = 42,
    /// VERSION_8503_EPOCHFIX   = 44,
    /// VERSION_86              = 48,
    /// VERSION_8601_WORKIDFIX  = 49,
    /// VERSION_8602            = 54,
    /// VERSION_8603            = 55
    /// 
    /// </summary>
    internal class VersionConstants
    {
        /// <summary>
        /// Values only ever increase from one version to the next, so two versions can be compared
        /// with less-than or greater-than; the gaps between numbers are part of the format.
        /// </summary>
        internal const byte VERSION_601              = 0;
        internal const byte VERSION_61               = 1;
        internal const byte VERSION_6101             = 2;
        internal const byte VERSION_6102FIX2         = 3;
        internal const byte VERSION_6103             = 6;
        internal const byte VERSION_6104             = 10;
        internal const byte VERSION_6105             = 15;
        internal const byte VERSION_6105FIX3         = 17;
        internal const byte VERSION_70               = 20;
        internal const byte VERSION_71               = 25;
        internal const byte VERSION_71FIX2           = 26;
        internal const byte VERSION_7102FIX1         = 27;
        internal const byte VERSION_711              = 35;
        internal const byte VERSION_85               = 39;
        internal const byte VERSION_8502             = 40;
        internal const byte VERSION_8502_UPSERTFIX   = 42;
        internal const byte VERSION_8503_EPOCHFIX    = 44;
        internal const byte VERSION_86               = 48;
        internal const byte VERSION_8601_WORKIDFIX   = 49;        
        internal const byte VERSION_8602             = 54;
        internal const byte VERSION_8603             = 55;
        /// <summary>
        /// Version written by this client; it must stay equal to the newest constant above.
        /// </summary>
        internal const byte CURRENT_VERSION          = VERSION_8603;
    }
}
