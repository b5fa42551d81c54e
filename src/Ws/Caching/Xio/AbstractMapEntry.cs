using System;
using System.Runtime.CompilerServices;
using System.Text;
using IBM.Ws.Caching;

namespace IBM.Ws.Caching.Xio
{
#pragma warning disable 419
    /// <summary>
    /// Entry whose state word holds the flags in the upper 16 bits and the lock state in the lower
    /// 16 bits. All methods that change state are synchronized on the instance.
    /// </summary>
    internal abstract class AbstractMapEntry : System.ICloneable
    {
        private const int WRITING = 0xffff;
        private const int NO_LOCK_HELD = 0;

        private const short KEY_TO_BYTES_FLAG = 0x0002;

        /// <summary>
        /// Flags are held in the upper 16 bits, the lock state in the lower 16 bits.
        /// </summary>
        protected int state;


        /// <summary>
        /// Unique object that defines this entry.  
        /// </summary>
        private Object ivKey;

        /// <summary>
        /// Hash code for the key
        /// </summary>
        protected int ivKeyHashCode;

        public abstract Object setValue(Object value);

        public abstract Object getValue();

        protected AbstractMapEntry(CacheEntryHelper initi, Object mapKey, bool setHashCode)
        {
            ivKey = mapKey;
            init(initi, mapKey, setHashCode);
        }

        /// <summary>
        /// Initializes the map entry.
        /// </summary>
        /// <param name="initi"></param>
        /// <param name="mapKey"></param>
        /// <param name="setHashCode"></param>
        protected void init(CacheEntryHelper initi, Object mapKey, bool setHashCode)
        {
            if (mapKey != null)
            {
                // For byte keys the entry is marked key-to-bytes. Equals then compares hash codes
                // first before the full key comparison.
                if ((initi != null) && initi.getKeyType().isBytes())//lazy serialize
                {
                    if (setHashCode) ivKeyHashCode = mapKey.GetHashCode();
                    markKeyToBytes();
                }
                else
                {
                    if (setHashCode) ivKeyHashCode = mapKey.GetHashCode();
                }
            }
            else
            {
                // A null key gets hash 0, and Equals on that entry would fail when it calls Equals
                // on the null key.
                ivKeyHashCode = 0;
            }
        }

        protected AbstractMapEntry(AbstractMapEntry del) // cloning
        {
            ivKey = del.ivKey;
            ivKeyHashCode = del.ivKeyHashCode;

            if (del.isKeyToBytes())
            {
                markKeyToBytes();
            }
        }

        /// <summary>
        /// Gets the key of this entry.
        /// </summary>
        /// <returns></returns>
        public virtual Object getKey()
        {
            return ivKey;
        }

        #region Object Overrides - Equals, HashCode and ToString
        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }

            AbstractMapEntry otherEntry = other as AbstractMapEntry;
            if (otherEntry == null)
            {
                return false;
            }

            if (isKeyToBytes())
            {
                if (ivKeyHashCode != otherEntry.ivKeyHashCode)
                {
                    return false;
                }
                else
                {
                    return ivKey.Equals(otherEntry.ivKey);
                }
            }
            else
            {
                return ivKey.Equals(otherEntry.ivKey);
            }
        }

        public override int GetHashCode()
        {
            return ivKeyHashCode;
        }
        #endregion

        #region Lock Methods
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int getLockState()
        {
            return state & WRITING;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void setLockState(int lockState)
        {
            // Replaces only the lower 16 bits and keeps the flags. lockState must fit in 16 bits,
            // or it will overwrite flag bits.
            state = (int)((uint)state & 0xFFFF0000) | lockState;
        }
        #endregion Lock Methods

        #region Flag Methods

        /// <summary>
        /// toString ABSTRACTMAPENTRY
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string result = base.ToString();
            StringBuilder buf = new StringBuilder("[Element: ").Append(ivKey).Append(":k-").Append(isKeyToBytes()).Append(":f-").Append(String.Format("{0:x4}", state)).Append(']');
            return result + buf.ToString();
        }

        #region Clone
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Clone ABSTRACTMAPENTRY
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual Object Clone()
        {
            try
            {
                // The clone keeps the key and flags but starts with no lock held.
                AbstractMapEntry clone = (AbstractMapEntry)MemberwiseClone();

                // we do not clone in backing map stuff..
                clone.state = (int)((uint)clone.state & 0xFFFF0000);


                return clone;
            }
            catch (InvalidOperationException e)
            {
                throw new InvalidOperationException("impossible exception", e);
            }
        }
        #endregion Clone

        /// <summary>
        /// setFlags ABSTRACTMAPENTRY
        /// </summary>
        /// <param name="mask"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected void setFlags(short mask)
        {
            state |= ((int)mask << 16);
        }

        /// <summary>
        /// unsetFlags
        /// </summary>
        /// <param name="mask"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected void unsetFlags(short mask)
        {
            int newMask = mask << 16;
            // Setting the bits and then XOR-ing them clears exactly the masked bits and leaves the
            // rest unchanged.
            state = (state | newMask) ^ newMask;
        }

        /// <summary>
        /// getFlags
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected short getFlags()
        {
            return (short)((uint)state >> 16);
        }

        /// <summary>
        /// getThenSetFlag
        /// </summary>
        /// <param name="mask"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected bool getThenSetFlag(short mask, bool newValue) // returns previous value
        {
            int flag = mask << 16;
            bool retVal = ((state & flag) != 0);
            if (newValue == true)
            {
                state |= flag; // set new flag to true
            }
            else
            {
                state = (state | flag) ^ flag; // set new flag to false
            }
            return retVal;
        }

        /// <summary>
        /// Sets the in-backing-map flag and clears bit 0x4 in the same locked step. That bit is the
        /// same one markFromLoader sets.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void markInBackingMap()
        {
            state |= (IN_BACKINGMAP_FLAG << 16);
            int mask = 0x4 << 16;   // Clear the PLAXT in progress flag... A no-op if no set.
            state = (state | mask) ^ mask;
        }

        /// <summary>
        /// NotInBackingMap ABSTRACTMAPENTRY
        /// </summary>
        public virtual void markNotInBackingMap()
        {
            unsetFlags(IN_BACKINGMAP_FLAG);	// 0000_0001
        }

        /// <summary>
        /// isInBackingMap ABSTRACTMAPENTRY
        /// </summary>
        /// <returns></returns>
        public virtual bool isInBackingMap()
        {
            return ((getFlags() & IN_BACKINGMAP_FLAG) != 0);
        }

        /// <summary>
        /// Mark key to bytes - state to key to bytes
        /// </summary>
        public void markKeyToBytes()
        {
            setFlags(KEY_TO_BYTES_FLAG);
        }

        /// <summary>
        /// isKeyToBytes ABSTRACTMAPENTRY
        /// </summary>
        /// <returns></returns>
        public bool isKeyToBytes()
        {
            return ((getFlags() & KEY_TO_BYTES_FLAG) != 0);
        }

        /// <summary>
        /// markFromLoader ABSTRACTMAPENTRY
        /// </summary>
        public virtual void markFromLoader()
        {
            setFlags(FROM_LOADER_FLAG);	// 0000_0100
        }

        /// <summary>
        /// isFromLoader ABSTRACTMAPENTRY
        /// </summary>
        /// <returns></returns>
        public virtual bool isFromLoader()
        {
            return ((getFlags() & FROM_LOADER_FLAG) != 0);
        }
        #endregion

        /// <summary>
        /// setKey ABSTRACTMAPENTRY
        /// </summary>
        /// <param name="k"></param>
        protected void setKey(Object k)
        {
            ivKey = k;
        }

        /// <summary>
        /// resetHashCode
        /// </summary>
        public void resetHashCode()
        {
            // Recomputes the hash only when one was already set, so entries created without a hash
            // code keep 0.
            if (ivKeyHashCode != 0) ivKeyHashCode = ivKey.GetHashCode();
        }

        protected virtual void reset()
        {
            ivKey = null;
            ivKeyHashCode = 0;
            state = 0;
        }

        /// <summary>
        /// returns true if entry had a dirty flag
        /// </summary>
        public bool markClientDirty()
        {
            return getThenSetFlag(CLIENT_DIRTY_FLAG, true);
        }

        public bool unmarkClientDirty()
        {
            return getThenSetFlag(CLIENT_DIRTY_FLAG, false);
        }

        public bool isClientDirty()
        {
            return ((getFlags() & CLIENT_DIRTY_FLAG) != 0);
        }

        const short IN_BACKINGMAP_FLAG = 0x0001;
        const short FROM_LOADER_FLAG = 0x0004;
        const short CLIENT_DIRTY_FLAG = 0x0008;
    }//class
#pragma warning restore 419
}//namespace
