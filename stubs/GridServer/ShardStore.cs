// Stand-in for the grid's container servers: the shards' data, S/U/X locks and transactions, kept in
// memory as the bytes the client sent (stubs/, see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;

namespace IBM.VeltaNor.Caching.Stubs
{
    class ShardStore
    {
        const int S = 1, U = 2, X = 3;
        const string Objectgrid = "com.ibm.veltanor.objectgrid.";

        class Entry
        {
            public byte[] Value;
            public int Ttl;          // seconds since the last access; 0 = never expires
            public DateTime Access;
            public bool Expired { get { return Ttl > 0 && (DateTime.UtcNow - Access).TotalSeconds > Ttl; } }
        }

        class Lock
        {
            public HashSet<Tx> Shared = new HashSet<Tx>();
            public Tx Update, Exclusive;
        }

        class Tx
        {
            public string Id;
            public Dictionary<string, Entry> Writes = new Dictionary<string, Entry>();   // null = removed
            public HashSet<string> Locked = new HashSet<string>();
        }

        class Refusal : Exception
        {
            public readonly string ClassName;
            public Refusal(string className, string message) : base(message) { ClassName = className; }
        }

        readonly GridServerOptions options;
        readonly object sync = new object();   // guards all below; lock waits use it as monitor
        readonly Dictionary<string, Entry> data = new Dictionary<string, Entry>();
        readonly Dictionary<string, Lock> locks = new Dictionary<string, Lock>();
        readonly Dictionary<string, Tx> txs = new Dictionary<string, Tx>();
        int nextTypeId = 71;

        public ShardStore(GridServerOptions options) { this.options = options; }

        public int Count(string map, int partition)
        {
            string prefix = Key(partition, map, new byte[0]);
            lock (sync) return data.Count(e => e.Key.StartsWith(prefix) && !e.Value.Expired);
        }

        /// <summary>GET: one DataContext per key chunk, one value chunk per found key.</summary>
        public GetResponseMessage Get(GetRequestMessage g, int partition, List<byte[]> keys, List<byte[]> values)
        {
            RequestEventData red = g.RequestEventData;
            GetResponseMessage.Builder b = GetResponseMessage.CreateBuilder();
            lock (sync)
            {
                // Locks last till commit/rollback only in a read/write transaction; others are plain reads.
                Tx tx = red.IsReadWriteTransaction ? Begin(red) : Find(red);
                int mode = !red.IsReadWriteTransaction || g.IsNoLockOnRemote ? 0
                    : g.HasLockRequestMode ? g.LockRequestMode : g.IsForUpdate ? U : g.LockIsolationLevel == 4 ? S : 0;
                int timeout = g.HasLockTimeout && g.LockTimeout >= 0 ? g.LockTimeout : options.LockTimeout;
                try
                {
                    foreach (byte[] k in keys)
                    {
                        string key = Key(partition, red.MapName, k);
                        if (mode > 0) Acquire(tx, key, mode, timeout);
                        Entry e = Read(tx, key);
                        if (e == null && red.MapName == options.ClassDefinitionMap) e = data[key] = NewTypeId();
                        b.AddData(DataContext.CreateBuilder().SetIsFound(e != null).Build());
                        if (g.HasLockRequestMode) b.AddLockResults(e != null);
                        if (e == null) continue;
                        e.Access = DateTime.UtcNow;
                        values.Add(e.Value);
                    }
                    return b.SetResponseEventData(Response(red, 1001)).Build();
                }
                catch (Refusal r)
                {
                    values.Clear();
                    return GetResponseMessage.CreateBuilder().SetResponseEventData(Response(red, 1001, Fault(r))).Build();
                }
            }
        }

        /// <summary>READ_WRITE: 1201 commit, 1202/1203 flush into the transaction, 1204 rollback.</summary>
        public ResponseEventData ReadWrite(ReadWriteRequestMessage rw, int partition, List<byte[]> chunks)
        {
            RequestEventData red = rw.RequestEventData;
            lock (sync)
            {
                Tx tx = Begin(red);
                try
                {
                    if (red.OperationType == 1204)
                    {
                        End(tx, false);
                        return Response(red, 1011);
                    }
                    int offset = 0;
                    foreach (LogSequenceContext seq in rw.LogSequenceContextList)
                    {
                        IList<ProtoDiffMapValue> dmvs = seq.ProtoDiffMapValuesList;
                        if (dmvs.Count == 0) continue;
                        // Chunk numbers count from this sequence's first chunk; the sequences' chunks follow each other.
                        foreach (ProtoDiffMapValue d in dmvs) Apply(tx, Key(partition, seq.MapName, chunks[offset + d.KeyChunk]), d, chunks, offset);
                        offset += dmvs.Max(d => Math.Max(d.KeyChunk, d.HasValueChunk ? d.ValueChunk : -1)) + 1;
                    }
                    if (red.OperationType == 1201) End(tx, true);
                    return Response(red, 1011);
                }
                catch (Refusal r)
                {
                    // The server rolls the transaction back itself (completed), so the client sends no rollback.
                    End(tx, false);
                    ExceptionMessage t = GridServerStandIn.Fault(ExceptionMessage.Types.ExceptionType.TRANSACTION_EXCEPTION, "Rolled back: " + r.Message)
                        .ToBuilder().SetCompleted(true).SetCausedBy(Fault(r)).Build();
                    return Response(red, 1011, t);
                }
            }
        }

        void Apply(Tx tx, string key, ProtoDiffMapValue d, List<byte[]> chunks, int offset)
        {
            int op = d.Operation;
            if (op == 1 || op == 3 || op == 5 || op == 13 || op == 9 || op == 10 || op == 12) return;   // done by a flush, or no change
            Acquire(tx, key, X, options.LockTimeout);
            Entry cur = Read(tx, key);
            if (op == 2 && cur != null) throw new Refusal(Objectgrid + "DuplicateKeyException", "Duplicate key in map");
            if ((op == 4 || op == 11 && (d.Flags & 8192) != 0) && cur == null)
                throw new Refusal(Objectgrid + "KeyNotFoundException", "Key not found in map");
            if (op == 2 || op == 4 || op == 14)
                tx.Writes[key] = new Entry { Value = d.HasValueChunk && d.ValueChunk >= 0 ? chunks[offset + d.ValueChunk] : new byte[1],
                                             Ttl = d.HasTtl && d.Ttl >= 0 ? d.Ttl : 0 };
            else if (op == 6 || op == 8)
                tx.Writes[key] = null;
            else if (op == 11 && cur != null)
                tx.Writes[key] = new Entry { Value = cur.Value, Ttl = cur.Ttl };
        }

        /// <summary>Waits until the transaction may hold the key in the mode, or fails with a lock timeout.</summary>
        void Acquire(Tx tx, string key, int mode, int seconds)
        {
            Lock l;
            if (!locks.TryGetValue(key, out l)) locks[key] = l = new Lock();
            DateTime until = DateTime.UtcNow.AddSeconds(seconds);
            while (!(l.Exclusive == null || l.Exclusive == tx)
                   || mode >= U && !(l.Update == null || l.Update == tx)
                   || mode == X && l.Shared.Any(t => t != tx))
            {
                TimeSpan left = until - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || !Monitor.Wait(sync, left))
                    throw new Refusal(Objectgrid + "LockTimeoutException", "Lock wait timed out for transaction " + tx.Id);
            }
            if (mode == S) l.Shared.Add(tx);
            else if (mode == U) l.Update = tx;
            else l.Exclusive = tx;
            tx.Locked.Add(key);
        }

        Entry Read(Tx tx, string key)
        {
            Entry e;
            if (tx != null && tx.Writes.TryGetValue(key, out e)) return e;
            if (!data.TryGetValue(key, out e) || !e.Expired) return e;
            data.Remove(key);
            return null;
        }

        void End(Tx tx, bool commit)
        {
            if (commit)
                foreach (KeyValuePair<string, Entry> w in tx.Writes)
                {
                    if (w.Value == null) data.Remove(w.Key);
                    else data[w.Key] = w.Value;
                    if (w.Value != null) w.Value.Access = DateTime.UtcNow;
                }
            foreach (string key in tx.Locked)
            {
                Lock l = locks[key];
                l.Shared.Remove(tx);
                if (l.Update == tx) l.Update = null;
                if (l.Exclusive == tx) l.Exclusive = null;
                if (l.Shared.Count == 0 && l.Update == null && l.Exclusive == null) locks.Remove(key);
            }
            txs.Remove(tx.Id);
            Monitor.PulseAll(sync);
        }

        /// <summary>The transaction of a request, keyed by its transaction id; created when missing.</summary>
        Tx Begin(RequestEventData red)
        {
            Tx tx = Find(red);
            if (tx == null)
            {
                tx = new Tx { Id = TxId(red) };
                txs[tx.Id] = tx;
            }
            return tx;
        }

        Tx Find(RequestEventData red)
        {
            Tx tx;
            return txs.TryGetValue(TxId(red), out tx) ? tx : null;
        }

        static string TxId(RequestEventData red)
        {
            return red.TranXid.FormatId + ":" + Convert.ToBase64String(red.TranXid.GlobalTransactionId.ToByteArray());
        }

        static string Key(int partition, string map, byte[] key)
        {
            return partition + "\n" + map + "\n" + Convert.ToBase64String(key);
        }

        /// <summary>
        /// The class-definition map's loader: a new user type id (71 and up, past the reserved ranges),
        /// as the XDF bytes of an XDFDescriptorKey{typeId, domainHashCode = 0}: class key 49, reference id 2,
        /// the object size (4 bytes, big-endian), then the fields 1 and 2, each as field id, type 2 (varint32), value.
        /// </summary>
        Entry NewTypeId()
        {
            if (nextTypeId == 128) nextTypeId = 257;
            if (nextTypeId == 16384) nextTypeId = 32768;
            MemoryStream fields = new MemoryStream();
            foreach (int v in new[] { 1, 2, nextTypeId++, 2, 2, 0 }) Varint(fields, v);
            MemoryStream m = new MemoryStream();
            Varint(m, 49);
            Varint(m, 2);
            m.Write(new[] { (byte)0, (byte)0, (byte)0, (byte)fields.Length }, 0, 4);
            fields.WriteTo(m);
            return new Entry { Value = m.ToArray(), Access = DateTime.UtcNow };
        }

        static void Varint(Stream s, int v)
        {
            for (; v >= 0x80; v >>= 7) s.WriteByte((byte)(v | 0x80));
            s.WriteByte((byte)v);
        }

        internal static ResponseEventData Response(RequestEventData req, int type, ExceptionMessage fault = null)
        {
            ResponseEventData.Builder b = ResponseEventData.CreateBuilder().SetMessageType(type).SetMessageVersion(55)
                .SetResult(fault == null).SetQuiesce(false).SetIsForwardResponse(false).SetMdEpoch(-1);
            if (req.HasMapName) b.SetMapName(req.MapName);
            if (req.HasContext) b.SetContext(req.Context.ToBuilder().ClearReplicationGroupInfo().ClearReplicationGroupInfos().Build());
            if (fault != null) b.SetResultException(fault);
            return b.Build();
        }

        static ExceptionMessage Fault(Refusal r)
        {
            ExceptionMessage.Builder b = ExceptionMessage.CreateBuilder();
            b.ClassName = r.ClassName;
            b.ExceptionMessage_ = r.Message;
            return b.Build();
        }
    }
}
