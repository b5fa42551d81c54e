using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Minimal cache entry that holds only a key and a value. It has no committed/uncommitted split
    /// and no TTL, access-time, revision or principal tracking; setters for those throw
    /// InvalidOperationException, and getters return 0, -1 or throw.
    /// </summary>
    internal abstract class PseudoEntry : SystemCacheEntry, ICloneable
    {
        protected Object value;

        /// <summary>
        /// Constructor implementation 
        /// </summary>
        /// <param name="map"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected PseudoEntry(SystemMap map, Object key, Object value)
            : base(map, key, true)
        {
            this.value = value;
        }

        /// <summary>
        /// setValue Method implementation
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public sealed override Object setValue(Object v)
        {
            Object result = value;
            value = v;
            return result;
        }

        /// <summary>
        /// getCommittedValue Method implementation
        /// </summary>
        /// <returns></returns>
        public sealed override Object getCommittedValue()
        {
            // No separate committed state exists, so the committed value is always the current
            // value.
            return getValue();
        }

        /// <summary>
        /// getValue Method implementation
        /// </summary>
        /// <returns></returns>
        public sealed override Object getValue()
        {
            return value;
        }

        /// <summary>
        /// getTTL Method implementation
        /// </summary>
        /// <returns></returns>
        public sealed override long getTTL()
        {
            return 0L;
        }

        /// <summary>
        /// setTTL Method implementation
        /// </summary>
        /// <param name="ttl"></param>
        /// <returns></returns>
        public int setTTL(int ttl)
        {
            throw new InvalidOperationException("This method should not be called from this implementation");
        }

        /// <summary>
        /// getLastAccessTime Method implementation
        /// </summary>
        /// <returns></returns>
        public sealed override long getLastAccessTime()
        {
            return 0L;
        }

        /// <summary>
        /// setLastAccessTime Method implementation
        /// </summary>
        /// <param name="lastAccessTime"></param>
        public sealed override void setLastAccessTime(long lastAccessTime)
        {
            throw new InvalidOperationException("This method should not be called from this implementation");
        }

        /// <summary>
        /// equals Method implementation
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public bool equals(Object o)
        {
            // Any argument that is not a SystemCacheEntry, including null, is reported as unequal.
            SystemCacheEntry e = o as SystemCacheEntry;
            if (e == null)
            {
                return false;
            }
            return equals(e);
        }

        /// <summary>
        /// equals Method implementation
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool equals(SystemCacheEntry e)
        {
            Object key = getKey();
            Object ekey = e.getKey();
            if (key == ekey || (key != null && key.Equals(ekey)))
            {
                Object value = getCommittedValue();
                Object evalue = e.getCommittedValue();
                if (value == evalue || (value != null && value.Equals(evalue)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// hashCode Method implementation
        /// </summary>
        /// <returns></returns>
        public int hashCode()
        {
            return ivKeyHashCode;
        }

        /// <summary>
        /// Clone Method implementation
        /// </summary>
        /// <returns></returns>
        public PseudoEntry clone()
        {
            // Returns the base class's copy cast to PseudoEntry, so the held value reference is
            // shared with the copy rather than duplicated.
            return (PseudoEntry)base.Clone();
        }

        public override SystemCacheEntry cloneEntry()
        {
            return clone();
        }

        /// <summary>
        /// setPrincipals Method implementation
        /// </summary>
        /// <param name="principals"></param>
        public void setPrincipals(HashSet<Object> principals)
        {
            throw new InvalidOperationException("This method should not be called from this implementation");
        }

        /// <summary>
        /// getPrincipals Method implementation
        /// </summary>
        /// <returns></returns>
        public HashSet<Object> getPrincipals()
        {
            throw new InvalidOperationException("This method should not be called from this implementation");
        }

        /// <summary>
        /// getShadowValues Method implementation
        /// </summary>
        /// <returns></returns>
        public IDictionary getShadowValues()
        {
            throw new InvalidOperationException("This method should not be called from this implementation");
        }

        /// <summary>
        /// setShadowValues Method implementation
        /// </summary>
        /// <param name="values"></param>
        public void setShadowValues(IDictionary values)
        {
            throw new InvalidOperationException("This method should not be called from this implementation");
        }

        /// <summary>
        /// getRevisionOwner Method implementation
        /// </summary>
        /// <returns></returns>
        public short getRevisionOwner()
        {
            return -1;
        }

        /// <summary>
        /// setRevisionOwner Method implementation
        /// </summary>
        /// <param name="owner"></param>
        public void setRevisionOwner(short owner)
        {
            throw new InvalidOperationException("This method should not be called from this implementation");
        }

        /// <summary>
        /// getRevisionNumber Method implementation
        /// </summary>
        /// <returns></returns>
        public long getRevisionNumber()
        {
            return -1L;
        }

        /// <summary>
        /// setRevisionNumber Method implementation
        /// </summary>
        /// <param name="number"></param>
        public void setRevisionNumber(long number)
        {
            throw new InvalidOperationException("This method should not be called from this implementation");
        }

        /// <summary>
        /// overheadInBytes Method implementation
        /// </summary>
        /// <returns></returns>
        public long overheadInBytes()
        {
            return 0L;
        }

        /// <summary>
        /// toString Method implementation
        /// </summary>
        /// <returns></returns>
        public string toString()
        {
            // Appends the identity hash, so two distinct entries that compare equal can still be
            // told apart in logs.
            return new StringBuilder()
                .Append(base.ToString())
                .Append("@System.identityHashCode")
                .Append(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this)).ToString();
        }

        /// <summary>
        /// reset Method implementation
        /// </summary>
        protected sealed override void reset()
        {
            // The base state is cleared before the held value, so the value is released once the
            // entry is reset.
            base.reset();
            this.value = null;
        }
    }
}
