using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Logging;
using Google.ProtocolBuffers;
using System;
using System.Threading;

namespace IBM.Ws.Caching.Xio
 {

    /// <summary>
    /// Async call which will hold the status and result of
    /// an SENT ask.
    /// </summary>
    class FutureImpl : ActorRefImpl , Future
     {
        /// <summary>
        /// Identifies this class to the logger factory, so the string must track the class name if
        /// it is renamed.
        /// </summary>
        private const String CLASSNAME = "FutureImpl";
        private static readonly ClientLogger LOGGER =
         ClientLogger.GetClientLogger("Client.Xio", CLASSNAME);

        /// <summary>
        /// Guards _result so a response and the timer cannot both complete the future; whichever
        /// takes the lock first with _result still null wins.
        /// </summary>
        protected Object _lock = new Object();
        protected MessageInfo _result;
        /// <summary>
        /// Starts unsignalled and is Set on completion and cleared only by Reset, so once a future
        /// completes every later Await returns at once until it is Reset.
        /// </summary>
        protected System.Threading.ManualResetEvent _condition =
         new System.Threading.ManualResetEvent(false);
        protected Callback _callback;
        protected XIOReferable _referable;
        private MessageInfoImpl _sentMessageInfo;
        private ChunkAllocator _chunkAllocator;

        private com.ibm.ws.xs.xio.protobuf.XIORef _targetXIORef;
        private long _currentTimeout;
        /// <summary>
        /// Null means no timeout has been armed yet; Await arms one on demand when given a positive
        /// timeout.
        /// </summary>
        private System.Threading.Timer timer = null;
        private bool timedOut = false;
        private XIOConnectionController xiocc = null;
        /// <summary>
        /// A reusable future stays in XIORegistry after completion; only non-reusable ones
        /// deregister themselves when they finish.
        /// </summary>
        private bool reusable;

      private DateTime startTime;

        /// <summary>
        /// Create a futuretimeout which will be registered with the timer
        /// until awaken. Note that this futuretimeout is still constructed
        /// even if there is no timeout specified because we are using futures
        /// not only to wait for response but get chunks attached to query
        /// responses which are not configured to wait for a response. These
        /// would be PutAll, Remove etc.
        /// </summary>
        /// <param name="timeout">
        /// the amount of time in milliseconds to wait before generating a callback
        /// indicating that the ask has timed out, if not positive, then no timeout should be used</param>
        public FutureImpl(long timeout, MessageInfo sentMessageInfo,
         com.ibm.ws.xs.xio.protobuf.XIORef xioRef)
        {
            _sentMessageInfo = (MessageInfoImpl)sentMessageInfo;
            _targetXIORef = xioRef;
            // A zero or negative timeout arms no timer here, so the future only completes on a
            // response or a later positive Await.
            if (0 < timeout)
            {
                _currentTimeout = timeout;
                // The timer fires once (period Infinite); the (int) cast truncates timeouts above
                // Int32.MaxValue milliseconds.
                timer = new System.Threading.Timer (
                 new System.Threading.TimerCallback(ResponseOrTimerCallback),
                 this, (int) timeout, Timeout.Infinite);
            }
            startTime = System.DateTime.Now;
        }

        public FutureImpl (bool reusable)
        {
            this.reusable = reusable;
        }

        /// <summary>
        /// Unlike the constructor, this leaves startTime untouched, so the elapsed time logged by
        /// Await counts from when the object was built.
        /// </summary>
        public void Reinit (long timeout, MessageInfo sentMessageInfo,
         com.ibm.ws.xs.xio.protobuf.XIORef xioRef)
        {
            _sentMessageInfo = (MessageInfoImpl)sentMessageInfo;
            _targetXIORef = xioRef;
            if (0 < timeout)
            {
                _currentTimeout = timeout;
                // Any timer from a previous use is replaced here without being disposed.
                timer = new System.Threading.Timer (
                 new System.Threading.TimerCallback(ResponseOrTimerCallback),
                 this, (int) timeout, Timeout.Infinite);
            }
        }
      //C# has a more capable threadpool which is allows us to use timers
      // instead of explicitly creating a thread
        public void ResponseOrTimerCallback(System.Object state)
        {

            //lock the future, to prevent a race condition with awaken
            if (LOGGER.IsEntryEnabled)
              LOGGER.Entry<FutureImpl>("ResponseOrTimerCallback: {0}", this);
            // The callback is captured inside the lock but invoked after releasing it, so user
            // code never runs while _lock is held.
            Callback cb = null;
            lock (_lock)
            {
                try
                {
                    // A null result means the response has not arrived yet; if it has, the timer
                    // firing late does nothing.
                    if (_result == null)
                    {
                        String objIdStr =
                         "{id: " + _id.Id + ", index: " + _id.Index + "}";

                        cb = _callback;

                        if (!reusable)
                            XIORegistry.DeRegister(_referable);

                        MessageInfo messageInfo = MessageInfoFactory.GetInstance().CreateMessageInfo();

                        IBM.Ws.Caching.Transport.XIOTargetServer client =
                         _sentMessageInfo.GetXsTargetServer();
                        // Prefer the resolved target server for the message text and fall back to
                        // the raw endpoint id when none was recorded.
                        String clientStr = (client != null) ?
                         client.ToString() :
                         XIOProtobufCommonMsgUtil.getStringReadableEndpoint(
                          _targetXIORef.EndpointId);

                        String msgStr = _sentMessageInfo.GetMessage(false).GetType().Name;
                        msgStr += "/reqId=" +
                         _sentMessageInfo.GetRequestID();
                        MessageTimeOutException messageTimeOutException =
                         new MessageTimeOutException(msgStr + " await timeout after " +
                         this._currentTimeout + " ms contacting " + clientStr +
                         " sender " +
                         XIOProtobufCommonMsgUtil.getStringReadableEndpoint(
                         _sentMessageInfo.getSenderEndpointId()) +
                         " waiter " +
                         objIdStr);
                        // Attaches the endpoint only when one is present and non-empty, so failure
                        // handling can see which server timed out.
                        if (_targetXIORef.HasEndpointId &&
                         !_targetXIORef.EndpointId.IsEmpty)
                            messageTimeOutException.setCausedByEndpointId(
                             _targetXIORef.EndpointId.ToByteArray());
                        messageInfo.SetCausedBy(messageTimeOutException);

                        _result = messageInfo;
                        // Must be set before Awaken so a waiter woken by the event reads false
                        // from Await.
                        timedOut = true;
                        if (LOGGER.IsDebugEnabled)
                            LOGGER.Debug("ResponseOrTimerCallback: this=" + this +
                             "; " + messageTimeOutException.Message);

                        //we have a response or timed out, awaken and notify all waiting...
                        Awaken();

                    }
                }
                catch (Exception e)
                {
                    // If building the timeout message itself fails, the future still completes as
                    // timed out, carrying that exception, so waiters are not left blocked.
                    if (LOGGER.IsDebugEnabled)
                        LOGGER.Debug<FutureImpl, Type, String>("ResponseOrTimerCallback: Error creating timeout exception: {0} {1} {2}", this, e.GetType(), e.Message);
                    MessageInfo messageInfo = MessageInfoFactory.GetInstance().CreateMessageInfo();
                    messageInfo.setException(e);
                    _result = messageInfo;
                    timedOut = true;
                    Awaken();
                }
            }
            if (cb != null)
            {
                try
                {
                    // On timeout the callback is run on the timer thread with OnComplete and then
                    // OnFailure, whereas a response goes through the callback queue.
                    cb.OnComplete(_result, _sentMessageInfo, this);
                    cb.OnFailure(_result.GetException());
                }
                catch (Exception e)
                {
                    LOGGER.FirstFail<FutureImpl, Type, String>("ResponseOrTimerCallback: Error invoking callback on timeout: {0} {1} {2}", this, e.GetType(), e.Message);
                }
            }

        }

        /// <summary>
        /// Wait up to the specified number of milliseconds for either the future id for this
        /// context to be completed (because a response was received) or a timeout.
        /// If a 0 timeout or a negative timeout is specified, this method waits indefinitely.
        /// </summary>
        /// <returns>true if a reply was received and false if either the timer expired or the
        /// user indicated that this method should return by some other means</returns>
        public bool Await(long timeout)
        {
            if (LOGGER.IsEntryEnabled)
              LOGGER.Entry<FutureImpl, long, long>("Await: this={0}, timeout={1}, futureTimeout={2}", this, timeout, this._currentTimeout);
            // A zero or negative timeout leaves any existing timer as it is and then blocks until
            // something else completes the future.
            if (0 < timeout)
            {
                //Optimization -- Not all messages need an await, so we can save the overhead of creating the timer.
                //This will commonly happen when we want to create a batch of messages by doing the await at the end.
                if (timer == null)
                {
                    this._currentTimeout = timeout;
                    timer = new System.Threading.Timer (
                     new System.Threading.TimerCallback(ResponseOrTimerCallback),
                     this, (int) timeout, Timeout.Infinite);
                }
                else if (timeout != this._currentTimeout)
                {
                    if (LOGGER.IsDebugEnabled)
                        LOGGER.Debug("Await: this=" + this + "; existing timeout using " +
                         this._currentTimeout + "instead of " + timeout);
                }
            }

            IBM.Ws.Caching.Properties.ClientProperties cp;
            // Thread-pool levels are checked before blocking, and only when a connection
            // controller has been attached.
            if (null != xiocc)
            {
            	cp = xiocc.GetProperties();
            	IBM.Ws.Caching.Utils.XioDotNetUtils.CheckAndLogThreadPoolLevels(cp.ThreadpoolMonitorMinLevelThresholdPercent, cp.ThreadpoolMonitorRepeatCountUntilLog);
            }

            // Blocks with no limit of its own; the timeout is enforced only by the timer calling
            // Awaken.
            _condition.WaitOne();
            Boolean result = !timedOut;
            if (LOGGER.IsDebugEnabled)
              LOGGER.Debug<FutureImpl, double>("{0} took {1} ms", this, (System.DateTime.Now - startTime).TotalMilliseconds);
            if (LOGGER.IsExitEnabled)
              LOGGER.Exit<FutureImpl, Boolean>("Await: this={0}; {1}", this, result);
            return result;
        }

        /// <summary>
        /// Wait until a timeout or a response is received.
        /// </summary>
        /// <returns>true if a reply was received and false if either the timer expired or the
        /// user indicated that this method should return by some other means</returns>
        public Boolean Await()
        {
            return Await(0);
        }

        /// <summary>
        /// Get the response from the connection called, wait up to the timeout
        /// of the sent message and then return either the response
        /// or a message carrying the timeout failure.
        /// </summary>
        /// <returns>response or a message carrying the failure</returns>
        public MessageInfo Get()
        {
            // Uses the sent message's own timeout; Get throws if _sentMessageInfo has been cleared
            // by Reset.
            Await(_sentMessageInfo.GetTimeout());
            return _result;
        }

        /// <summary>
        /// Get the response from the connection called, wait up to the timeout
        /// specified as an argument and then return either the response
        /// or a message carrying the timeout failure.
        /// </summary>
        /// <param name="timeout">wait time in milliseconds for response</param>
        /// <returns>response or a message carrying the failure</returns>
        public MessageInfo Get(long timeout)
        {
            Await(timeout);
            return _result;
        }

        /// <summary>
        /// Check whether or not the ask has completed (either due to getting
        /// a response, or because the timeout expired.)
        /// </summary>
        /// <returns>true if the ask has completed</returns>
        public Boolean IsComplete()
        {
            // True for both a real response and a timeout, since both set _result.
            return !(null == _result);
        }

        /// <summary>
        /// Let the waiting threads know that the future is done.
        /// Typically called from the Timer to let the waiting threads know
        /// that the timeout has expired or by the receive method when a response has arrived
        /// </summary>
        public void Awaken()
        {
            _condition.Set();
        }

        /// <summary>
        /// Packages a response callback so it can run on the queue thread rather than the receiving
        /// one.
        /// </summary>
        internal class CallbackRunner : Runnable {
            protected Callback cb;
            protected MessageInfo result;
            protected MessageInfo sentMessageInfo;
            protected FutureImpl future;
            protected bool success;

            public CallbackRunner (
             Callback callBack, MessageInfo result, MessageInfo sentMessageInfo, FutureImpl f, bool success)
            {
                cb = callBack;
                this.result = result;
                this.sentMessageInfo = sentMessageInfo;
                future = f;
                this.success = success;
            }

            public Callback getCallback ()
            {
                return cb;
            }

            public void run ()
            {
                try
                {
                    cb.OnComplete(result, sentMessageInfo, future);
                    if (success)
                        cb.OnSuccess(result.GetMessage());
                    else
                        cb.OnFailure(result.GetException());
                }
                catch (System.Exception e)
                {
                    LOGGER.FirstFailException("run-callback:" + cb, e);
                    if (LOGGER.IsDebugEnabled)
                        LOGGER.Debug("Error invoking callback from run; " + e);
                    // A callback that threw during success handling gets a second notice through
                    // OnFailure; a failure callback that throws is only logged.
                    if (success)
                    {
                        if (LOGGER.IsDebugEnabled)
                            LOGGER.Debug("Message success but error invoking callback: " + e);
                        cb.OnFailure(e);
                    }
                }
            }
         }

      /// <summary>
      /// This method is called by the XIO library to notify us about a response.
      /// </summary>
      /// <param name="messageInfo">message</param>
      public void Receive(MessageInfo messageInfo)
      {
          if (LOGGER.IsEntryEnabled)
              LOGGER.Entry("Receive: this=" + this);
          Callback cb = null;
          lock (_lock)
          {
              try
              {
                  // A response arriving after a timeout is not delivered; its chunks are released
                  // instead so the buffers are not leaked.
                  if (_result == null)
                  {

                      //Dispose the timer.
                      if(timer != null) //If set to null, that means that we have no timeout to deal with.
                          timer.Dispose();

                      // Captured under the lock and queued after it, in the same pattern as the
                      // timer path.
                      cb = _callback;

                      if (!reusable)
                          XIORegistry.DeRegister(_referable);

                      //message is the return of a remote action.
                      _result = messageInfo;

                      Awaken();
                  }
                  else
                  {
                      if (LOGGER.IsDebugEnabled)
                          LOGGER.Debug(
                           "Receive: Message received after timeout, releasing chunks for message: " +
                           messageInfo);
                      // this scenario is an error case.
                      if (messageInfo != null)
                      {
                          XsByteBufferUtilsInternal.releaseBufferArray(messageInfo.GetChunks());
                          messageInfo.SetChunks(null);
                      }
                  }
              }
              catch (Exception e)
              {
                  if (LOGGER.IsDebugEnabled)
                      LOGGER.Debug<FutureImpl, Type, String>("Receive: this={0}; Error handling received msg: {1} {2}", this, e.GetType(), e.Message);
                  MessageInfo messageInfo2 = MessageInfoFactory.GetInstance().CreateMessageInfo();
                  messageInfo2.setException(e);
                  _result = messageInfo2;
                  Awaken();
              }
          }
          // Always queued as success, even if handling the message failed and _result carries an
          // exception.
          if (cb != null)
              XIOQueueManager.queueCallback(new CallbackRunner(cb, _result, messageInfo, this, true));
          if (LOGGER.IsExitEnabled)
              LOGGER.Exit("Receive: this=" + this);
      }

        public void setCallback(Callback c)
        {
          _callback = c;
        }

        public void setReferable(XIOReferable r)
        {
          _referable = r;
        }

       public void setChunkAllocator(ChunkAllocator chunkAllocator)
       {
         _chunkAllocator = chunkAllocator;
       }

       public ChunkAllocator getChunkAllocator()
       {
         return _chunkAllocator;
       }

       /// <summary>
       /// ToString override
       /// </summary>
       public override String ToString ()
       {
         System.Text.StringBuilder ts = new System.Text.StringBuilder();
         ts.Append(this.GetType().Name);
         ts.Append('@');
         ts.Append(GetHashCode());
         ts.Append('[');
         String messageClass = "null";
         if (null != _sentMessageInfo)
         {
           IMessage message = _sentMessageInfo.GetMessage(false);
           if (null != message)
             messageClass = message.GetType().Name;
         }
         ts.Append(messageClass);
         ts.Append(']');
         return ts.ToString();
       }

       public Boolean hasCallback()
       {
         return (null != _callback);
       }

       public void setXiocc(XIOConnectionController xiocc)
       {
         this.xiocc = xiocc;
       }

       public XIOConnectionController getXiocc()
       {
         return this.xiocc;
       }

       /// <summary>
       /// Clears per-request state so a reusable future can be Reinit'd; the timer is disposed,
       /// timedOut is cleared and the event is reset.
       /// </summary>
       public void Reset ()
       {
            _callback = null;
            _chunkAllocator = null;
            _sentMessageInfo = null;
            _targetXIORef = null;
            _currentTimeout = 0;
            xiocc = null;
            if (timer != null)
                timer.Dispose();
            timer = null;
            timedOut = false;
            _condition.Reset();
            _result = null;
       }


       /// <summary>
       /// Reusable futures do not deregister on completion, so the owner must call this.
       /// </summary>
       public void DeRegister()
       {
          XIORegistry.DeRegister (this._referable);
       }
    }
}
