namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// This class provides an enumberation of distribution modes.
	/// </summary>
	sealed class DistributionMode
    {
        // Values must be consistent with the client.

        /// <summary>
        /// Invalidate the key/value at the remote tier synchronously.
        /// </summary>
        public static readonly DistributionMode INVALIDATE = new DistributionMode(1);

        /// <summary>
        /// Invalidate the key/value at the remote tier asynchronously.
        /// </summary>
        public static readonly DistributionMode INVALIDATE_CONDITIONAL = new DistributionMode(2);

        /// <summary>
        /// Update the key/value at the remote tier synchronously.
        /// </summary>
        public static readonly DistributionMode PUSH = new DistributionMode(3);

        /// <summary>
        /// Push a key/value syncrhonously if it not already in the remote tier. Do not
        /// update the remote value that was previously put unconditionally by another
        /// client.
        /// </summary>
        public static readonly DistributionMode PUSH_CONDITIONAL = new DistributionMode(4);

        /// <summary>
        /// Distribution MODE enumeration id
        /// </summary>
        private readonly int ivModeId;

        /// <summary>
        /// Sets the private enumeration ID.
        /// </summary>
        /// <param name="modeId"></param>
        private DistributionMode(int modeId)
        {
            this.ivModeId = modeId;
        }

        /// <summary>
        /// Sets the default mode id to PUSH_CONDITIONAL
        /// </summary>
        private DistributionMode()
            : this(4)
        { }

        /// <summary>
        /// Returns whether the DistributionMode is conditional or not.
        /// </summary>
        /// <returns></returns>
        public bool isConditional()
        {
            // INVALIDATE_CONDITIONAL and PUSH_CONDITIONAL both count as conditional, so a mode can
            // be both conditional and invalidate or push.
            return ivModeId == PUSH_CONDITIONAL.ivModeId || ivModeId == INVALIDATE_CONDITIONAL.ivModeId;
        }

        /// <summary>
        /// Returns true if the DistributionMode is invalidation, false otherwise.
        /// </summary>
        /// <returns></returns>
        public bool isInvalidate()
        {
            return ivModeId == INVALIDATE.ivModeId || ivModeId == INVALIDATE_CONDITIONAL.ivModeId;
        }

        /// <summary>
        /// Returns whether the DistributionMode is push or not.
        /// </summary>
        /// <returns></returns>
        public bool isPush()
        {
            return ivModeId == PUSH_CONDITIONAL.ivModeId || ivModeId == PUSH.ivModeId;
        }

        /// <summary>
        /// Returns the enumeration id for the DistributionMode.
        /// </summary>
        /// <returns></returns>
        public int toInt()
        {
            return this.ivModeId;
        }

        /// <summary>
        /// Displays the string for a given DistributionMode.
        /// </summary>
        public override string ToString()
        {
            // The cases match the ids given to the static instances; any other id, which only this
            // private constructor could create, prints as UNKNOWN.
            switch (ivModeId)
            {
                case 1:
                    return "INVALIDATE DistributionMode";
                case 2:
                    return "INVALIDATE_CONDITIONAL DistributionMode";
                case 3:
                    return "PUSH DistributionMode";
                case 4:
                    return "PUSH_CONDITIONAL DistributionMode";
                default:
                    return "UNKNOWN DistributionMode";
            }
        }
    }
}
