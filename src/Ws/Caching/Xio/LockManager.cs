using System;

using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using IBM.Ws.Caching.Xio;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Converts between the public LockMode values and the one-byte lock codes. The codes 0 to 3
    /// index LOCK_MODE_TO_SYMBOL, so the two must stay in the same order.
    /// </summary>
    class LockManager
    {

        private const String CLASS_NAME = "LockManager";

        /// <summary>
        /// This lock mode indicates that the entry is not locked.
        /// </summary>
        public const Byte LOCK_MODE_FREE = 0;

        /// <summary>
        /// This lock is the lock mode for a shared lock.  Generally this is paired with other instances of the
        /// same lock mode, and they are all allowed fully concurrent access.
        /// </summary>
        public const Byte LOCK_MODE_SLOCK = 1;

        /// <summary>
        /// This lock is the lock mode for an upgradable lock.  Generally this lock is paired with "free"
        /// lock objects, only one upgradable lock can exist on an entry.
        /// </summary>
        public const Byte LOCK_MODE_ULOCK = 2;

        /// <summary>
        /// This lock is the lock mode for an exclusive lock.  XLock's are generally paired with "free" lock objects,
        /// as the XLock is meant to exclude all other transactions for its locked entry.
        /// </summary>
        public const Byte LOCK_MODE_XLOCK = 3;

        /// <summary>
        /// These strings are presented below in order to be more human-readable.  They
        /// are presented in order and closely line up with the lock modes set above
        /// in very intentional ways.
        /// </summary>
        private static readonly String[] LOCK_MODE_TO_SYMBOL =
                                        { "F", // Free, not locked
                                          "S", // Share
                                          "U", // Upgradable
                                          "X"  // eXclusive
                                        };

        /// <summary>
        /// Any value other than Shared, Upgradable or Exclusive, including a value added later,
        /// maps to FREE instead of failing.
        /// </summary>
        public static Byte convertLockModeToByte(LockMode lockMode)
        {
            switch (lockMode)
            {
                case LockMode.Shared:
                    return LockManager.LOCK_MODE_SLOCK;
                case LockMode.Upgradable:
                    return LockManager.LOCK_MODE_ULOCK;
                case LockMode.Exclusive:
                    return LockManager.LOCK_MODE_XLOCK;
                default:
                    return LockManager.LOCK_MODE_FREE;
            }
        }

        /// <summary>
        /// FREE and any unknown byte both give null, so null stands for "no lock" as well as
        /// "unrecognized code". Converting a mode to a byte and back is lossless only for the three
        /// locking modes.
        /// </summary>
        public static LockMode? convertByteToLockMode(byte lockMode)
        {
            switch (lockMode)
            {
                case LockManager.LOCK_MODE_SLOCK:
                    return LockMode.Shared;
                case LockManager.LOCK_MODE_ULOCK:
                    return LockMode.Upgradable;
                case LockManager.LOCK_MODE_XLOCK:
                    return LockMode.Exclusive;
                default:
                    return null;
            }
        }
    }
}
