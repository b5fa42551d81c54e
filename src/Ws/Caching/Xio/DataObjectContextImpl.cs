/*
 * Bundles what serialization needs for one map: the system map, a byte buffer manager, optional
 * key and value factories, and a context id derived from the map and grid names. The constructor
 * creates the factories and passes this context to them; a factory is null when its flag is false,
 * so callers of getKeyFactory and getValueFactory have to handle null. manageSerializedEntry hands
 * this context to an entry through applyContext.
 */
using System;
using System.Text;

namespace IBM.Ws.Caching.Xio {
    sealed class DataObjectContextImpl : DataObjectContextExtensions, DataObjectContext
    {
        private readonly SystemMap smap;
        private readonly DataObjectKeyFactory keyFactory;
        private readonly DataObjectValueFactory valueFactory;
        private readonly IBM.Ws.Caching.Utils.XsByteBufferManager bufMgr;
        private readonly int ctxId;

        public DataObjectContextImpl(SystemMap smap, IBM.Ws.Caching.Utils.XsByteBufferManager bufMgr, bool useKeySerializer, bool useValueSerializer)
        {
            this.smap = smap;
            this.bufMgr = bufMgr;
            // Computed once, before the factories are created; a null map yields 0.
            this.ctxId = calculateCtxId(smap);
            if (useKeySerializer)
            {
                // The factory receives this context while the constructor is still running; smap,
                // bufMgr and ctxId are already assigned at that point.
                keyFactory = new DataObjectKeyFactoryImpl(this);
            }
            else
            {
                keyFactory = null;
            }

            if (useValueSerializer)
            {
                valueFactory = new DataObjectValueFactoryImpl(this);
            }
            else
            {
                valueFactory = null;
            }
        }

        public IBM.Ws.Caching.Utils.XsByteBufferManager getByteBufferManager()
        {
            return bufMgr;
        }

        public IBM.Ws.Caching.Serializer.XsDataStreamManager getDataStreamManager()
        {
            return IBM.Ws.Caching.Serializer.XsDataStreamManagerImpl.instance;
        }

        public DataObjectKeyFactory getKeyFactory()
        {
            return keyFactory;
        }

        public DataObjectValueFactory getValueFactory()
        {
            return valueFactory;
        }

        public SystemMap getMap()
        {
            return smap;
        }

        public void manageSerializedEntry(SerializedEntry entry)
        {
            entry.applyContext(this);
        }

        public SerializerAccessor getSerializerAccessor()
        {
            return smap.getSerializerAccessor();
        }

        public int getContextId()
        {
            return ctxId;
        }

        /// <summary>
        /// Hashes the map name and then the grid name with the 31-multiplier pattern starting at 1.
        /// With both names null the result is 31 * (31 * 1 + 0) + 0 = 961, so the value depends
        /// only on the two names' String.GetHashCode results.
        /// </summary>
        private static int calculateCtxId(SystemMap smap)
        {
            if (smap == null)
            {
                return 0;
            }
            String mapName = smap.getName();
            String gridName = smap.getObjectGrid().getName();
            int result = 1;
            result = 31 * result + ((mapName == null) ? 0 : mapName.GetHashCode());
            result = 31 * result + ((gridName == null) ? 0 : gridName.GetHashCode());
            return result;
        }

        public override String ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("DataObjectContextImpl [map=");
            // Prints the backing map's name rather than smap.getName(), and guards a null map the
            // same way calculateCtxId does.
            builder.Append(smap == null ? "null" : smap.getBackingMap().getName());
            builder.Append(", ctxId=");
            builder.Append(ctxId);
            builder.Append("]");
            return builder.ToString();
        }
    }
}
