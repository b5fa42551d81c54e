using System;
using System.Linq;
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// A transaction id: a format id and the transaction's 16-byte UUID as global transaction id.
    /// Two XidImpl are equal when format id, global id and branch qualifier are equal.
    /// </summary>
    internal sealed class XidImpl : Xid
    {
        /// <summary>Format id of a one-phase (client) transaction.</summary>
        public const int NULLXID = 0;
        /// <summary>Format id of a two-phase transaction coordinated by the grid.</summary>
        public const int WXSXID = 1;

        private static readonly byte[] NO_BRANCH = new byte[0];

        private readonly int formatId;
        private readonly byte[] globalId;
        private readonly byte[] branch;
        private readonly UUID uuid;

        public XidImpl(int formatId, UUID uuid)
        {
            this.formatId = formatId;
            this.uuid = uuid;
            this.globalId = uuid.toByteArray();
            this.branch = NO_BRANCH;
        }

        public XidImpl(Xid xid)
        {
            this.formatId = xid.getFormatId();
            this.globalId = (byte[])xid.getGlobalTransactionId().Clone();
            byte[] bq = xid.getBranchQualifier();
            this.branch = bq == null ? NO_BRANCH : (byte[])bq.Clone();
            this.uuid = new UUID(this.globalId);
        }

        public int getFormatId()
        {
            return formatId;
        }

        public byte[] getGlobalTransactionId()
        {
            return globalId;
        }

        public byte[] getBranchQualifier()
        {
            return branch;
        }

        public UUID getUUID()
        {
            return uuid;
        }

        /// <summary>The id as sent in a request's tran_xid.</summary>
        public XID getXioXid()
        {
            return XID.CreateBuilder()
                .SetFormatId(formatId)
                .SetGlobalTransactionId(ByteString.CopyFrom(globalId))
                .SetBranchQualifier(ByteString.CopyFrom(branch))
                .Build();
        }

        public override bool Equals(object o)
        {
            XidImpl that = o as XidImpl;
            return that != null && formatId == that.formatId
                && globalId.SequenceEqual(that.globalId) && branch.SequenceEqual(that.branch);
        }

        public override int GetHashCode()
        {
            int h = formatId;
            foreach (byte b in globalId) h = h * 31 + b;
            foreach (byte b in branch) h = h * 31 + b;
            return h;
        }

        public override string ToString()
        {
            return "XidImpl[formatId=" + formatId + ", gtid=" + UUID.toHexString(globalId) + ", bqual=" + UUID.toHexString(branch) + "]";
        }
    }
}
