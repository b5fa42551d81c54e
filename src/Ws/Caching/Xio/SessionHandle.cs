namespace IBM.Ws.Caching.Xio
{
	using System;

	/**
	 * A thin wrapper around an int; the session handle for Client->Server communications.
	 */
	class SessionHandle
	{
		/// <summary>
		/// Handles built with the partition-only constructor keep this default version.
		/// </summary>
		private byte version = 0x37;
		private int partitionId = -1;

		/**
		 * Constructor.
		 * 
		 * @param pid The session identifier.
		 * @throws ArgumentException if pid < 0.
		 */
		public SessionHandle(int pid)
		{
			if (pid < 0)
			{
				throw new ArgumentException("The partition argument must be a positive number [" + pid + "].");
			}
			this.partitionId = pid;
		}

        /// <summary>
        /// The chained constructor runs first, so the partition is checked and stored before the
        /// version is set.
        /// </summary>
        public SessionHandle(byte v, int ps)
            : this(ps)
        {
            if(v < 0)
            {
                throw new ArgumentException("The version argument must be a positive number [" + v + "].");    
            }
            this.version = v;
        }

		/**
		 * Override the session ID.
		 * 
		 * @param pid The session identifier.
		 */
		public void setPartitionId(int pid)
		{
			this.partitionId = pid;
		}

		/**
		 * Retrieve the partition ID.
		 * 
		 * @return The session ID.
		 */
		public int getPartitionId()
		{
			return this.partitionId;
		}

        public byte getVersion()
        {
            return this.version;
        }

		/*
		 * {@inheritDoc}
		 * @see java.lang.Object#hashCode()
		 */
		public override int GetHashCode()
		{
			// The hash is the partition number itself, so handles that compare equal always hash
			// alike.
			return this.partitionId;
		}

		/*
		 * {@inheritDoc}
		 * @see java.lang.Object#equals(java.lang.Object)
		 */
		 public override bool Equals(object obj)
		{
			
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj == null)
			{
				return false;
			}

			if (!(obj is SessionHandle))
			{
				return false;
			}

			// The hash is the partition number, so this compares partitions only. Two handles with
			// different versions but the same partition are equal.
			return GetHashCode() == obj.GetHashCode();
		}

		/*
		 * {@inheritDoc}
		 * @see java.lang.Object#toString()
		 */
		public override string ToString()
		{
			return "SessionHandle[" + this.partitionId + "]";
		}
		
	}
}
