using System;
using System.Text;
using IBM.VeltaNor.Caching;


using IBM.Ws.Caching.Logging;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// The DiffMapValue infrastructure class that holds delta's to be replicated.
    /// </summary>
    internal class DiffMapValue : LogElementExtensions, LogElement, ICloneable
    {
		/// <summary>
		/// Builds a delta from a request key and either a value object or its serialized bytes; the
		/// lock mode argument is not stored by this constructor.
		/// </summary>
		internal DiffMapValue(Object requestKey, SystemMap smap,int operationcode,SystemCacheEntry ce,object v,byte[]
							bytes,int ttl,int partition,byte lockMode)
		{
			if (logger.IsEntryEnabled)
			{
				logger.Entry("DiffMapValue <ctor>");
			}
			key = requestKey;
			operation = operationcode;
			// A fetch delta is flagged as loaded from the loader so it can be told apart from a
			// real change.
			setFlag(FLAG_fetchedFromLoader, (operation == OPERATION_FETCH));
			setFlag(FLAG_previousClientDirtyState, true);
			cacheEntry = ce;
			partitionId = partition;
			ivTimeToLive = ttl;
			
            if(logger.IsDebugEnabled)
            {
                // The key logged here comes from the cache entry, so a null ce fails inside this
                // debug branch before any later use.
                logger.Debug("DiffMapValue2= " + this + " for cacheEntry = " + cacheEntry + ", key = " + cacheEntry.getKey() + ", value=" + v + "" + notFoundString(v) + ", partitionId = " + partitionId+", ttl="+ivTimeToLive+", opCode="+operationcode+", bytes->"+bytes);
                if (v == LoaderConstants.KEY_NOT_FOUND || v == SystemCacheEntryConstants.NOT_SET)
	                {
                    if (bytes != null)
                    {
                        StringBuilder buffer = new StringBuilder();
                        buffer.Append(bytes);
                        logger.Debug("DiffMapValue2 initially key not found, bytes now set: bytes=" + buffer.ToString());
                    }
                }
            }
            this.smap = smap;
            // The backing map is cast directly from smap, so smap must be non-null and return a
            // BackingMap here.
            this.map = smap.getBackingMap();
            bool useValueSerializer = smap.useValueSerializer();
            setFlag(FLAG_useValueSerializer, useValueSerializer);
			
			// With a value serializer, only a NOT_SET value is rebuilt from bytes and the bytes
			// are not kept; without one, the bytes are kept beside the value so either form can be
			// returned later.
			if(useValueSerializer)
			{
				serializedValueFactory = (DataObjectValueFactoryExtensions)((smap.getValueFactory()));
				if (v == SystemCacheEntryConstants.NOT_SET)
				{
					if (bytes != null)
					{
						// The value factory turns the raw bytes into a serialized value object, so
						// updatedValueBytes stays null on this path.
						updatedValue = serializedValueFactory.createValue(bytes);
					}
					else
					{
						updatedValue = v;
					}
				}
				else
				{
					updatedValue = v;
				}
			}
			else
			{
				serializedValueFactory = null;
				updatedValueBytes = bytes;
				updatedValue = v;
			}
			if(logger.IsDebugEnabled)
			{
				logger.Debug("DiffMapValue= " + this + " updatedValue=" + updatedValue);
			}
			if (logger.IsExitEnabled)
			{
				logger.Exit("DiffMapValue <ctor>");
			}
		}
       
        /// <summary>
        /// Returns the string value of a loader not-found object
        /// </summary>
        /// <param name="v">the object which may be Loader.KEY_NOT_FOUND or SystemCacheEntry.NOT_SET</param>
        /// <returns>a string value of these constant values</returns>
        public static string notFoundString(object v)
        {
            if (v == LoaderConstants.KEY_NOT_FOUND)
            {
                return " (Loader.KEY_NOT_FOUND)";
            }
            else if (v == SystemCacheEntryConstants.NOT_SET)
            {
                return " (SystemCacheEntry.NOT_SET)";
            }
            return "";
        }

        /// <summary>
        /// DiffMapValue1 constructor which stores the delta passed in..
        /// </summary>
        /// <param name="operationcode">operation for this delta</param>
        /// <param name="pMap">pMap object which implements SystemMap interface.</param>
        /// <param name="ce">Cache entry associated with this delta.</param>
        /// <param name="v">Object associated with the delta.</param>
        /// <param name="isBytes">Flag indicating that above object is a serialization byte array.</param>
		public DiffMapValue(int operationcode, SystemMap pMap, SystemCacheEntry ce, Object v,bool isBytes)
		{
			operation = operationcode;
			cacheEntry = ce;
			key = ce.getKey();
			partitionId = 0;
			smap = pMap;
			map = (smap != null) ? (BackingMap)smap.getBackingMap() :null;
            // pMap is dereferenced here even though the line above checks it for null, so callers
            // must pass a non-null map.
            bool valueSerializer = pMap.useValueSerializer();
			setFlag(FLAG_useValueSerializer, valueSerializer);
			if(valueSerializer)
			{
				serializedValueFactory = (DataObjectValueFactoryExtensions)(pMap.getValueFactory());
			}
			else
			{
				serializedValueFactory = null;
			}
			// When isBytes is false, v is stored as the value whatever its type and no bytes are
			// kept.
			if(!isBytes)
			{
				updatedValue = v;
			}
			else if(valueSerializer)
			{
				if(logger.IsDebugEnabled)
				{
					logger.Debug("<init> value serializer");
				}
				// A null v with a value serializer leaves updatedValue at NOT_SET and
				// updatedValueBytes null.
				if(v != null)
				{
					if(v is Byte[])
					{
						SerializedValue sv = serializedValueFactory.createValue((byte[])v);
						updatedValue = sv;
					}
					else if(v is SerializedValue)
					{
						updatedValue = v;
					}
					else
					{
                        // Only byte arrays or SerializedValue objects are accepted as bytes when a
                        // value serializer is in use; the exception carries the rejected type
                        // name.
                        throw new GridException(v.GetType().FullName);
					}
				}
			}
			else
			{
				if(logger.IsDebugEnabled)
				{
					logger.Debug("<init> bytes");
				}
				// Without a value serializer, v must be a byte array or null, or this cast throws
				// InvalidCastException.
				updatedValueBytes = (Byte[])v;
			}
			if(logger.IsDebugEnabled)
			{
				logger.Debug("DiffMapValue1= " + this + " for cacheEntry = " + cacheEntry + ", key = " + cacheEntry.getKey() + ", value=" + v);
			}
		}
        /// <summary>
        /// Same as the constructor above but with a TTL; the long TTL is narrowed to int, so values
        /// beyond int range wrap.
        /// </summary>
        public DiffMapValue(int operationCode,SystemMap smap,SystemCacheEntry ce,object v, long ttl, bool isBytes)
        {
			operation = operationCode;
			cacheEntry = ce;
			key = ce.getKey();
            bool valueSerializer = smap.useValueSerializer();
			setFlag(FLAG_useValueSerializer, valueSerializer);
			if(valueSerializer)
			{
				serializedValueFactory = (DataObjectValueFactoryExtensions)(smap.getValueFactory());
			}
			else
			{
				serializedValueFactory = null;
			}
			if(!isBytes)
			{
				updatedValue = v;
			}
			else if(valueSerializer)
			{
				// Unlike the other constructor, a null v here falls through to the exception
				// branch and throws NullReferenceException on GetType.
				if(v is Byte[])
				{
                    SerializedValue sv = (SerializedValue)(serializedValueFactory.createValue((byte[])v));
					updatedValue = sv;
				}
				else if(v is SerializedValue)
				{
					updatedValue = v;
				}
				else
				{
                    throw new GridException(v.GetType().FullName);
				}
			}
			else
			{
				updatedValueBytes = (Byte[])v;
			}
			partitionId = 0;
			ivTimeToLive = (int)ttl;
			this.smap = smap;
			map = (smap != null) ? (BackingMap)smap.getBackingMap() : null;
        }

        /// <summary>
        /// The copy is shallow: the cache entry, value objects and byte array are shared with the
        /// original.
        /// </summary>
        public Object Clone()
        {
            return base.MemberwiseClone();
        }

        /// <summary>
        /// This method returns whether or not a modified DiffMapValue is a pending change.
        /// Returns true if the operation is an:
        /// <ul>
        /// <li> operation_insert</li>   
        /// <li> operation_update</li>
        /// <li> operation_delete</li>           
        /// <li> operation_upsert </li>
        /// </ul>
        /// Returns false otherwise.
        /// </summary>
        public Boolean isPending()
        {
            // Only the four uncommitted codes count as pending; markWritten moves each to its
            // committed code.
            return operation==OPERATION_INSERT_UNCOMMITTED
                    || operation==OPERATION_UPDATE_UNCOMMITTED
                    || operation==OPERATION_DELETE_UNCOMMITTED
                    || operation==OPERATION_UPSERT_UNCOMMITTED;
        }

        public Boolean isEvicted()
        {
            return operation == OPERATION_EVICT_GLOBAL || operation == OPERATION_EVICT_LOCAL;
        }

        public Boolean isEvictedGlobally()
        {
            return operation == OPERATION_EVICT_GLOBAL;
        }

        public Boolean isTouched()
        {
            return operation == OPERATION_TOUCH;
        }

        /// <summary>
        /// This method marks a modified DiffMapValue as having successfully been written
        /// to the downstream backing map (via the BackingMapLoaderProxy). DiffMapValues that
        /// have been marked as written and are flagged as clean can be conflated, reduced and removed
        /// from the log.
        /// </summary>
        public void markWritten()
        {
            // Each uncommitted code is one above its committed code, for example 4 becomes 3; any
            // other operation is left as is.
            switch (operation)
            {
                case OPERATION_INSERT_UNCOMMITTED:
                    operation = OPERATION_INSERT;
                    break;
                case OPERATION_UPDATE_UNCOMMITTED:
                    operation = OPERATION_UPDATE;
                    break;
                case OPERATION_DELETE_UNCOMMITTED:
                    operation = OPERATION_DELETE;
                    break;
                case OPERATION_UPSERT_UNCOMMITTED:
                    operation = OPERATION_UPSERT;
                    break;
                default:
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Attempting to mark a non-pending change as being written");
                    }
                    break;
            }
        }

        private Boolean isDeleted()
        {
            return operation == OPERATION_DELETE || operation == OPERATION_DELETE_UNCOMMITTED;
        }

        /// <summary>
        /// Indicates whether or not this entry data was fetched in a operation/transaction.
        /// If it has, the data is not modified and can be considered read-only. 
        /// The entry is in the log in case the application later modifies the entry
        /// </summary>
        /// <returns>Whether the operation resulted from a fetch</returns>
        public bool wasFetchedFromLoader()
        {
            return (flags & FLAG_fetchedFromLoader) != 0;
        }

        public bool throwExceptionForNonExistentTouch()
        {
            return (flags & FLAG_throwExceptionForTouch) != 0;
        }

        public object getCurrentValueRaw()
        {
            if(logger.IsDebugEnabled)
            {
                logger.Debug("getCurrentValueRaw updatedValue=" + updatedValue + " , updatedValueBytes=" + updatedValueBytes + "]");
            }
            // NOT_SET and KEY_NOT_FOUND are placeholders, so the raw bytes are returned instead,
            // which may themselves be null.
            if (updatedValue == null ||
                    SystemCacheEntryConstants.NOT_SET == updatedValue ||
                    LoaderConstants.KEY_NOT_FOUND == updatedValue)
            {
                return updatedValueBytes;
            }
            return updatedValue;
        }

        public bool getLockReturnValue()
        {
            // Deletes report no lock value and writes always report one; other operations fall
            // back to the locked-entry flag.
            if(operation == OPERATION_DELETE || operation == OPERATION_DELETE_UNCOMMITTED)
            {
                return false;
            }
            else if(operation == OPERATION_INSERT || operation == OPERATION_INSERT_UNCOMMITTED || 
                    operation == OPERATION_UPSERT || operation == OPERATION_UPSERT_UNCOMMITTED ||
                    operation == OPERATION_UPDATE || operation == OPERATION_UPDATE_UNCOMMITTED   )
            {
                return true;
            }
            else
            {
                return (flags & FLAG_lockedEntryExists) != 0;
            }
        }

        public object getCurrentValue()
        {
            return getCurrentValue(true);
        }

        public object getCurrentValue(bool external)
        {
            // The value is built lazily from the bytes on first read and then cached in
            // updatedValue.
            if (updatedValue == SystemCacheEntryConstants.NOT_SET)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("getCurrentValue this=" + this + " updatedValueBytes = " + updatedValueBytes + ", updatedValueBytes size = " +
                        ((updatedValueBytes == null) ? -1 : updatedValueBytes.Length));
                }
                if (updatedValueBytes == null)
                {
                    // The POJO value not set so we will not be constructing from the updatedValueBytes
                    updatedValue = null;
                }
                else
                {
                    // serializedValueFactory is null when no value serializer is used; the map
                    // then inflates the bytes itself.
                    updatedValue = ((flags & FLAG_useValueSerializer) != 0) ? serializedValueFactory.createValue(updatedValueBytes)
                        : smap.bytesToObject<object>(updatedValueBytes, CopyToBytesType.VALUE);
                }
            }
			else 
			{
				if(logger.IsDebugEnabled)
				{
					logger.Debug("getCurrentValue updateValue already set this=" + (this));
				}
			}
            // An external read may let the caller change the value, so the cached bytes are
            // dropped and re-serialized on the next getCurrentBytes. KEY_NOT_FOUND keeps its
            // bytes.
            if((external && (updatedValue != LoaderConstants.KEY_NOT_FOUND)) || ((flags & FLAG_ivForceReserializationForCopyToBytes) != 0))
            {
                updatedValueBytes = null;
				// For copy-to-bytes XDF maps, reading the object and resetting the buffer forces
				// the next serialization to reflect any change to the object.
				if(updatedValue != null && ((flags & FLAG_useValueSerializer) != 0) && smap.isCopyToBytesXDF() && ((flags & FLAG_ivForceReserializationForCopyToBytes) != 0))
				{
					ValueDataImpl vdi = (ValueDataImpl) updatedValue;
					vdi.getObject<object>();
					vdi.resetBuffer();
				}
                // The forced re-serialization request is consumed by one read.
                setFlag(FLAG_ivForceReserializationForCopyToBytes, false);
            }
            return updatedValue;
        }

        public object getCurrentBytes()
        {
            return getCurrentBytes(false);
        }

        public object getCurrentBytes(bool reSerialize)
        {
            if(logger.IsDebugEnabled)
            {
                logger.Debug("getCurrentBytes "+this+", updatedValueBytes->"+updatedValueBytes);
            }
			// No bytes are produced for placeholder values; the stored bytes, possibly null, are
			// returned.
			if(updatedValue != SystemCacheEntryConstants.NOT_SET && updatedValue != LoaderConstants.KEY_NOT_FOUND)
			{
				if(updatedValueBytes == null)
				{ // The serialized value is not set so we will not be constructing from the POJO
					if((flags & FLAG_useValueSerializer) != 0)
					{
						return getCurrentBytesSerialized(reSerialize);
					}
					else
					{
						if(logger.IsDebugEnabled)
						{
							logger.Debug("getCurrentBytes serializing");
						}
						// The serialized form is cached so repeated calls serialize once.
						updatedValueBytes = smap.objectToBytes(updatedValue, CopyToBytesType.VALUE);
					}
				}
				else
				{ // The serialized value is available, return it as is if we don't need to re-clone
					if(reSerialize)
					{
						if(logger.IsDebugEnabled)
						{
							logger.Debug("getCurrentBytes reserializing again if necessary");
						}
						if((flags & FLAG_useValueSerializer) != 0)
						{
							return getCurrentBytesSerialized(reSerialize);
						}
						else
						{
							// The map decides whether the existing bytes can be reused or must be
							// regenerated from the object.
							updatedValueBytes = smap.redoObjectToBytesIfNecessary(updatedValue, CopyToBytesType.VALUE, updatedValueBytes);
						}
					}
				}
			}
            return updatedValueBytes;
        }

        private object getCurrentBytesSerialized(bool reSerialize)
        {
            ValueDataImpl vbytes = (ValueDataImpl) updatedValue;
            if(vbytes == null)
            {
                return null;
            }
            // Call getObject so the deserialized bytes are cached at this level before serializing again
            if(reSerialize && smap.isCopyToBytesXDF())
            {
                vbytes.getObject<object>();
                vbytes.resetBuffer();
            }
			// The returned array is the value's own buffer, not a copy, so callers must not modify
			// it.
			updatedValueBytes = SerializedEntryUtils.getDirectUnsafeArray(vbytes);
            return updatedValueBytes;
        }

        /// <summary>
        /// The the current serialized byte array.
        /// </summary>
        /// <param name="value">the value to set, this object will be cloned</param>
        /// <param name="resetBytes">sets the byte array to null if, it will be re-serialized</param>
        public void setCurrentValue(object value, bool resetBytes)
        {
            updatedValue = value;
            if (resetBytes)
            {
                updatedValueBytes = null;
            }
        }

        /// <summary>
        /// This method is used to set the cache item's updated value as a byte array
        /// which was the result of a deserialization from a cache loader.  If it doesn't use the serialized value, the updatedValue is reset
        /// to NOT_SET, so that it will be re-deserialized.
        /// </summary>
        /// <param name="value">the value to set, this array will be cloned</param>
        /// <param name="resetPOJO">do not use the serialized value, just cache it for future serializations - deprecated, use the map/objectgrid/backingmap serialized values value instead</param>
		public void setCurrentBytes(Byte[] value,bool resetPOJO)
		{
			// With a value serializer the bytes are wrapped at once and not kept, so resetPOJO has
			// no effect on this path.
			if((flags & FLAG_useValueSerializer) != 0)
			{
				updatedValue = serializedValueFactory.createValue(value);
				updatedValueBytes = null;
			}
			else
			{
				updatedValueBytes = value;
				if(resetPOJO)
				{
					// Marking the value NOT_SET makes the next getCurrentValue rebuild it from
					// these bytes.
					updatedValue = SystemCacheEntryConstants.NOT_SET;
				}
			}
		}

        /// <summary>
        /// Returns the type of operation this represents (inert/update/delete) from the perspective of the transaction.
        /// </summary>
        /// <returns>a string value of either "insert", "update", or "delete"</returns>
        public LogType getType()
        {
            // The operation code indexes logElementTypes directly, so it must lie between 0 and 14
            // or this throws IndexOutOfRangeException.
            return logElementTypes[operation];
        }

        public CacheEntry getCacheEntry()
        {
			// The external view is built once and cached until setRawCacheEntry replaces the
			// entry.
			if(externalCacheEntry == null)
			{
				externalCacheEntry = cacheEntry.getExternalCacheEntry(map);
			}
        	return externalCacheEntry;
        }

        public SystemCacheEntry getRawCacheEntry()
        {
            return cacheEntry;
        }

        public void setRawCacheEntry(SystemCacheEntry cacheEntry)
		{
			this.cacheEntry = cacheEntry;
			// The cached external entry belonged to the old entry and must be rebuilt.
			externalCacheEntry = null;
        }

        public int getOperation()
        {
            return operation;
        }
       
        public long getLastAccessTime()
        {
            return lastAccessTime;
        }

        /// <summary>
        /// This method is used to retrieve the time to live value.
        /// </summary>
        /// <returns>ttl</returns>
        public int getTTL()
        {
            return ivTimeToLive;
        }

        /// <summary>
        /// This method is used to set the timeToLive value.
        /// </summary>
        public void setTTL(int ttl)
        {
            this.ivTimeToLive = ttl;
        }

        /// <summary>
        /// Get eviction type (if any).
        /// 
        /// The eviction type returned can be:
        /// <ul>
        /// <li> LogElement.EVICT_UDPATE</li>
        /// <li> LogElement.EVICT_INSERT</li>
        /// <li> LogElement.EVICT_DELETE</li>
        /// <li>LogElement.EVICT_NONE</li>
        /// </ul>
        /// </summary>
        public LogType getUndoType()
        {
            if(ivUndoOperation == EVICT_TYPE_UPDATE)
            {
                return LogElementConstants.UPDATE;
            }
            if(ivUndoOperation == EVICT_TYPE_INSERT)
            {
                return LogElementConstants.INSERT;
            }
            if(ivUndoOperation == EVICT_TYPE_DELETE)
            {
                return LogElementConstants.DELETE;
            }
            return LogElementConstants.UNDO_NOT_NEEDED;
        }

        public void setUndoOperationAndRawBeforeImage(int undoOperationCode, object beforeData, bool isCacheEntry)
        {
            ivUndoOperation = undoOperationCode;
            ivRawBeforeImage = beforeData;
            ivBeforeImage = SystemCacheEntryConstants.NOT_SET;
            // The epoch is recorded only for client entries; others use -1.
            this.ivBeforeEpoch = cacheEntry.isClientEntry() ? ((ClientCacheEntry)cacheEntry).getGridMDEpoch() : -1;
            setFlag(FLAG_ivBeforeImageIsCacheEntry, isCacheEntry);
            if (logger.IsDebugEnabled)
            {
                logger.Debug("setUndoOperationAndRawBeforeImage" + this);
            }
        }

        public long getBeforeEpoch()
        {
            return ivBeforeEpoch;
        }

        public bool isBeforeImageCacheEntry()
        {
            return (flags & FLAG_ivBeforeImageIsCacheEntry) != 0;
        }

        public object getRawBeforeImage()
        {
            return ivRawBeforeImage;
        }

        /// <summary>
        /// Returns the POJO version of the before image. This is only needed when undoing an operation
        /// </summary>
        public object getBeforeImage()
        {
            // The before image is built lazily; when the raw image is a cache entry, nothing is
            // assigned, so NOT_SET is returned.
            if (ivBeforeImage == SystemCacheEntryConstants.NOT_SET)
            {
                if ((flags & FLAG_ivBeforeImageIsCacheEntry) == 0)
                { // Create the before image from the byte[] version
                    ivBeforeImage = serializedValueFactory.createValue((byte[])ivRawBeforeImage);
                }
                else
                {
                    SystemCacheEntry before = (SystemCacheEntry) ivRawBeforeImage;
                }
            }
            return ivBeforeImage;
        }

        public object getAfterImage()
        {
            // An undone insert has no after image, so null is returned.
            object savedAfterImage = (ivUndoOperation == EVICT_TYPE_INSERT) ? null : getCurrentValue();
            return savedAfterImage; // Only used for before image in compensation
        }

        /// <summary>
        /// Cleans this log element by clearing the updated value and resetting the operation
        /// <p>This clean is targeted towards reverting of the committed entries.
        /// This is to be called when the map has undone a log element of type UPDATE,
        /// DELETE, EVICT and UPSERT. </p>
        /// <p>The reverted entries mainly used in the case where the update/delete/evicted
        /// entries has to be reverted.</p>
        /// </summary>
        internal void clean(bool completeClean)
        {
            // Clears all undo state and the value so the element carries no data; the operation
            // code itself is left unchanged.
            setFlag(FLAG_ivVersionCheckRequired, false);
            ivUndoOperation = -1;
            ivRawBeforeImage = null;
            ivBeforeImage = SystemCacheEntryConstants.NOT_SET;
            ivBeforeEpoch = -1L;
            updatedValue = SystemCacheEntryConstants.NOT_SET;
            updatedValueBytes = null;
            if (completeClean)
            {
                setFlag(FLAG_fetchedFromLoader, false);
            }
        }

        /// <summary>
        /// Sets the operation in this log element. The set operation can be one of the following:
        /// <ul>
        /// <li><code>operation_insert</code></li>
        /// <li><code>operation_update</code></li>
        /// <li><code>operation_delete</code></li>
        /// <li><code>operation_upsert</code></li>
        /// <li><code>operation_get</code></li>
        /// <li><code>operation_touch</code></li>
        /// <li><code>operation_evict_global</code></li>
        /// <li><code>operation_evict_local</code></li>
        /// </ul>
        /// </summary>        
        public void setOperation(int operation)
        {
            this.operation = operation;
        }

        public int getBaseMapOperation()
        {
            return baseMapOperation;
        }

        public void setBaseMapOperation(int baseMapOperation)
        {
            this.baseMapOperation = baseMapOperation;
        }

        public void setOptimisticCollision(bool isRemote)
        {
            setFlag(FLAG_ivOptimisticCollision, true);
            setFlag(FLAG_ivRemoteCollision, isRemote);
        }

        public bool isOptimisticCollision()
        {
            return (flags & FLAG_ivOptimisticCollision) != 0;
        }

        public bool isRemoteOptimisticCollision()
        {
            return (flags & FLAG_ivRemoteCollision) != 0;
        }

        public bool isInitialVersionObject()
        {
            return (flags & FLAG_ivNewVersion) == 0;
        }

        public void resetInitialVersion()
        {
            this.setFlag(FLAG_ivNewVersion, true);
        }
        
        /// <summary>
        /// This method is used to upgrade a locking mode. The "compare-and-swap" style processing in
        /// this method assumes that the caller is synchronized over these calls.
        /// </summary>
        /// <param name="lockMode">
        /// can be 
        /// LOCK_MODE_NONE
        /// LOCK_MODE_PESSMISTIC_READ
        /// LOCK_MODE_PESSMISTIC_UPDATE
        /// LOCK_MODE_PESSMISTIC_UPDATE_AND_COMMIT
        /// </param>
        /// <returns>true if the lockMode was upgraded, false if a higher (or equivalent) locking strength was in place</returns>
        public bool upgradeLockMode(byte lockMode) 
        {
            // Lock modes are ordered by strength, so a larger byte value is a stronger lock; equal
            // or weaker requests change nothing.
            if (lockMode > ivLockMode)
            {
                ivLockMode = lockMode;
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method retrieves the lock mode.
        /// </summary>
        /// <returns>lock mode</returns>
        public byte getLockMode()
        {
            return ivLockMode;
        }

        /// <summary>
        /// This method provides a textual description of this commit artifact.
        /// </summary>
        /// <returns>Text describing this commit artifact.</returns>
        public override string ToString() 
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("DiffMapValue");
            buffer.Append("[operation->").Append(operation);
            buffer.Append(":cacheEntry->").Append(cacheEntry);
            buffer.Append(":updatedValue->").Append(updatedValue);
            buffer.Append(notFoundString(updatedValue));
            buffer.Append(":updatedValueBytes->").Append(updatedValueBytes);
            buffer.Append(":ivRawBeforeImage->").Append(ivRawBeforeImage);
            buffer.Append("]");
            return buffer.ToString();
        }

        /// <summary>
        /// Merges a newer log element into this map value
        /// </summary>
        public void merge(int opcode, int newOperation, DiffMapValue newLogElement)
        {
            // The operation code is replaced first because the clean decision at the end checks
            // the merged operation.
            setOperation(newOperation);

            switch (opcode)
            {
                case OPERATION_INSERT: // Do not replace the updated value if its an insert (e.g. keep the loaded value)
                    break;
                case OPERATION_EVICT_LOCAL: // Do not replace the updated value if its an evict local, we just keep what is there already
                    break;
                default:
                    // May need to set the updated value separately so the serialized form is not lost if we are no longer using the POJO form of the entry
                    updatedValue = newLogElement.updatedValue;
                    updatedValueBytes = newLogElement.updatedValueBytes;
                    cacheEntry = newLogElement.cacheEntry;
                    break;
            }
            lastAccessTime = Math.Max(lastAccessTime, newLogElement.lastAccessTime);
            // A TTL of -1 means not set. Example: old 30 and new -1 keeps 30; old -1 and new 60
            // gives 60.
            if (ivTimeToLive == -1 || newLogElement.ivTimeToLive != -1)
            { // If the old TTL is not set (-1) or the new one is set accept the new one, Otherwise keep the original ttl
                ivTimeToLive = newLogElement.ivTimeToLive;
            }
            
            // Global and Local clean meaning vary by operation type, which is why we differentiate here
            // Global evict means the item has been pulled from the cache and the backing loader
            // Local evict means the item has been pulled from the local cache only, the backingLoader still holds the item
            if (operation == OPERATION_EVICT_GLOBAL)
            {
                // Global evicts keep the fetched-from-loader flag, while deletes clear it as well.
                clean(false);
            }
            // Removes are clean after their txn is done
            else if(operation == OPERATION_DELETE || operation == OPERATION_DELETE_UNCOMMITTED)
            {
                clean(true);
            }
        }

        public void setPreviousClientDirtyState(bool previousClientDirtyState)
        {
            this.setFlag(FLAG_previousClientDirtyState, previousClientDirtyState);
        }

        public bool getPreviousClientDirtyState()
        {
            return (flags & FLAG_previousClientDirtyState) != 0;
        }

        public Object getRequestKey()
        {
            return key;
        }

        /// <summary>
        /// This is the deserialized pojo version of the key, calls to this method may cause the entry to be deserialized
        /// </summary>
        /// <returns>Object</returns>
        public Object getKey()
		{
			return getKey(true);
		}

        /// <summary>
        /// This is the deserialized pojo version of the key, calls to this method will cause the entry to be deserialized
        /// </summary>
        /// <param name="external">This is used to designate whether the key is being accessed externally (true), or internally (false)</param>
        /// <returns>Object</returns>
        public Object getKey(bool external)
		{
			return getKey(external, false);
		}

        /// <summary>
        /// This is the deserialized pojo version of the key, calls to this method will not cause the entry to be deserialized
        /// </summary>
        /// <param name="external">This is used to designate whether the key is being accessed externally (true), or internally (false)</param>
        /// <param name="reSerialize">This is used to designate whether the key needs to be re-serialized, since it has changed</param>
        /// <returns>Object</returns>
        public Object getKey(bool external, bool reSerialize)
		{
			Object returnKey = cacheEntry.getKey();

			// May need to re-serialize the key before giving it back
			if (reSerialize && smap.isCopyToBytesXDF() && returnKey != null && returnKey is KeyDataBytesImpl)
			{
				((KeyDataBytesImpl)returnKey).resetBytes();
				cacheEntry.resetHashCode();
			}
			return returnKey;
		}

        /// <summary>
        /// This is only used for invaldations, don't use it!!!
        /// </summary>
        /// <param name="committedValue">Object</param>
        public void setBeforeImage(Object committedValue)
        {
            ivBeforeImage = committedValue;
        }

        public Object getUpdatedValue()
        {
            return updatedValue;
        }

        // Operation codes held by a DiffMapValue
        private const int OPERATION_INSERT = 1;
        /// <summary>
        /// Each uncommitted code is its committed code plus one; markWritten and logElementTypes
        /// rely on this pairing.
        /// </summary>
        private const int OPERATION_INSERT_UNCOMMITTED = 2;
        private const int OPERATION_UPDATE = 3;
        private const int OPERATION_UPDATE_UNCOMMITTED = 4;
        private const int OPERATION_DELETE = 5;
        private const int OPERATION_DELETE_UNCOMMITTED = 6;
        private const int OPERATION_EVICT_LOCAL = 7;
        private const int OPERATION_EVICT_GLOBAL = 8;
        private const int OPERATION_FETCH = 10;
        private const int OPERATION_TOUCH = 11;
        private const int OPERATION_UPSERT = 13;
        private const int OPERATION_UPSERT_UNCOMMITTED = 14;

        // Undo operation codes
        private const int EVICT_TYPE_INSERT = 0;
        private const int EVICT_TYPE_UPDATE = 1;
        private const int EVICT_TYPE_DELETE = 2;

        // This is base on the DiffMapValue operation code (which should match the LogElementType value set),
        // which allows the map's values to be mapped to the LogElement types for peer replication
        private static LogType[] logElementTypes = new LogType[]{null, LogElementConstants.INSERT, LogElementConstants.INSERT, LogElementConstants.UPDATE, 
                                                  LogElementConstants.UPDATE, LogElementConstants.DELETE, LogElementConstants.DELETE, LogElementConstants.EVICT,
                                                  LogElementConstants.EVICT, LogElementConstants.FETCH , LogElementConstants.FETCH, LogElementConstants.TOUCH,
                                                  LogElementConstants.LOCK, LogElementConstants.UPSERT, LogElementConstants.UPSERT};

		public object key;
		internal SystemCacheEntry cacheEntry;
		private SystemCacheEntry externalCacheEntry;
		public int partitionId;
		public int operation;
		private int baseMapOperation;
		private byte[] updatedValueBytes;
		public long lastAccessTime;
		public Object updatedValue = SystemCacheEntryConstants.NOT_SET;
		private int ivTimeToLive = -1;
		private int ivUndoOperation = -1;
		private object ivRawBeforeImage = null;
		private object ivBeforeImage = SystemCacheEntryConstants.NOT_SET;
		private long ivBeforeEpoch = -1;
		internal byte ivLockMode;
		internal SystemMap smap= null;
		internal BackingMap map = null;
		private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "DiffMapValue");
		private DataObjectValueFactoryExtensions serializedValueFactory = null;
		internal int flags = 0;
		/// <summary>
		/// Each flag is a distinct power of two so several can share the flags field.
		/// </summary>
		internal static int FLAG_ivBeforeImageIsCacheEntry = 2;
		internal static int FLAG_ivOptimisticCollision = 4;
		internal static int FLAG_ivRemoteCollision = 8;
		internal static int FLAG_ivNewVersion = 32;
		internal static int FLAG_fetchedFromLoader = 64;
		internal static int FLAG_ivForceReserializationForCopyToBytes = 256;
		internal static int FLAG_useValueSerializer = 1024;
		internal static int FLAG_ivVersionCheckRequired = 2048;
		internal static int FLAG_getLockForTouch = 4096;
		internal static int FLAG_throwExceptionForTouch = 8192;
		internal static int FLAG_previousClientDirtyState = 16384;
		internal static int FLAG_lockedEntryExists = 32768;
		
		internal void setFlag(int flag,bool value)
		{
			// Sets or clears only the given bits, leaving all other flags unchanged.
			flags = value ? flags | flag : flags & ~flag;
		}
    }
}
