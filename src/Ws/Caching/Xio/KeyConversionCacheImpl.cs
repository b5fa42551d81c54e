using System;
using System.Collections.Generic;

using Google.ProtocolBuffers;

using IBM.Ws.Caching;
using IBM.Ws.Caching.Logging;

using com.ibm.veltanor.objectgrid;

namespace IBM.Ws.Caching.Xio {

    /**
     * The whole point of this caching code is to avoid the serialization and 
     * hash computation costs of a key.
     * 
     * We ASSUME Key objects are immutable as sending a key sends a reference to
     * the key object and has the potential to leave the key in an inconsistent
     * state if there were two threads using the same Key object.  Of course, at
     * that point, you'd have a data integrity problem anyway.
     * 
     * It's a little more complex for byte[] keys serialized with XDF.  The cache
     * utilizes the hashCode of the key with hashing of SerializedKey
     * overridden to redirect to the assocated Key instance.  This keeps the
     * hashing to a minimum.
     * 
     * XDF key objects are not allowed to be mutated as we keep a DataGridKey 
     * structure around unless the client explicitly tells us it's okay to remove
     * that key object from out key/value cache.  In this case, all the underlying
     * physical resources can be reused.  This is a slight improvement over Key 
     * and CachedKeyImpl as verifying the mutability was much simpler in those cases.
     */
    internal class KeyConversionCacheImpl : KeyConversion
    {

        /** Maps SerializedKey -> POJO and serves to izes the cache */
        private Dictionary<SerializedEntry, Object> sKeyToPojo = new Dictionary<SerializedEntry, Object>();
        /** Maps POJO -> SerializedKey and is observable */
        private Dictionary<Object, SerializedKey> pojoToSKey = new Dictionary<Object, SerializedKey>();

        private KeyConfig config;
    
        public KeyConversionCacheImpl(KeyConfig config) {
            this.config = config;
        }

        public void clear() {
            int size = sKeyToPojo.Count;
            if (size > 0) {
                if (size > 35) {
                    sKeyToPojo = new Dictionary<SerializedEntry, Object>();
                } else {
                    sKeyToPojo.Clear();
                }
            }
            size = pojoToSKey.Count;
            if (size > 0) {
                if (size > 35) {
                    pojoToSKey = new Dictionary<Object, SerializedKey>();
                } else {
                    pojoToSKey.Clear();
                }
            }
        }
    
        /** Maps SerializedKey -> POJO and the POJO -> SerializedKey */
        internal void cacheIt(SerializedKey kba, Object pojo) {
            pojoToSKey[pojo] = kba;
            sKeyToPojo[kba] = pojo;
        }

        /**
         * The returned value is valid as input into DataObjectContext methods
         * as a Key object rather than throwing FeatureNotAvailableException.
         * 
         * @param ctx /used for serialization/deserialization
         * @param keyIn to be converted to a SerializedKey
         * @return the cached SerializedKey for keyIn, or a new one if not present
         */
        public Object getInternalKey(DataObjectContext ctx, Object keyIn) {
            if (keyIn == null) {
                return null;
            }
            if(config.getKeyType() != KeyType.BYTES) {
                return keyIn;
            }
            if (keyIn is Key) {
                return keyIn;
            }
            SerializedKey ret = null;
            pojoToSKey.TryGetValue(keyIn, out ret);
            if (ret != null) {
                return ret;
            }
            ret = KeyConversionSimple.convertPOJOToKey(ctx, keyIn);
            cacheIt(ret, keyIn);
            return ret;
        }

        /**
         * Only used for response messages which are never cached
         * 
         * @param ctx
         * @param data
         * @return Object
         */
        internal Object getExternalKey(DataObjectContext ctx, byte[] data) {
            return KeyConversionSimple.convertKeyBytesToPOJO<Object>(ctx, data);
        }
    }
}
