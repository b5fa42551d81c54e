using System;
using System.Linq;
using System.Threading;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Diagnostics;

using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Transport
{
    /// <summary>
    /// Wraps the stream of one pooled TcpClient. It allows at most one asynchronous read and one
    /// asynchronous write at a time. Each asynchronous operation that has a timer gets a one-shot
    /// timeout, and the timeout closes the whole parent connection rather than just the stream. Any
    /// error sets parent.ShouldClose, so the pool closes the connection instead of reusing it.
    /// </summary>
    internal class TcpClientStream : Stream
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "TcpClientStream");

        private TcpClient parent;
        private Stream stream;

        private bool writeActive;
        private AsyncCallback writeCB;
        private Timer writeTimer;
        /// <summary>
        /// Operation counter for writes. BeginWrite captures the current value for its timer, and
        /// the blocking Write and EndWrite increment it. A timer only acts if the value is
        /// unchanged, so a late timer from a write that has already ended does nothing. This object
        /// is also the lock shared by HandleWriteTimeout and WriteCallback.
        /// </summary>
        private WrappingAtomicInteger writeID = new WrappingAtomicInteger();

        private bool readActive;
        private AsyncCallback readCB;
        private Timer readTimer;
        private WrappingAtomicInteger readID = new WrappingAtomicInteger();
        
        /// <summary>
        /// These counters only appear in ToString and count asynchronous operations that got a
        /// timer.
        /// </summary>
        private long numAsyncReads;
        private long numAsyncWrites;
        private DateTime readStart;
        
        #region - - - - - - - - - - Methods - - - - - - - - - -

        internal TcpClientStream(TcpClient inputParent, Stream inputStream)
        {
            this.parent = inputParent;
            this.stream = inputStream;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('[');
            sb.Append(this.parent.ToString());
            sb.Append(" write=").Append(this.writeActive).Append('/').Append(this.writeID.Get());
            sb.Append('/').Append(this.numAsyncWrites);
            sb.Append(" read=").Append(this.readActive).Append('/').Append(this.readID.Get());
            sb.Append('/').Append(this.numAsyncReads);
            sb.Append(']');
            return sb.ToString();
        }

        #region - - - - - - - - - Write - - - - - - - - - -

        /// <summary>
        /// Performs a blocking write
        /// </summary>
        /// <param name="data">A byte array containing the data to send.</param>
        /// <param name="offset">An integer value indicating the position in the data buffer at which to begin sending data.</param>
        /// <param name="length">An integer value specifying the number of bytes to send.</param>
        public override void Write(byte[] data, int offset, int length)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Blocking write ({0}) {1}", length, this);
            }
            if (!this.parent.Connected)
            {
                throw new SocketException((int)SocketError.NotConnected);
            }
            try
            {
                // Incrementing here invalidates any timer still pending from an earlier
                // asynchronous write.
                this.writeID.GetAndIncrement();
                this.stream.Write(data, offset, length);
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error {0} '{1}', {2}", e.GetType(), e.Message, this);
                }
                // Marking the parent makes Release close it instead of handing a half-written
                // connection to the next user.
                this.parent.ShouldClose = true;
                throw;
            }
        }

        /// <summary>
        /// Begin an asynchronous operation to send data to the TCP.
        /// </summary>
        /// <param name="data">A byte array containing the data to send.</param>
        /// <param name="offset">An integer value indicating the position in the data buffer at which to begin sending data.</param>
        /// <param name="length">An integer value specifying the number of bytes to send.</param>
        /// <param name="callback">An optional AsyncCallback delegate. The delegate is invoked when the operation has completed.</param>
        /// <param name="state">An optional application or object state information, which is distinct from the operation state. 
        /// This object is passed to the completion callback delegate when the operation completes.</param>
        /// <returns>An IAsyncResult that represents the asynchronous write, which could still be pending. 
        /// If IAsyncResult.CompletedSynchronously is false, you must call End Write to complete the request.</returns>
        public override IAsyncResult BeginWrite(byte[] data, int offset, int length, AsyncCallback callback, object state)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Begin write ({0}) {1}", length, this);
            }
            if (!this.parent.Connected)
            {
                throw new SocketException((int)SocketError.NotConnected);
            }
            // A second BeginWrite before the first completes is rejected, because there is only
            // one writeCB and one writeTimer slot.
            if (this.writeActive)
            {
                throw new SocketException((int)SocketError.AlreadyInProgress);
            }
            try
            {
                // This flag must be set before stream.BeginWrite. The completion can run
                // WriteCallback on another thread before BeginWrite returns, and the callback is
                // what clears the flag.
                this.writeActive = true;
                this.writeCB = callback;
                // The id is taken before the write starts, so a timer only matches this write
                // until EndWrite increments the counter.
                int id = this.writeID.Get();
                IAsyncResult result = this.stream.BeginWrite(data, offset, length, WriteCallback, state);
                // On synchronous completion, WriteCallback returns early. So the flag is cleared
                // here, no timer is created, and the caller's callback is never invoked; the
                // caller must check CompletedSynchronously.
                if (result.CompletedSynchronously)
                {
                    this.writeActive = false;
                }
                else
                {
                    this.numAsyncWrites++;
                    // This is a one-shot timer: the due time is parent.WriteTimeout in
                    // milliseconds, and Timeout.Infinite disables repeats.
                    this.writeTimer = new Timer(this.HandleWriteTimeout, id, this.parent.WriteTimeout, Timeout.Infinite);
                }
                return result;
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error {0} '{1}', {2}", e.GetType(), e.Message, this);
                }
                this.parent.ShouldClose = true;
                throw;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It only acts if no later operation has bumped writeID and
        /// the write is still active. Closing the parent makes the pending write fail, and EndWrite
        /// reports that failure as TimedOut.
        /// </summary>
        internal void HandleWriteTimeout(object state)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Write timeout for id {0} on {1}", state, this);
            }
            // Taking the same lock as WriteCallback means only one of completion and timeout
            // clears writeActive.
            lock (this.writeID)
            {
                if ((int)state == this.writeID.Get() && this.writeActive)
                {
                    this.writeActive = false;
                    try
                    {
                       // No caller is waiting on this thread, so a failure while closing is only
                       // logged.
                       this.parent.Close();
                    }
                    catch (Exception e)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Error closing on timeout, {0} '{1}', {2}", e.GetType(), e.Message, this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// End a call to BeginSend.
        /// </summary>
        /// <param name="result">The pending asynchronous Send request. You obtain this object from the Begin Send call.</param>
        public override void EndWrite(IAsyncResult result)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("End write {0}", this);
            }
            // The counter is incremented before ending the write, so a timer that fires from now
            // on no longer matches.
            this.writeID.GetAndIncrement();
            try
            {
                this.stream.EndWrite(result);
                // The write may have finished after the timeout closed the socket, so success
                // alone does not prove the connection is usable.
                if (!this.parent.Connected)
                {
                    throw new SocketException((int)SocketError.NotConnected);
                }
            }
            catch (ObjectDisposedException e)
            {
                // A timer that was never cleared means the timeout handler won and closed the
                // parent, so the disposal is reported as TimedOut. Only other disposals set
                // ShouldClose here.
                if (this.writeTimer != null)
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Unexpected socket disposed error, {0} '{1}', {2}", e.GetType(), e.Message, this);
                }
                this.parent.ShouldClose = true;
                throw new SocketException((int)SocketError.ConnectionAborted);
            }
            catch (IOException e)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error {0} '{1}', {2}", e.GetType(), e.Message, this);
                }
                this.parent.ShouldClose = true;
                throw;
            }
        }

        /// <summary>
        /// Handle the async=true return from async call
        /// </summary>
        /// <param name="result"></param>
        public void WriteCallback(IAsyncResult result)
        {
            // Synchronous completions are handled in BeginWrite; the caller's callback is not
            // invoked for them.
            if (result.CompletedSynchronously) return;
            lock (this.writeID)
            {
                // If the timeout already cleared the flag, the timer is left in place. EndWrite
                // relies on that to report TimedOut.
                if (this.writeActive)
                {
                    this.writeActive = false;
                    if (this.writeTimer != null)
                    {
                        this.writeTimer.Dispose();
                        this.writeTimer = null;
                    }
                }
            }
            // The caller's callback is invoked outside the lock, so it may call EndWrite or start
            // the next write.
            AsyncCallback cb = this.writeCB;
            if (cb != null) cb(result);
        }
        
        /// <summary>
        /// Returns the parent connection to the pool; this stream must not be used after calling
        /// it.
        /// </summary>
        public void Release()
        {
            parent.Release();
        }
        #endregion - - - - - - - - - - Write - - - - - - - - - -

        #region - - - - - - - - - - Read - - - - - - - - - -

        /// <summary>
        /// Implements read as a block operation. Blocks until read data or a error is returned.
        /// </summary>
        /// <param name="output">The byte[] buffer to read data into.</param>
        /// <param name="offset">The offset to start reading data into.</param>
        /// <param name="length">The maximum number of bytes to read.</param>
        /// <returns>The actual number of bytes read, zero signals the stream is closed and no more data is available.</returns>
        public override int Read(byte[] output, int offset, int length)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Blocking read ({0}) {1}", length, this);
            }
            if (!this.parent.Connected)
            {
                throw new SocketException((int)SocketError.NotConnected);
            }
            try
            {
                // Invalidates any pending timer from an earlier asynchronous read, in the same way
                // as writeID.
                readID.GetAndIncrement();
                int rc = this.stream.Read(output, offset, length);
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("Read rc={0}", rc);
                }
                return rc;
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error {0} '{1}', {2}", e.GetType(), e.Message, this);
                }
                this.parent.ShouldClose = true;
                throw;
            }
        }

        /// <summary>
        /// Implements read byte as a blocking operation. Blocks until read data or a error is returned.
        /// </summary>
        /// <returns>The byte read, or -1 at the end of the stream.</returns>
        public override int ReadByte()
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Blocking read byte for {0}", this);
            }
            if (!this.parent.Connected)
            {
                throw new SocketException((int)SocketError.NotConnected);
            }
            try
            {
                this.readID.GetAndIncrement();
                int rc = this.stream.ReadByte();
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("Read rc={0}", rc);
                }
                return rc;
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error {0} '{1}', {2}", e.GetType(), e.Message, this);
                }
                this.parent.ShouldClose = true;
                throw;
            }
        }

        /// <summary>
        /// Uses the parent's read timeout; the overload below also accepts -1 for no timer.
        /// </summary>
        public override IAsyncResult BeginRead(byte[] output, int offset, int length, AsyncCallback callback, object state)
        {
            return this.BeginRead(output, offset, length, callback, state, this.parent.ReadTimeout);
        }

        /// <summary>
        /// Starts an asynchronous read request.
        /// This function will be marked complete when at least one byte has been read or throw an exception for an error condition.
        /// This function can complete synchronously or asynchronously.
        /// In the later case, the state parameter will contain an AsyncResult with a completed event handle.
        /// </summary>
        /// <param name="output">The byte[] buffer to read data into.</param>
        /// <param name="offset">The offset to start reading data into.</param>
        /// <param name="length">The maximum number of bytes to read.</param>
        /// <param name="callback">The method to call back once the read is complete.</param>
        /// <param name="state">The state information to pass to the callback/completion.</param>
        /// <returns>An async result to deal with this operation.</returns>
        public virtual IAsyncResult BeginRead(byte[] output, int offset, int length, AsyncCallback callback, object state, int timeout)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Begin read ({0}) {1}", length, this);
            }
            if (!this.parent.Connected)
            {
                throw new SocketException((int)SocketError.NotConnected);
            }
            // Only one asynchronous read may be outstanding, because readCB and readTimer hold a
            // single operation.
            if (this.readActive)
            {
                throw new SocketException((int)SocketError.AlreadyInProgress);
            }
            try
            {
                // This must be set before stream.BeginRead, since ReadCallback may run on another
                // thread before the call returns.
                this.readActive = true;
                this.readCB = callback;
                int id = this.readID.Get();
                // readStart is only used to log how long the read took on completion or timeout.
                this.readStart = DateTime.Now;
                IAsyncResult result = this.stream.BeginRead(output, offset, length, ReadCallback, state);
                // On synchronous completion, no timer is started and the caller's callback is
                // never invoked.
                if (result.CompletedSynchronously)
                {
                    this.readActive = false;
                }
                else if (-1 != timeout)
                {
                    this.numAsyncReads++;
                    this.readTimer = new Timer(HandleReadTimeout, id, timeout, Timeout.Infinite);
                }
                return result;
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error {0} '{1}', {2}", e.GetType(), e.Message, this);
                }
                this.parent.ShouldClose = true;
                throw;
            }
        }

        /// <summary>
        /// Same rules as HandleWriteTimeout. The timer only closes the parent if readID is
        /// unchanged and the read is still active.
        /// </summary>
        internal void HandleReadTimeout(object state)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Read timeout for id {0} on {1}", state, this);
            }
            lock (this.readID)
            {
                if ((int)state == readID.Get() && readActive)
                {
                    if (logger.IsTraceEnabled)
                    {
                        logger.Trace("Read timeout, {0}, {1}", DateTime.Now - this.readStart, this);
                    }
                    this.readActive = false;
                    try
                    {
                        this.parent.Close();
                    }
                    catch (Exception e)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Error closing on timeout, {0} '{1}', {2}", e.GetType(), e.Message, this);
                        }
                    }
                }
            }
        }

        public override int EndRead(IAsyncResult result)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Finishing read for {0}", this);
            }
            // The counter is incremented before ending the read, so a timer firing after this
            // point does nothing.
            this.readID.GetAndIncrement();
            try
            {
                int rc = this.stream.EndRead(result);
                // Zero bytes means the peer closed the connection. The count is still returned,
                // but the connection will not be reused.
                if (rc == 0)
                {
                    this.parent.ShouldClose = true;
                }
                if (!this.parent.Connected)
                {
                    throw new SocketException((int)SocketError.NotConnected);
                }
                return rc;
            }
            catch (ObjectDisposedException e)
            {
                // A leftover timer means the timeout closed the parent, so the disposal is
                // reported as TimedOut.
                if (this.readTimer != null)
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Unexpected socket disposed error, {0} '{1}', {2}", e.GetType(), e.Message, this);
                }
                this.parent.ShouldClose = true;
                throw new SocketException((int)SocketError.ConnectionAborted);
            }
            catch (IOException e)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error {0} '{1}', {2}", e.GetType(), e.Message, this);
                }
                this.parent.ShouldClose = true;
                throw;
            }
        }

        public void ReadCallback(IAsyncResult result)
        {
            if (result.CompletedSynchronously) return;
            lock (this.readID)
            {
                // If the timeout already cleared the flag, the timer is kept so EndRead can report
                // TimedOut.
                if (this.readActive)
                {
                    if (logger.IsTraceEnabled)
                    {
                        logger.Trace("Read complete, {0}, {1}", DateTime.Now - this.readStart, this);
                    }
                    this.readActive = false;
                    if (this.readTimer != null)
                    {
                        this.readTimer.Dispose();
                        this.readTimer = null;
                    }
                }
            }
            // Invoked outside the lock so the callback can call EndRead or begin another read.
            AsyncCallback cb = this.readCB;
            if (cb != null) cb(result);
        }
        #endregion - - - - - - - - - - Read - - - - - - - - - -

        #region - - - - - - - - - - Pass through to base stream - - - - - - - - - -

        /// <summary>
        /// Closes only the inner stream. The parent is flagged so the pool closes it on release
        /// rather than reusing it.
        /// </summary>
        public override void Close()
        {
            this.parent.ShouldClose = true;
            stream.Close();
        }

        public override void SetLength(long value)
        {
            stream.SetLength(value);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return stream.Seek(offset, origin);
        }

        public override void Flush()
        {
            stream.Flush();
        }

        public override long Position
        {
            get
            {
                return stream.Position;
            }
            set
            {
                stream.Position = value;
            }

        }

        public override long Length
        {
            get { return stream.Length; }
        }

        public override bool CanWrite
        {
            get { return stream.CanWrite; }
        }

        public override bool CanRead
        {
            get { return stream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return stream.CanSeek; }
        }
        #endregion - - - - - - - - - - Pass through to base stream - - - - - - - - - -

        #endregion = = = = = = = = = = Methods = = = = = = = = = =
    }
}
