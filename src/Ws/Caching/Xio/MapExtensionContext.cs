namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// This class provides the context for the map extension.
	/// </summary>
	static class MapExtensionContext
    {
        /// <summary>
        /// The context is null.
        /// </summary>
        public const long CONTEXT_NULL = 0x00000000L;

        /// <summary>
        /// The operation should reset the entry's initial version to 1. Entries with
        /// initial version equal to 1 are not backward compatible with a client that does
        /// not understand versions. This context option is meant for cloud environments.
        /// </summary>
        public const long CONTEXT_RESET_INITIAL_VERSION = 0x00000001L;

        /// <summary>
        /// (updatedFromThisTier) invalidation
        /// </summary>
        public const long CONTEXT_CASCADED = 0x0000000000000002L;

        /// <summary>
        /// The API user requested byte data.
        /// </summary>
        public const long CONTEXT_BYTES = 0x0000000000000004L;

        /// <summary>
        /// The API user requested serialized-object format.
        /// </summary>
        public const long CONTEXT_FORCE_SERIALIZED_OBJS = 0x0000000000000008L;

        /// <summary>
        /// The API user requested POJO format.
        /// </summary>
        public const long CONTEXT_FORCE_POJO_OBJS = 0x0000000000000010L;

        /// <summary>
        /// Sets the context for resetInitialVersion.
        /// </summary>
        /// <param name="context">The context to set.</param>
        /// <param name="on">Determines which operation to perform.</param>
        /// <returns>The new value of the context.</returns>
        /// @see #isResetInitialVersion(long)
        public static long setResetInitialVersion(long context, bool on)
        {
            // Each setter clears or sets only its own bit and leaves every other flag in the
            // context as it was.
            if (!on)
            {
                // With CONTEXT_RESET_INITIAL_VERSION equal to 1, clearing it on a context of 0x13
                // gives 0x12.
                return context & ~CONTEXT_RESET_INITIAL_VERSION;
            }
            else
            {
                return context | CONTEXT_RESET_INITIAL_VERSION;
            }
        }

        /// <summary>
        /// Determines whether to reset the initial version.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns><c>true</c> to reset the initial version, <c>false</c> if not.</returns>
        /// @see #setResetInitialVersion(long, boolean)
        public static bool isResetInitialVersion(long context)
        {
            // The flag tests compare against zero, so any other bits set in the context do not
            // affect the result.
            return (context & CONTEXT_RESET_INITIAL_VERSION) == 0 ? false : true;
        }

        /// <summary>
        /// Sets the cascaded flag.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="on">
        /// <c>true</c> to set the flag, <c>false</c> to clear the flag.
        /// </param>
        /// <returns>The new settings of the flags in the context.</returns>
        public static long setCascaded(long context, bool on)
        {
            if (!on)
            {
                return context & ~CONTEXT_CASCADED;
            }
            else
            {
                return context | CONTEXT_CASCADED;
            }
        }

        /// <summary>
        /// Gets the cascaded flag.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The value of the cascaded flag.</returns>
        public static bool isCascaded(long context)
        {
            return (context & CONTEXT_CASCADED) == 0 ? false : true;
        }

        /// <summary>
        /// Sets the force serialized objects flag.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="on">
        /// <c>true</c> to set the flag, <c>false</c> to clear the flag.
        /// </param>
        /// <returns>The new settings of the flags in the context.</returns>
        public static long setForceSerializedObjects(long context, bool on)
        {
            if (!on)
            {
                // Clearing a flag that is already clear returns the context unchanged.
                return context & ~CONTEXT_FORCE_SERIALIZED_OBJS;
            }
            else
            {
                return context | CONTEXT_FORCE_SERIALIZED_OBJS;
            }
        }

        /// <summary>
        /// Gets the force serialized objects flag.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The value of the force serialized objects flag.</returns>
        public static bool isForceSerializedObjects(long context)
        {
            return (context & CONTEXT_FORCE_SERIALIZED_OBJS) == 0 ? false : true;
        }

        /// <summary>
        /// Sets the force POJOs objects flag.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="on">
        /// <c>true</c> to set the flag, <c>false</c> to clear the flag.
        /// </param>
        /// <returns>The new settings of the flags in the context.</returns>
        public static long setForcePOJOObjects(long context, bool on)
        {
            // The force-serialized and force-POJO bits are separate, and nothing here stops both
            // from being set together.
            if (!on)
            {
                return context & ~CONTEXT_FORCE_POJO_OBJS;
            }
            else
            {
                return context | CONTEXT_FORCE_POJO_OBJS;
            }
        }

        /// <summary>
        /// Gets the force POJO objects flag.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The value of the force POJO objects flag.</returns>
        public static bool isForcePojoObjects(long context)
        {
            return (context & CONTEXT_FORCE_POJO_OBJS) == 0 ? false : true;
        }
    }
}
