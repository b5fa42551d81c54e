using System;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This class provides common behavior for DataObjectEntry implementations.
    /// </summary>
    internal abstract class DataObjectEntryBase : SerializedEntryExtensions, SerializedEntry, DataObjectEntry, DataObjectContextAware
    {
        // The number of obj-domain bytes to include in the toString() output.
        public const int MAX_DATA_TOSTRING_LENGTH = 256;

        // Serialization
        private const long serialVersionUID = 1L;

        // The transient context.
        [NonSerialized]
        protected DataObjectContextExtensions ctx;

        // The embedded context ID.
        private int ctxId;

        // If true, then the DataObjectContext ID must match the DataObjectContext ID of the provided DataObjectContext when
        // calling applyContext.
        protected static bool checkContextCompatibility = true;

        
        /// <summary>
        /// Constructor that does not require a data object context.  Such an object is said to be in a "detached" state.
        /// Such a DataObjectEntryBase is only usable for print, property get, and Serializable functions.
        /// </summary>
        protected DataObjectEntryBase()
            : base()
        {
        }

        /// <summary>
        /// Constructor that takes a non-null DataObjectContext.
        /// </summary>
        /// <param name="ctx">DataObjectContext</param>
        /// <exception cref="ArgumentException">If the specified DataObjectContext is null.</exception>
        protected DataObjectEntryBase(DataObjectContextExtensions ctx)
        {

            // Check to make sure the DataObjectContext is valid.
            if (ctx == null)
            {
                // A null context is rejected here; the parameterless constructor is used to create
                // a detached entry.
                throw new ArgumentException("DataObjectContext must not be null.");
            }

            // Examine the DataObjectContext.
            this.ctx = ctx;

            // Get the embedded context ID.
            this.ctxId = ((DataObjectContextImpl)ctx).getContextId();
        }

        /// <summary>
        /// Returns the current DataObjectContext associated with this pooled stream.
        /// </summary>
        /// <returns>The current DataObjectContext or null if no DataObjectContext is currently applied.</returns>
        public DataObjectContext getContext()
        {
            return ctx;
        }

        /// <summary>
        /// Re-applies a DataObjectContext to this DataObjectEntry.
        /// </summary>
        /// <exception cref="ArgumentException">If the DataObjectContext provided is not compatible with the DataObjectContext already embedded in this entry.</exception>
        /// <param name="ctx">DataObjectContext</param>
        public void applyContext(DataObjectContext ctx)
        {

            // Validate the context.
            if (ctx == null)
            {
                throw new ArgumentException("DataObjectContext is null.");
            }
            // A different context cannot replace one already applied; applying the same one again
            // is allowed.
            if (this.ctx != null && this.ctx != ctx)
            {
                throw new ArgumentException("This SerializedEntry already has an applied DataObjectContext.");
            }

            // Unless compatibility checks are turned off, the context must carry the id captured
            // at construction; a detached entry keeps id 0.
            if (checkContextCompatibility && ctxId != ((DataObjectContextImpl)ctx).getContextId())
            {
                throw new ArgumentException("This SerializedEntry is incompatible with the specified DataObjectContext.");
            }

            this.ctx = (DataObjectContextExtensions)ctx;
        }

        /// <summary>
        /// Internal method to throw an exception if the context is not assigned, in preparation for any functions that require it.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if no context is currently assigned.</exception>
        protected void verifyContext()
        {
            if (this.getContext() == null)
            {
                throw new InvalidOperationException("The SerializedEntry is detached.  Re-apply the DataObjectContext using the applyContext() method.");
            }
        }

        /// <summary>
        /// Returns a toString() representation of the data in a SerializedEntry.
        /// </summary>
        /// <returns>
        /// A textual summary of the data in this SerializedEntry.
        /// </returns>
        protected string dataToString()
        {
            // At most MAX_DATA_TOSTRING_LENGTH bytes are shown, for example 256 of a 10000 byte
            // value; missing data gives an empty string.
            if (this.isHeap())
            {
                byte[] f = this.getDirectUnsafeArray();
                if (f == null)
                {
                    return "";
                }
                return ByteArray.ToString(f, MAX_DATA_TOSTRING_LENGTH);
            }
            else
            {
                // use XsByteBuffer 
                XsByteBuffer xsbf = this.getXsBuffer();
                if (xsbf == null)
                {
                    return "";
                }
                return ByteArray.ToString(xsbf, MAX_DATA_TOSTRING_LENGTH);
            }
        }

        /// <summary>
        /// Returns a pooled XsDataInputStream for reading the value portion of the SerializedEntry.  Using this method will
        /// produce better performance when reading the same SerializedEntry multiple times or when reading many
        /// SerializedEntries in batch because it will reuse the pooled input stream instead of allocating a new one.
        /// </summary>
        /// <remarks>
        /// <para>
        /// <b>IMPORTANT</b>: Never return a pooled input stream (XsDataInputStream) returned by either the
        /// getPooledInputStream() or getInputStream() method to a memory pool or to your own XsDataInputStream pool.  The SerializedEntry
        /// is completely responsible for managing the underlying XsDataInputStream resources itself.
        /// </para>
        /// <remarks>
        /// The returned XsDataInputStream should be considered disposed of as soon as one of two things happen:
        /// <OL>
        /// <LI>getPooledInputStream is called again to obtain another XsDataInputStream, or</para>
        /// <br>The ObjectGridEventListener.destroy() method returns.</LI>
        /// </OL>  Each call to getPooledInputStream() returns a new XsDataInputStream instance so together 
        /// <see cref="#releasePooledInputStream(XsDataInputStream)">releasePooledInputStream(XsDataInputStream)</see>
        /// and this method function like a SimpleObjectPool.as opposed
        /// to a Queue.  Each time this method is called, it is completely responsible for obtaining an XsDataInputStream ready for use.
        /// Calling this a second time ensures that the previous instance is available again.  
        /// </remarks>
        /// </remarks>
        /// <see cref="#releasePooledInputStream(XsDataInputStream)"></see>
        /// <returns>An XsDataInputStream opened to the beginning of this SerializedEntry.</returns>
        public abstract XsDataInputStream getPooledInputStream();

        /// <summary>
        /// Indicates whether the underlying data buffer is heap or direct.  After calling this method, you can safely cast an XsDataInputStream to
        /// either HeapInputStream or DirectInputStream based on the value returned by this method as long as none of the
        /// Serializer methods have been called between the isHeap() and the cast.
        /// </summary>
        /// <remarks>
        /// This method can usually be called without allocating memory.
        /// </remarks>
        /// <returns>True if the underlying buffer is heap, otherwise false if it is direct.</returns>
        public abstract bool isHeap();

        /// <summary>
        /// Returns the underlying heap-style memory array or null if the data resides in direct memory.
        /// </summary>
        /// <remarks>
        /// <p><b>IMPORTANT SERIALIZER NOTE: </b>The heap byte[] array obtained by this method is considered
        /// <b>unsafe</b> because it is not protected by any copy-on-write semantics and no guarantees are
        /// made that the byte[] returned will remain valid after other operations are called against this
        /// SerializedEntry.  </p>
        /// <p>If a copy of the byte[] is needed that will remain valid after other SerializedEntry operations, you
        /// must get a protected copy from XsByteArrayOutputStream.copyToByteArray() (see ObjectTransformer.serialize(stream, entry))</p>
        /// </remarks>
        /// <exception cref="IllegalStateException">If the data is currently in direct memory and no copy can be made.</exception>
        /// <returns>he backing heap byte[] array for the value or null if the data is in direct memory.  Offset it by getValueOffset()
        /// before using.</returns>
        public abstract byte[] getDirectUnsafeArray();

        /// <summary>
        /// Returns the underlying XsByteBuffer that contains
        /// the object. buffer may be heap-style memory array
        /// or direct memory.
        /// </summary>
        public abstract XsByteBuffer getXsBuffer();

        /// <summary>
        /// Deserializes the serialized value and returns the object.
        /// </summary>
        /// <remarks>
        /// This method will work on instances of SerializedEntry returned by the Serializer.getSerializedEntry()
        /// method as well as instances returned by the MapEventListener.getValue() method and both sides of the
        /// EntryEventListener.
        /// </remarks>
        /// <returns>The object value stored in this SerializedEntry</returns>
        public abstract T getObject<T>();

        /// <summary>
        /// Returns an XsDataInputStream for reading the value portion of the SerializedEntry.  This method should be
        /// avoided because it will require more memory allocations for accessing the data.  Instead, the getPooledInputStream()
        /// and releasePooledInputStream() methods should be used as a pair instead because the latter reuses
        /// XsDataInputStream instances.
        /// </summary>
        /// <returns>An XsDataInputStream that must be released by its close() method.  The XsDataInputStream must only be
        /// used while this DataObjectEntry is still valid.</returns>
        public abstract XsDataInputStream getInputStream();

    }
}
