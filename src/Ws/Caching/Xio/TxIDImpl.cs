/*
 * Identifies a transaction by an Xid built around a UUID and carries per-transaction state: a
 * revision and its owner, an owner in the replica, a growable slot array, the transaction thread,
 * an XA operation and a log object. When tx is null, each constructor with parameters creates a
 * fresh identity. Otherwise it copies the UUID, Xid, revision, revision owner and replica owner
 * from tx, which must be a TxIDImpl or the cast throws. The session always comes from the caller,
 * and the slots always start as a new 20-entry array. Slot contents, thread, XA operation, log and
 * listener count are never copied. Equality and hashing use only the Xid.
 */
using System;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    internal class TxIDImpl : TxID
    {
        [NonSerialized]
        private Session session;
        private UUID currentID;
        private XidImpl xid;
        /// <summary>
        /// volatile makes the replacement array from putSlot visible to other threads that read
        /// slots.
        /// </summary>
        private volatile object[] slots;
        /// <summary>
        /// -1 until copied from a source TxIDImpl or set through setRevision.
        /// </summary>
        private long revision = -1;
        private short revisionOwner;
        [NonSerialized]
        private short ivOwnerInReplica = -1;
        private System.Threading.Thread txThread;

        [NonSerialized]
        private XAOperation xaOp = null;
        [NonSerialized]
        private Object replicationTranLog = null;

        /// <summary>
        /// 0 until setNumberOfTranLogSequenceListeners stores a count.
        /// </summary>
        int numberOfTranListenerLogSequences = 0;

        /// <summary>
        /// Leaves currentID and xid null and the slots empty, so getSlot returns null for every
        /// index until putSlot grows the array. GetHashCode needs xid to be set first.
        /// </summary>
        public TxIDImpl() // For des
        {
            this.session = null;
            this.slots = new object[0];
        }

        /// <summary>
        /// With tx null, id is used or a new UUID is made. bCommit2PC chooses XidImpl.WXSXID when
        /// true and XidImpl.NULLXID when false as the first XidImpl argument.
        /// </summary>
        public TxIDImpl(Session session, TxID tx, UUID id, bool bCommit2PC)
        {
            this.session = session;
            this.slots = new object[20];

            if (tx == null)
            {
                this.currentID = id == null ? new UUID() : id;
                this.xid = new XidImpl(
                                       bCommit2PC == false ? XidImpl.NULLXID : XidImpl.WXSXID,
                                       this.currentID);
            }
            else
            {
                // The source's Xid object is reused, so the new instance equals the source under
                // Equals.
                TxIDImpl src = (TxIDImpl)tx;
                this.currentID = src.getCurrentID();
                this.revision = src.revision;
                this.revisionOwner = src.revisionOwner;
                this.ivOwnerInReplica = src.ivOwnerInReplica;
                this.xid = (XidImpl)src.getXid();
            }
        }

        /// <summary>
        /// Constructor to treat client TxId as replica TxId.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="tx"></param>
        /// <param name="byteArray"></param>
        /// <param name="bCommit2PC"></param>
        public TxIDImpl(Session session, TxID tx, byte[] byteArray, bool bCommit2PC)
        {
            this.session = session;
            this.slots = new object[20];

            if (tx == null)
            {
                // A null byteArray gets a new UUID; otherwise the UUID is built from the bytes.
                this.currentID = byteArray == null ? new UUID() : new UUID(byteArray);
                this.xid = new XidImpl(
                                       bCommit2PC == false ? XidImpl.NULLXID : XidImpl.WXSXID,
                                       this.currentID);
            }
            else
            {
                TxIDImpl src = (TxIDImpl)tx;
                this.currentID = src.getCurrentID();
                this.revision = src.revision;
                this.revisionOwner = src.revisionOwner;
                this.ivOwnerInReplica = src.ivOwnerInReplica;
                this.xid = (XidImpl)src.getXid();
            }
        }

        /// <summary>
        /// Constructor to treat client TxId as replica TxId.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="tx"></param>
        /// <param name="bCommit2PC"></param>
        public TxIDImpl(Session session, TxID tx, bool bCommit2PC)
        {
            this.session = session;
            this.slots = new object[20];

            if (tx == null)
            {
                // This constructor takes no UUID, so a fresh one is made every time tx is null.
                this.currentID = new UUID();

                this.xid = new XidImpl(
                                       bCommit2PC == false ? XidImpl.NULLXID : XidImpl.WXSXID,
                                       this.currentID);
            }
            else
            {
                // Reads the source's fields directly instead of through the getters; the copied
                // values are the same as in the other constructors.
                TxIDImpl src = (TxIDImpl)tx;
                this.currentID = src.currentID;
                this.revision = src.revision;
                this.revisionOwner = src.revisionOwner;
                this.ivOwnerInReplica = ((TxIDImpl)tx).ivOwnerInReplica;
                this.xid = src.xid;
            }
        }

        public TxIDImpl(Session session, TxID tx, Xid xid)
        {
            this.session = session;
            this.slots = new object[20];

            if (tx == null)
            {
                // The UUID is taken from the wrapped Xid, not created fresh, so it follows the
                // given Xid. bCommit2PC plays no part here.
                this.xid = new XidImpl(xid);
                this.currentID = ((XidImpl)this.xid).getUUID();
            }
            else
            {
                TxIDImpl src = (TxIDImpl)tx;
                this.currentID = src.getCurrentID();
                this.xid = (XidImpl)src.getXid();
                this.revision = src.revision;
                this.revisionOwner = src.revisionOwner;
                this.ivOwnerInReplica = src.ivOwnerInReplica;
            }
        }

        public void setRevision(long revision)
        {
            this.revision = revision;
        }

        public long getRevision()
        {
            return this.revision;
        }

        public short getRevisionOwner()
        {
            return this.revisionOwner;
        }

        public void setRevisionOwner(short owner)
        {
            this.revisionOwner = owner;
        }

        /// <summary>
        /// Two instances that both have a null xid, as after the parameterless constructor, compare
        /// equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (this == obj)
            {
                return true;
            }

            if (obj == null || !(obj is TxIDImpl))
            {
                return false;
            }

            TxIDImpl that = (TxIDImpl)obj;

            if (this.xid == null)
            {
                return that.xid == null;
            }
            else
            {
                // Comparing xid is enough. Comparing uuids creates
                // problem when there is a fail over at the replica tier.
                return this.xid.Equals(that.xid);
            }
        }

        /// <summary>
        /// Same rule for a TxID reference: any TxID that is not a TxIDImpl is never equal.
        /// </summary>
        public bool Equals(TxID txid)
        {
            if (this == txid)
            {
                return true;
            }

            if (txid == null || !(txid is TxIDImpl))
            {
                return false;
            }

            TxIDImpl that = (TxIDImpl)txid;

            if (this.xid == null)
            {
                return that.xid == null;
            }
            else
            {
                // Comparing xid is enough. Comparing uuids creates
                // problem when there is a fail over at the replica tier.
                return this.xid.Equals(that.xid);
            }
        }

        /// <summary>
        /// The typed overload skips the type test and applies the same xid rule.
        /// </summary>
        public bool Equals(TxIDImpl txid)
        {
            if (this == txid)
            {
                return true;
            }

            if (txid == null)
            {
                return false;
            }

            if (this.xid == null)
            {
                return txid.xid == null;
            }
            else
            {
                // Comparing xid is enough. Comparing uuids creates
                // problem when there is a fail over at the replica tier.
                return this.xid.Equals(txid.xid);
            }
        }

        /// <summary>
        /// Follows the Xid so that hashing agrees with Equals; a null xid throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return this.xid.GetHashCode();
        }

        public override String ToString()
        {
            // Falls back to the UUID when there is no Xid.
            return this.xid == null ? this.currentID.ToString() : this.xid.ToString();
        }

        public UUID getCurrentID()
        {
            return this.currentID;
        }

        public Xid getXid()
        {
            return this.xid;
        }

        /// <summary>
        /// An index past the end returns null instead of throwing; a negative index still throws.
        /// Example: on 20 slots, getSlot(25) returns null.
        /// </summary>
        public Object getSlot(int slotNumber)
        {
            if (slotNumber >= this.slots.Length)
                return null;

            return this.slots[slotNumber];
        }

        /// <summary>
        /// Grows to exactly slotNumber + 1 entries and copies the old ones. Example: putSlot(25, v)
        /// on 20 slots makes 26 slots, leaving 20 to 24 null.
        /// </summary>
        public void putSlot(int slotNumber, Object value)
        {
            if (slotNumber >= this.slots.Length)
            {
                Object[] oldSlots = this.slots;
                this.slots = new Object[slotNumber + 1];

                Array.Copy(oldSlots, this.slots, oldSlots.Length);
            }

            this.slots[slotNumber] = value;
        }

        public Session getSession()
        {
            return this.session;
        }

        public short getOwnerInReplica()
        {
            return this.ivOwnerInReplica;
        }

        public void setOwnerInReplica(short ownerInReplica)
        {
            this.ivOwnerInReplica = ownerInReplica;
        }

        public void setThread(System.Threading.Thread thread)
        {
            this.txThread = thread;
        }

        /// <summary>
        /// THREADSAFE - Only called on the transaction thread, either setThread call from
        /// the transaction with synchronization or from the Des, no synchronization needed.
        /// </summary>
        /// <returns></returns>
        public System.Threading.Thread getThread()
        {
            return this.txThread;
        }

        public void setNumberOfTranLogSequenceListeners(int numListeners)
        {
            numberOfTranListenerLogSequences = numListeners;
        }

        public int getNumberOfTranListenerLogSequences()
        {
            return numberOfTranListenerLogSequences;
        }

        public XAOperation getXaOp()
        {
            return xaOp;
        }

        public void setXaOp(XAOperation op)
        {
            xaOp = op;
        }

        public Object getTransactionLog()
        {
            return replicationTranLog;
        }

        public void setTransactionLog(Object log)
        {
            this.replicationTranLog = log;
        }
    }
}
