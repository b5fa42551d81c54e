using System;
using System.Collections;

namespace IBM.Ws.Caching.Xio
{
    internal abstract class CacheEntryImpl : SystemCacheEntry
    {
        /// <summary>
        /// Revision Owner is zero-based. When setting revision, use member variable instead of method since subclasses 
        /// might override it. 
        /// </summary>
        private short revisionOwner = -1;

        /// <summary>
        /// Revision number is maintained on the serving (or owning server side). Client MUST store the mostRecentRevision, 
        /// which includes the revisionOwner and revisionNumber, received from any server to make valid future invalidations.
        /// </summary>
        private long revisionNumber = -1;

        /// <summary>
        /// Last access time in milliseconds. 
        /// </summary>
        private long lastAccessTime;

        protected Object value;

        protected CacheEntryImpl(CacheEntryHelper init, Object key, Object value, bool setHashCode)
            : base(init, key, setHashCode)
        {
            this.value = value;
        }


        public override Object setValue(Object v)
        {
            Object oldValue = value;
            value = v;
            return oldValue;
        }

        public override Object getCommittedValue()
        {
            return getValue();
        }


        public override object getValue()
        {
            return value;
        }

        public override long getTTL()
        {
            return 0;
        }

        /// 
        /// <exception cref="NotSupportedException"> always.</exception>
        /// <deprecated/>
        public int setTTL(int ttl)
        {
            throw new NotSupportedException("This method should not be called from this implementation");
        }

        /// <seealso cref="CacheEntry.getLastAccessTime()"/>
        public override long getLastAccessTime()
        {
            return lastAccessTime;
        }

        /// <seealso cref="CacheEntry.getLastAccessTime()"/>
        public override void setLastAccessTime(long lastAccessTime)
        {
            this.lastAccessTime = lastAccessTime;
        }

        /// <summary>
        /// Two entries are equal when their keys and their committed values are equal.
        /// </summary>
        public override bool Equals(Object o)
        {
            if (!(o is SystemCacheEntry))
            {
                return false;
            }
            // The type check above admits any SystemCacheEntry, and every SystemCacheEntry is a
            // CacheEntry, so this cast cannot fail.
            return Equals((CacheEntry)o);
        }

        public bool Equals(CacheEntry e)
        {
            Object thisKey = this.getKey();
            Object eKey = e.getKey();
            // Keys match when both are null, the same reference, or equal by Equals; only then are
            // the committed values compared under the same rule.
            if (thisKey == eKey || (thisKey != null && thisKey.Equals(eKey)))
            {
                Object thisValue = this.getCommittedValue();
                Object eValue = e.getCommittedValue();

                if (thisValue == eValue || (thisValue != null && thisValue.Equals(eValue)))
                {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // The hash uses only the key, while Equals also compares values. Entries with the same
            // key and different values still share a hash, which keeps the Equals/GetHashCode
            // contract.
            return ivKeyHashCode;
        }

        public override Object Clone()
        {
            return base.Clone();
        }

        public override SystemCacheEntry cloneEntry()
        {
            return (SystemCacheEntry)Clone();
        }

        /// <exception cref="NotSupportedException"> always.</exception>
        public IDictionary getShadowValues()
        {
            throw new NotSupportedException("This method should not be called from this implementation");
        }

        /// <exception cref="NotSupportedException"> always.</exception>
        public void setShadowValues(IDictionary values)
        {
            throw new NotSupportedException("This method should not be called from this implementation");
        }


        public short getRevisionOwner()
        {
            return revisionOwner;
        }

        public void setRevisionOwner(short owner)
        {
            revisionOwner = owner;
        }

        public long getRevisionNumber()
        {
            return revisionNumber;
        }

        public void setRevisionNumber(long number)
        {
            revisionNumber = number;
        }


        /// <summary>
        /// For debug purpose only. 
        /// </summary>
        public override String ToString()
        {
            return new System.Text.StringBuilder(base.ToString()).Append(":o").Append(revisionOwner.ToString()).Append(":r").Append(revisionNumber.ToString())
                    .Append("@RuntimeHelpers.GetHashCode").Append(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this)).ToString();
        }

        /// <summary>
        /// Puts the entry back to the same state as a new one: no value, access time zero, and
        /// revision owner and number back at the -1 "not set" marker used by the field
        /// initialisers.
        /// </summary>
        protected override void reset()
        {
            base.reset();
            value = null;
            lastAccessTime = 0;
            // Uses the fields directly, not the setters, as the revision field comment asks, so an
            // override in a subclass cannot change what reset does.
            revisionNumber = -1;
            revisionOwner = -1;
        }

        //------------------ SystemCacheEntry implements ------------------//
        public override SystemCacheEntry getExternalCacheEntry(BackingMap map)
        {
            // This entry type does no transforming, so the external view is the entry itself and
            // the map argument is ignored.
            return this;
        }

        public override byte getType()
        {
            return 4;
        }


        /// <summary>
        /// Note a client-entry is a non-transfomering cache entry, meaning the cached value is the actual data object that is managed by 
        /// the user application (map.setObject'd). 
        /// </summary>
        public override bool isClientEntry()
        {
            return false;
        }
    }
}
