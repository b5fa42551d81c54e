using IBM.Ws.Caching.Utils;
using System;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    /// <seealso cref="NearCacheEntry"/>
    /// <seealso cref="NearCacheLockManager.acquireLock(Object, long)">
    /// NearCacheLookupTable.acquireLock</seealso>
    internal class LockResult
    {
        /// <summary>
        /// Note that null values can be stored. Therefore this class is needed to 
        /// differentiate between non-existing value and null value. 
        /// </summary>
        public enum ExistenceState
        {
            /// <summary>
            /// Entry does not exist.
            /// </summary>
            DOES_NOT_EXIST = 0,
            /// <summary>
            /// The entry exists, but there is no value associated with the 
            /// entry.
            /// </summary>
            EXISTS_NO_VALUE = 1,
            /// <summary>
            /// The value exists.
            /// </summary>
            EXISTS_WITH_VALUE = 2
        }

        /// <summary>
        /// The list is indexed by the ExistenceState numbers 0, 1 and 2, so this order must follow
        /// the enum values.
        /// </summary>
        internal static readonly IList<IExistenceState> stateRef = new List<LockResult.IExistenceState>(3) { new DoesNotExist(), new ExistsNoValue(), new ExistsWithValue() };

        /// <summary>
        /// We'd like to have zero-call on commmon paths (e.g. near-cache not enabled).
        /// Key does not exists and no change to near-cache.
        /// </summary>
        internal static readonly LockResult NO_NEAR_CACHE_EXISTS = new LockResult(LockResult.ExistenceState.EXISTS_NO_VALUE, null);
        internal static readonly LockResult NO_NEAR_CACHE_NOT_EXIST = new LockResult(LockResult.ExistenceState.DOES_NOT_EXIST, null);
        public readonly ExistenceState State;

        /// <summary>
        /// Existence of the value, e.g. whether the key exists in cache, if so whether the cache has no value (possible in near-cache). 
        /// </summary>
        /// <value>
        /// Nullable.
        /// </value>
        public readonly IExistenceState Exists;

        /// <summary>
        /// Cached value if the near cache is enabled and the entry is/becomes available since last update. 
        /// When this method returns null value, it means the key does not exist in hashtable.
        /// @see SystemCacheEntry.getValue()
        /// </summary>
        /// <value>
        /// Nullable.
        /// </value>
        internal readonly SystemCacheEntry cacheEntry;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="cacheEntry">nullable</param>
        internal LockResult(ExistenceState state, SystemCacheEntry cacheEntry)
        {
            this.State = state;
            // The enum value is used as an index into stateRef, so an undefined value throws
            // ArgumentOutOfRangeException.
            this.Exists = stateRef[(int)state];
            this.cacheEntry = cacheEntry;
        }

        public interface IExistenceState
        {
            bool exists();
        }

        public class DoesNotExist : IExistenceState
        {
            public bool exists()
            {
                return false;
            }
        }

        public class ExistsNoValue : IExistenceState
        {
            public bool exists()
            {
                // Exists with and without a value both answer true. Only State tells them apart.
                return true;
            }
        }

        public class ExistsWithValue : IExistenceState
        {
            public bool exists()
            {
                return true;
            }
        }
    }
}
