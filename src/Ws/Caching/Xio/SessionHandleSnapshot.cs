using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// The class encapsulates the current session handle list with the versions
    /// </summary>
    internal class SessionHandleSnapshot
    {
        /// <summary>
        /// The version number of the list of Shards.
        /// The version number of the client's session handle list.
        /// </summary>
        private int version;

        /// <summary>
        /// The set of list of SessionHandles objects for a particular version on the
        /// client side..
        /// </summary>
        private IList<SessionHandle> sessionHandleList;

        /// <summary>
        /// Array of unique partition ids to which the client currently has an active session.
        /// </summary>
        private int[] partitionIds;

        /// <summary>
        /// Contructor for the snapshot of session handlers.
        /// </summary>
        /// <param name="version">Version number of the snapshot</param>
        /// <param name="handles">Session handle list</param>
        /// <param name="ids">List of partitions to which the client has an active session.</param>
        public SessionHandleSnapshot(int version, IList<SessionHandle> handles, int[] ids)
        {
            this.version = version;
            this.sessionHandleList = handles;
            this.partitionIds = ids;
        }

        /// <summary>
        /// Gets the version number for this session snapshot.
        /// </summary>
        /// <returns></returns>
        public int getVersion()
        {
            return version;
        }

        /// <summary>
        /// Gets the Session Handle List
        /// </summary>
        /// <returns></returns>
        public IList<SessionHandle> getSessionHandleList()
        {
            return sessionHandleList;
        }


        /// <summary>
        /// Gets the list of partition ids.
        /// </summary>
        /// <returns>partition id array.</returns>
        public int[] getPartitionIds()
        {
            return partitionIds;
        }

        /// <summary>
        /// To String method for debugging purposes.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("SessionHandleSnapshot: version=").Append(this.version);
            buf.Append(" [");
            // Reads Length directly, so a snapshot built with a null ids array throws here.
            if (0 < this.partitionIds.Length)
            {
                buf.Append(this.partitionIds[0]);
                for (int i = 1; i < this.partitionIds.Length; i++)
                {
                    buf.Append(", ");
                    buf.Append(this.partitionIds[i]);
                }
            }
            buf.Append(']');
            return buf.ToString();
        }
    }
}
