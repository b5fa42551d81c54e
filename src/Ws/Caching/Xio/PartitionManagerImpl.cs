/*
 * Maps keys to partition indexes and splits key lists and change logs by partition. getPartition
 * gets a hash from the map's key serializer in one of three ways and reduces it modulo the
 * partition count. getPartitions, getPartitionLists and partitionLogSequence all place their items
 * through getPartition. With one partition each of them skips hashing and returns index 0 or the
 * input unsplit. The only state is the partition count and map set in the constructor, neither of
 * which changes afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using IBM.VeltaNor.Caching;

using Logger = IBM.Ws.Caching.Logging.ClientLogger;
using XsDataInputStream = IBM.Ws.Caching.Serializer.XsDataInputStream;
using XsDataStreamManager = IBM.Ws.Caching.Serializer.XsDataStreamManager;
using XsDataStreamPool = IBM.Ws.Caching.Serializer.XsDataStreamPool;

namespace IBM.Ws.Caching.Xio
{
    class PartitionManagerImpl : PartitionManager
    {
        private const string CLASS_NAME = "PartitionManagerImpl";
        private static readonly Logger logger = Logger.GetClientLogger("Client.Xio.Grid", CLASS_NAME);
        private static readonly XsDataStreamPool xsDataStreamPool = XsDataStreamPool.getInstance();

        public const int FIXED_NUMBER_OF_PARTITIONS = 0;

        private readonly int numOfPartitions;
        private readonly BaseMap map;

        /// <summary>
        /// Counts below 1 are rejected here, so the modulo in getPartitionFromHash can never divide
        /// by zero.
        /// </summary>
        public PartitionManagerImpl(BaseMap map, int num, int partitioningStyle)
        {
            if (num < 1)
            {
                throw new ArgumentException("Number of partitions must be >= 1.");
            }
            numOfPartitions = num;
            this.map = map;
        }

        public int getPartition(object key)
        {
            if (key == null)
            {
                throw new ArgumentException("Input key can not be null.");
            }

            // With a single partition every key lands in 0, so the key is not serialized or hashed
            // at all.
            if (numOfPartitions == 1)
            {
                return 0;
            }

            int partition = 0;
            int hashCode = 0;

            KeySerializerPlugin serializerPlugin = map.getKeyDataSerializer();
            XDFKeySerializerPlugin plugin = (serializerPlugin as XDFKeySerializerPlugin);
            // An XDF plugin hashes the raw key object directly. Otherwise the key is first
            // converted to its internal serialized form and hashed from that.
            if (plugin != null)
            {
                try
                {
                    hashCode = plugin.getPartitionHashCodeFromObject(key, true);
                    partition = getPartitionFromHash(hashCode);
                    if (logger.IsDebugEnabled) logger.Debug("getPartition: key = '{0}', partition = '{1}'", key, partition);
                }
                catch (IOException e)
                {
                    // Only IOException is wrapped in a GridException here; other exceptions from
                    // the plugin pass through unchanged.
                    throw new GridException("Unexpected exception from getPartitionHashCode() for key: " + key, e);
                }
            }
            else
            {
                DataObjectContext ctx = map.getSerializerContext();
                // The internal key from the map's key conversion must be a SerializedKey, or this
                // cast throws InvalidCastException.
                SerializedKey serializedKey = (SerializedKey)map.getKeyConversion().getInternalKey(ctx, key);
                if (serializerPlugin is Partitionable)
                {
                    XsDataInputStream xs = null;
                    try
                    {
                        // The pooled stream is given back in the finally block, so a failing hash
                        // computation does not leak it from the pool.
                        xs = serializedKey.getPooledInputStream();

                        // The plugin's context carries the serialized key next to the map's own
                        // serializer context.
                        KeyDataObjectContext kCtx = new PMSerCtx(ctx, serializedKey);
                        hashCode = ((Partitionable)serializerPlugin).getPartitionHashCode(kCtx, xs);
                    }
                    catch (Exception e)
                    {
                        throw new GridException("Unexpected exception from getPartitionHashCode() for serialized key: " + serializedKey, e);
                    }
                    finally
                    {
                        if (xs != null) xsDataStreamPool.returnInputStream(xs);
                    }
                }
                else
                {
                    // With no partitioning plugin the serialized key's own hash is used, which
                    // requires it to also be a Key.
                    hashCode = ((Key)serializedKey).GetHashCode();
                }
                partition = getPartitionFromHash(hashCode);
                if (logger.IsDebugEnabled) logger.Debug("getPartition: key = '{0}', partition = '{1}'", serializedKey, partition);
            }

            return partition;
        }

        private int getPartitionFromHash(int hashCode)
        {
            // C# keeps the sign of the dividend in %, so Math.Abs folds negative remainders into
            // range: hash -7 with 3 partitions gives -1, then 1; hash 10 with 4 gives 2. The
            // remainder's magnitude is below the count, so Math.Abs cannot overflow.
            return Math.Abs(hashCode % numOfPartitions);
        }


        /// <summary>
        /// Forwards every DataObjectContext member to the wrapped context and adds getKey, which
        /// returns the serialized key being hashed.
        /// </summary>
        private class PMSerCtx : KeyDataObjectContext, DataObjectContext
        {
            private readonly DataObjectContext ctx;
            private SerializedKey key;

            public PMSerCtx(DataObjectContext ctx, SerializedKey key)
            {
                this.ctx = ctx;
                this.key = key;
            }

            public virtual SerializerAccessor getSerializerAccessor()
            {
                return ctx.getSerializerAccessor();
            }

            public virtual XsDataStreamManager getDataStreamManager()
            {
                return ctx.getDataStreamManager();
            }

            public virtual DataObjectKeyFactory getKeyFactory()
            {
                return ctx.getKeyFactory();
            }

            public virtual DataObjectValueFactory getValueFactory()
            {
                return ctx.getValueFactory();
            }

            public virtual SerializedKey getKey()
            {
                return key;
            }

        }

        /// <summary>
        /// Returns exactly one log sequence per partition, with the list index equal to the
        /// partition index.
        /// </summary>
        public IList<LogSequence> partitionLogSequence(LogSequence ls)
        {
            if (ls == null)
            {
                throw new ArgumentException("Parameter LogSequence can not be null.");
            }

            IList<LogSequence> partitionedLls = new List<LogSequence>(numOfPartitions);

            if (numOfPartitions == 1)
            {
                partitionedLls.Add(ls);
                return partitionedLls;
            }

            // These per-partition flags and change lists are filled during the pass over the
            // changes and then handed to createLogSequence.
            bool[] containUpdateInvalid = new bool[numOfPartitions];
            bool[] containUpdate = new bool[numOfPartitions];
            bool[] containDeleteMiss = new bool[numOfPartitions];
            IList<DiffMapValue>[] allChanges = new IList<DiffMapValue>[numOfPartitions];
            IList<DiffMapValue>[] oldChanges = new IList<DiffMapValue>[numOfPartitions];

            LogSequenceImpl lls = (LogSequenceImpl)ls;
            DiffMapValue[] changes = lls.getChanges();
            for (int i = 0; i < changes.Length; i++)
            {
                DiffMapValue dmv = changes[i];
                int partitionId = dmv.partitionId;
                // The change is placed in the partition recomputed from its key, so both branches
                // below end with partitionId equal to pid.
                int pid = getPartition(dmv.key);
                if (pid == dmv.partitionId)
                {
                    partitionId = dmv.partitionId;
                }
                else
                {
                    partitionId = pid;
                }

                int theOp = dmv.operation;

                IList<DiffMapValue> dmvs = allChanges[partitionId];
                if (dmvs == null)
                {
                    dmvs = allChanges[partitionId] = new List<DiffMapValue>();
                }
                dmvs.Add(dmv);

                // An evict whose updated value is the KEY_NOT_FOUND marker counts as a delete
                // miss, and any other evict counts as an update. A non-evict operation marks the
                // partition update-invalid unless it is a clean get.
                if (theOp == StateImpl.evict_state)
                {
                    if (dmv.updatedValue == LoaderConstants.KEY_NOT_FOUND)
                    {
                        containDeleteMiss[partitionId] = true;
                    }
                    else
                    {
                        containUpdate[partitionId] = true;
                    }
                }
                else
                {
                    if (theOp != StateImpl.get_clean_state)
                    {
                        // Note: assume that xtpWriteIfChange is not part of normal operations
                        containUpdateInvalid[partitionId] = true;
                    }
                }
            }

            // Partitions with no changes all share the map's single empty log sequence instead of
            // receiving a new one each.
            LogSequenceImpl emptyLs = map.getEmptyLogSequence();
            for (int i = 0; i < numOfPartitions; i++)
            {
                IList<DiffMapValue> changeList = allChanges[i];
                LogSequence ils = (null == changeList) ? emptyLs : lls.createLogSequence(changeList, containUpdateInvalid[i], containUpdate[i], containDeleteMiss[i], oldChanges[i]);
                partitionedLls.Add(ils);
            }

            return partitionedLls;
        }

        public int getNumOfPartitions()
        {
            return numOfPartitions;
        }

        /// <summary>
        /// Returns partition indexes in the same order as the keys. A null key makes getPartition
        /// throw ArgumentException.
        /// </summary>
        public IList getPartitions(IList keyList)
        {
            int listSize = keyList.Count;
            IList indexes = new List<int>(listSize);
            for (int i = 0; i < listSize; i++)
            {
                object key = keyList[i];
                int partition = getPartition(key);
                indexes.Add(partition);
            }
            return indexes;
        }

        public IList getPartitionLists(IList keyList)
        {
            IList partitionLists = new ArrayList(numOfPartitions);

            // With one partition the caller's own list is returned as the only element, not a copy
            // of it.
            if (numOfPartitions == 1)
            {
                partitionLists.Add(keyList);
            }
            else
            {
                int listSize = keyList.Count;
                for (int i = 0; i < numOfPartitions; i++)
                {
                    // Each partition list is presized to the full key count because any one
                    // partition could receive every key.
                    partitionLists.Add(new ArrayList(listSize));
                }
                for (int i = 0; i < listSize; i++)
                {
                    // Keys keep their original relative order within each partition list.
                    object key = keyList[i];
                    int partition = getPartition(key);
                    IList partialList = (IList)partitionLists[partition];
                    partialList.Add(key);
                }
            }
            return partitionLists;
        }

    }
}
