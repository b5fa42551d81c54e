using System;
using System.Collections;
using System.Collections.Generic;

using IBM.Ws.Caching.Utils;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// The changes of one map in one transaction. The elements are the DiffMap's own DiffMapValues,
    /// so MarkWritten on this sequence or on one derived from it shows in the DiffMap.
    /// </summary>
    internal sealed class LogSequenceImpl : LogSequence
    {
        /// <summary>Insert, update, delete, evict-global, touch and upsert not yet sent.</summary>
        private static readonly int[] sentOperations = { 2, 4, 6, 8, 11, 14 };

        /// <summary>What a null value serializes to with XDF.</summary>
        private static readonly byte[] xdfNull = { 0 };

        private readonly ObjectGridImpl objectGrid;
        private readonly string mapName;
        private readonly BackingMap map;
        private readonly DiffMapValue[] changes;
        private readonly bool localEntryExists;
        private bool rollingBack;
        private bool reSerialize;

        public LogSequenceImpl(ObjectGridImpl og, string mapName, BackingMap map, DiffMapValue[] changes,
            bool localEntryExists, bool hasFetchedFromLoader)
        {
            this.objectGrid = og;
            this.mapName = mapName;
            this.map = map;
            this.changes = changes ?? new DiffMapValue[0];
            this.localEntryExists = localEntryExists;
        }

        internal DiffMapValue[] Changes
        {
            get { return changes; }
        }

        internal int IvSize
        {
            get { return changes.Length; }
        }

        public DiffMapValue[] getChanges()
        {
            return changes;
        }

        public int size()
        {
            return changes.Length;
        }

        public string getMapName()
        {
            return mapName;
        }

        public string getObjectGridName()
        {
            return objectGrid.getName();
        }

        public DistributionMode getDistributionMode()
        {
            return DistributionMode.PUSH_CONDITIONAL;
        }

        public void setReSerialize(bool reSerialize)
        {
            this.reSerialize = reSerialize;
        }

        public void markAsRollingBack()
        {
            rollingBack = true;
        }

        public bool isRollback()
        {
            return rollingBack;
        }

        private static bool isSent(DiffMapValue dmv)
        {
            return Array.IndexOf(sentOperations, dmv.operation) >= 0;
        }

        /// <summary>
        /// Looks at the current operations, so changes that MarkWritten has already moved to their
        /// written codes no longer make the sequence dirty.
        /// </summary>
        public bool isDirty()
        {
            return localEntryExists && Array.Exists(changes, isSent);
        }

        public bool hasPendingWriteOperation()
        {
            return Array.Exists(changes, dmv => dmv.isPending() || dmv.isEvictedGlobally());
        }

        public void MarkWritten()
        {
            foreach (DiffMapValue dmv in changes)
            {
                dmv.markWritten();
            }
        }

        /// <summary>The changes the server has not been sent yet; reads, fetches and locks stay behind.</summary>
        public LogSequence GetClientCommitLogSequence()
        {
            DiffMapValue[] sent = Array.FindAll(changes, isSent);
            return new LogSequenceImpl(objectGrid, mapName, map, sent, sent.Length > 0, false);
        }

        public LogSequence GetClientFlushLogSequence()
        {
            return GetClientCommitLogSequence();
        }

        public LogSequence createLogSequence(IList<DiffMapValue> changeList, bool containUpdateInvalid, bool containUpdate,
            bool containDeleteMiss, IList<DiffMapValue> oldChanges)
        {
            DiffMapValue[] part = new DiffMapValue[changeList.Count];
            changeList.CopyTo(part, 0);
            return new LogSequenceImpl(objectGrid, mapName, map, part, containUpdateInvalid, false);
        }

        public IMapIterator getAllChanges()
        {
            return changes.Length == 0 ? (IMapIterator)new ZeroSizeMapIterator() : new ChangesMapIterator(this);
        }

        public IMapIterator getPendingChanges()
        {
            return new Filter(changes, dmv => dmv.isPending());
        }

        public IMapIterator getChangesByTypes(IList types)
        {
            return new Filter(changes, dmv => types.Contains(dmv.getType()));
        }

        public IMapIterator getChangesByKeys(IList keys)
        {
            return new Filter(changes, dmv => keys.Contains(dmv.getKey()));
        }

        /// <summary>
        /// One ProtoDiffMapValue per change, in order. Chunk numbers count from this sequence's
        /// first chunk: the key bytes, then for an insert, update or upsert the value bytes (XDF
        /// null for a null value). Returns { null, chunks, builders }.
        /// </summary>
        public object[] serializeDiffMapValues(object unused)
        {
            List<XsByteBuffer> chunks = new List<XsByteBuffer>();
            List<ProtoDiffMapValue.Builder> values = new List<ProtoDiffMapValue.Builder>(changes.Length);
            foreach (DiffMapValue dmv in changes)
            {
                object key = dmv.getKey(false, reSerialize);
                int operation = dmv.operation;
                ProtoDiffMapValue.Builder value = ProtoDiffMapValue.CreateBuilder()
                    .SetOperation(operation)
                    .SetKeyChunk(chunks.Count)
                    .SetValueKeyNotFound(LoaderConstants.KEY_NOT_FOUND == dmv.updatedValue)
                    .SetTtl(dmv.getTTL())
                    .SetLockMode(dmv.getLockMode())
                    .SetPartitionId(dmv.partitionId)
                    .SetFlags(dmv.flags)
                    .SetKeyHash(key.GetHashCode());
                chunks.Add(dmv.smap.objectToByteBuffer(key, CopyToBytesType.KEY));
                if ((operation >= State.K_I && operation <= State.K_UP) || operation == State.K_US || operation == State.K_USP)
                {
                    value.SetValueChunk(chunks.Count);
                    chunks.Add(XsByteBufferManager.getInstance().wrap(dmv.getCurrentBytes(reSerialize) as byte[] ?? xdfNull));
                }
                values.Add(value);
            }
            return new object[] { null, chunks, values };
        }

        private sealed class Filter : FilterMapIterator
        {
            private readonly Predicate<DiffMapValue> keep;

            internal Filter(DiffMapValue[] list, Predicate<DiffMapValue> keep) : base(list)
            {
                this.keep = keep;
            }

            internal override bool filter(DiffMapValue o)
            {
                return !keep(o);
            }
        }
    }
}
