using System;
using System.Collections;
using System.Collections.Generic;

using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching.Security;

using IBM.Ws.Caching.Xio;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Client-side transaction callback that forwards the read/write work of a transaction
    /// to the remote server and processes the responses.
    /// </summary>
    sealed class RemoteTransactionCallbackImpl : RemoteTransactionCallback, TransactionCallback
    {
        private static readonly ClientLogger Log = ClientLogger.GetClientLogger(
            "Client.Xio.Transaction", "RemoteTransactionCallbackImpl");

        /// <summary>
        /// Operation codes of the commit, flush, map flush and rollback requests, indexed by send mode.
        /// </summary>
        private static readonly int[] requestOperations =
              { SystemEventTypeCatalog.TX_COMMIT_OPERATION,
                SystemEventTypeCatalog.TX_SESSIONFLUSH_OPERATION,
                SystemEventTypeCatalog.TX_MAPFLUSH_OPERATION,
                SystemEventTypeCatalog.TX_ROLLBACK_OPERATION
              };

        // Async Message Helper constants
        private static int OUTGOING_MSG = 0;
        private static int RESPONSE_EVT = 1;

        private static readonly UUID clientUUID = new UUID();

        static internal UUID getClientUUID()
        {
            return RemoteTransactionCallbackImpl.clientUUID;
        }

        /// <summary>
        /// The customer's transaction callback.
        /// </summary>
        private readonly TransactionCallback customerTCB;
        /// <summary>
        /// The name of the owning ObjectGrid.
        /// </summary>
        private readonly string ivObjectGridName;
        /// <summary>
        /// The client security context.
        /// </summary>
        readonly private ClientSecurityContext clientSecurityContext;
        /// <summary>
        /// flag for security
        /// </summary>
        readonly private bool isSecurityEnabled;
        /// <summary>
        /// The transaction context slot.
        /// </summary>
        readonly private int ivClientTransactionContextSlot;
        /// <summary>
        /// The message handler.
        /// </summary>
        readonly private ClientCoreMessageHandler ivMessageHandler;
        /// <summary>
        /// The client's id.
        /// </summary>
        readonly private short clientID;
        /// <summary>
        /// Flag that indicates whether we are using XIO
        /// </summary>
        readonly private bool xioEnabled;

        /// <summary>
        /// Constructs a RemoteTransactionCallback
        /// </summary>
        /// <param name="objectGrid">the objectGridImpl owning this object</param>
        /// <param name="configuredTCB">the config- customer's transaction callback.</param>
        /// <param name="clientID">client id.</param>
        /// <param name="csc">the client security context.</param>
        /// <param name="messageHandler">the message handler to use.</param>
        internal RemoteTransactionCallbackImpl(ObjectGridImpl objectGrid,
                                         TransactionCallback configuredTCB,
                                         short clientID, ClientSecurityContext csc,
                                         ClientCoreMessageHandler messageHandler)
        {
            if (Log.IsEntryEnabled)
            {
                Log.Entry("RemoteTransactionCallbackImpl");
            }

            this.ivObjectGridName = objectGrid.getName();
            // The slot number reserved here is shared by every transaction of this grid and holds
            // each transaction's ClientTransactionContext.
            this.ivClientTransactionContextSlot = objectGrid.reserveSlot("IBM_TXID");
            // When the default callback is configured, it is stored as null, so the rest of the
            // class treats that case as if no customer callback exists.
            this.customerTCB = (configuredTCB == ObjectGridImpl.defaultTransactionCallback) ? null : configuredTCB;
            this.clientID = clientID;
            this.clientSecurityContext = csc;
            this.isSecurityEnabled = csc != null && csc.isSecurityEnabled();
            this.ivMessageHandler = messageHandler;
            this.xioEnabled = objectGrid.getTransportType() == XsTransportType.XIO;

            if (Log.IsExitEnabled)
            {
                Log.Exit("RemoteTransactionCallbackImpl = ivObjectGridName:" + this.ivObjectGridName + " ivClientTransactionContextSlot:"
                + this.ivClientTransactionContextSlot
                + " customerTCB:" + customerTCB
                + " this.client.ID:" + this.clientID
                + " clientSecurityContext:" + this.clientSecurityContext + " isSecurityEnabled:" + this.isSecurityEnabled + " ivMessageHandler:" + ivMessageHandler);
            }
        }

        /// <summary>
        /// The initialize() method is called then the ObjectGrid is opened.  Since there 
        /// can be multiple ObjectGrids, there could be multiple calls of this method.
        /// </summary>
        /// <param name="og"> the ObjectGrid being opened.</param>
        public void initialize(ObjectGrid og)
        {
            if (Log.IsEntryEnabled)
            {
                Log.Entry("initialize");
            }

            // Initialize the CustomerTCB if there is one
            if (this.customerTCB != null)
            {
                this.customerTCB.initialize(og);
            }

            if (Log.IsExitEnabled)
            {
                Log.Exit("initialize");
            }
        }

        /// <summary>
        /// {@inheritDoc}
        /// </summary>
        public bool isExternalTransactionActive(Session session)
        {
            SessionImpl sessionImpl = session as SessionImpl;

            // While session attribute 4 or 11 is set, the customer callback is never asked and no
            // external transaction is reported. Attribute 4 also keeps the customer callback out
            // of begin, commit and rollback.
            if (customerTCB == null || sessionImpl.isSessionAttributeSet(4) || sessionImpl.isSessionAttributeSet(11))
                return false;

            return this.customerTCB.isExternalTransactionActive(session);
        }

        /// <summary>
        /// The begin method is called on the client when a transaction begins.
        /// It creates the client transaction context for the transaction and invokes
        /// the configured customer transaction callback, if any.
        /// </summary>
        /// 
        /// <param name="id">
        /// The ID of the transaction that will be committed
        /// </param>
        public void begin(TxID id)
        {
            if (Log.IsEntryEnabled)
            {
                Log.Entry("begin (Remote TCB) for TxID: " + id
                    + " wt " + id.getSession().isWriteThroughEnabled());
            }

            // The context must be stored in the slot before any request is made, since every send
            // path reads it back from this slot.
            id.putSlot(ivClientTransactionContextSlot, new ClientTransactionContext(id));

            // If the customized transaction callback was configured in the ObjectGridConfiguration
            // then invoke the customized begin() call.
            if (this.customerTCB != null && !((SessionImpl)id.getSession()).isSessionAttributeSet(4))
            {
                this.customerTCB.begin(id);
            }

            if (Log.IsExitEnabled)
            {
                Log.Exit("begin (Remote TCB) for TxID: " + id);
            }
        }

        /// <summary>
        /// For Local Cache Partitions using Parallel Transaction Processing, this method may be 
        /// called instead of the begin method.
        /// </summary>
        /// <param name="id">The ID of the transaction that will be committed</param>
        public void beginParallel(TxID id)
        {
            if (Log.IsEntryEnabled)
            {
                Log.Entry("begin parallel (Remote TCB) for TxID: " + id
                    + " wt " + id.getSession().isWriteThroughEnabled());
            }

            id.putSlot(ivClientTransactionContextSlot, new ClientTransactionContext(id));

            if (Log.IsExitEnabled)
            {
                Log.Exit("begin parallel (Remote TCB) for TxID: " + id);
            }
        }
       
        /// <summary>
        /// For Local Cache Partitions using Parallel Transaction Processing, this method will always be 
        /// called instead of the commit method.
        /// </summary>
        /// <param name="id">The ID of the transaction that will be committed</param>
        public void commitParallel(TxID id)
        {
            if (Log.IsEntryEnabled)
            {
                Log.Entry("commit parallel (Remote TCB) - process beginning for TxID: " + id
                    + " wt " + id.getSession().isWriteThroughEnabled());
            }

            // We ignore the tranContext object, since the operations were executed in parallel.

            getClientTransactionContext(id);
            //we do not send request for the parallel transaction, we just clean up the slot.
            cleanUpSlots(id);

            if (Log.IsExitEnabled)
            {
                Log.Exit("commit parallel (Remote TCB) - commit for TxID: " + id + " processing complete.");
            }
        }

        /// <summary>
        /// The commit method is called on the client during the commit process.  
        /// For a read/write transaction it sends the commit request to the server and processes
        /// the response, then invokes the configured customer transaction callback, if any,
        /// and clears the transaction context.
        /// Failures are reported as a 
        /// <see cref="IBM.VeltaNor.Caching.TransactionCallbackException">TransactionCallbackException</see>.
        /// </summary>
        /// <param name="id">
        /// the ID of the transaction that will be committed
        /// </param>
        public void commit(TxID id)
        {
            string traceHdr = "commit (Remote TCB) - ";

            ClientTransactionContext tranContext = getClientTransactionContext(id);
            if (Log.IsEntryEnabled)
            {
                Log.Entry(traceHdr + "TxID: " + id + " wt " + id.getSession().isWriteThroughEnabled());
            }

            try
            {
                // The path through here allows us to send an empty commit request, we need to make sure we are
                // always checking the outcome of the last synchronous flush
                if (tranContext.ivIsReadWriteTransaction)
                {
                    // Pass a boolean flag indicating this control path will properly associate any
                    // exceptions thrown in the response.
                    this.processReadWriteRequestAndResponse(tranContext, 0,
                                                        requestOperations[0], false);
                }
                else
                {
                    if (Log.IsExitEnabled)
                    {
                        Log.Exit(traceHdr + "commit for read only transaction did not require a server request/response for " + id);
                    }
                }

                // If the customized transaction callback was configured in the ObjectGridConfiguration
                // then invoke the customized commit() call.
                if (this.customerTCB != null && !((SessionImpl)id.getSession()).isSessionAttributeSet(4))
                {
                    this.customerTCB.commit(id);
                }

                // clean up the context.
                this.cleanUpSlots(id);
            }
            catch (RemoteOptimisticCollisionException oce)
            {

                // The slot is cleared only when the server has already rolled back. Otherwise the
                // context is kept so that a later rollback() can still send the rollback request.
                if (oce.wasTransactionRolledBack())
                {
                    if (Log.IsExitEnabled)
                    {
                        Log.Exit(traceHdr + "commit for TxID: " + id + " encountered OptimisticCollision on server. Server rolled back the transaction.");
                    }

                    // Transaction locks are lost remotely.  In order to preserve the commit-or-rollback semantics
                    // contracted by the TCB commit API, null the local cleared context so all future session
                    // usage will properly report a TxID not associated to the SessionImpl.
                    this.cleanUpSlots(id);
                }
                else
                {
                    if (Log.IsExitEnabled)
                    {
                        Log.Exit(traceHdr + "commit for TxID: " + id + " encountered OptimisticCollision on server. Server did NOT rollback transaction.");
                    }
                }

                // propagate the exception up to the actual API caller to allow the User API to
                // handle the exceptional scenario.
                throw;
            }
            catch (IBM.VeltaNor.Caching.TransactionCallbackException tce)
            {

                // If the server rolled back the transaction, we must call cleanUpSlots since the users TCB will not get the rollback call.
                Exception ex = tce.InnerException;
                // When the server has rolled back, rollback() will not be called for this
                // transaction, so the context is cleared here. Without this the slot would keep a
                // stale context.
                if ((ex != null) && (ex is TransactionException))
                {
                    TransactionException txException = (TransactionException)ex;
                    if (txException.wasTransactionRolledBack())
                    {
                        this.cleanUpSlots(id);
                    }
                }

                if (Log.IsExitEnabled)
                    Log.Exit(traceHdr + "commit for TxID: " + id + " encountered an exception 1: {0} '{1}'", tce.GetType(), tce.Message);
                throw;
            }
            catch (Exception e)
            {
                // this will catch TransactionException thrown by the contained TransactionCallback.

                this.cleanUpSlots(id);

                if (Log.IsExitEnabled)
                    Log.Exit(traceHdr + "commit for TxID: " + id + " encountered an exception 2: {0} '{1}'", e.GetType(), e.Message);
                throw new ClientServerTransactionCallbackException("Client Services - Commit for TxID: " + id + " encountered an exception.", e);
            }

            if (Log.IsExitEnabled)
            {
                Log.Exit(traceHdr + "commit for TxID: " + id + " processing complete.");
            }
        }

        /// <summary>
        /// The rollback method, allows the transaction callback object to clean up any state it may be managing
        /// for the transaction.
        /// 
        /// @param id
        ///                - the transaction id of the transaction being rolled back.
        ///                
        /// The rollback method can be called due to receiving the RollbackEvent from server, at the end of a
        /// client's read only transaction, or due to the session.rollback method on the client.
        /// 
        /// </summary>
        public void rollback(TxID id)
        {
            if (Log.IsEntryEnabled)
            {
                Log.Entry("rollback (Remote TCB) for TxID: " + id
                    + " wt " + id.getSession().isWriteThroughEnabled());
            }

            ClientTransactionContext tranContext = this.getClientTransactionContext(id);

            try
            {
                // in this case the tranContext is null, the read/write process to server is already done.
                if (tranContext != null && tranContext.ivIsReadWriteTransaction)
                {
                    this.processReadWriteRequestAndResponse(tranContext, 3,
                                         requestOperations[3], false);
                }
            }
            catch (IBM.VeltaNor.Caching.TransactionCallbackException)
            {
                // we rethrow this exception.
                throw;
            }
            catch (Exception e)
            {
                // wrap the runtime exception and throw it
                throw new ClientServerTransactionCallbackException("Client Services - Encountered exception during rollback to server for tx " + id, e);
            }
            finally
            {
                if (tranContext != null)
                {
                    this.cleanUpSlots(id);
                }

                // If the customized transaction callback was configured in the ObjectGridConfiguration
                // then invoke the customized rollback() call.
                if (this.customerTCB != null && !((SessionImpl)id.getSession()).isSessionAttributeSet(4))
                {
                    this.customerTCB.rollback(id);
                }

                if (Log.IsExitEnabled)
                {
                    Log.Exit("rollback (Remote TCB) for TxID: " + id);
                }
            }
        }

        /// <summary>
        /// Gets the client transaction context for the corresponding transaction.
        /// </summary>
        /// <param name="txid">the transaction id</param>
        /// <returns>the client transaction context</returns>
        public ClientTransactionContext getClientTransactionContext(TxID txid)
        {
            return (ClientTransactionContext)txid.getSlot(ivClientTransactionContextSlot);
        }

        /// <summary>
        /// Gets the internal customer transaction callback
        /// </summary>
        /// <returns>The internal transaction callback</returns>
        internal TransactionCallback getCustomerTransactionCallback()
        {
            return this.customerTCB;
        }

        /// <summary>
        /// The flush TCB method is currently called by the client on an explicit SessionHandle.flush().
        /// It sends the recently changed updates and aliases up to the server and reads the response. 
        /// The flush handles any exceptions, constructs and logs a 
        /// OptimisticCollisionException or issue the <see cref="IBM.VeltaNor.Caching.TransactionCallbackException">
        /// TransactionCallbackException</see>. 
        /// This method is invoked as a result of a Session 'flush' method being called by the user.
        /// </summary>
        /// <param name="id">flush</param>
        public void flush(TxID id)
        {
            if (Log.IsEntryEnabled)
            {
                Log.Entry("flush (Remote TCB) for TxID: " + id);
            }

            // The context must exist, that is, begin() must have run. A null context here causes a
            // NullReferenceException.
            ClientTransactionContext tranContext = this.getClientTransactionContext(id);

            // Pending changes of a read/write transaction are flushed first.
            if (tranContext.ivIsReadWriteTransaction && tranContext.ivPendingReadWriteChanges)
            {
                this.processReadWriteRequestAndResponse(tranContext, 1,
                                        requestOperations[1], false);

                // Log sequences are marked written and the lists reset only after a successful
                // flush response, so the next commit does not enlist them again.
                cleanUpLogSequences(tranContext);

                // We can assume the changes have been flushed, so reset the flag.
                tranContext.ivPendingReadWriteChanges = false;

            }
            else
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug("flush (Remote TCB) for read only/no pending changes transaction did not require a server request/response for " + id);
                }
            }

            if (Log.IsExitEnabled)
            {
                Log.Exit("flush (Remote TCB) complete for TxID: " + id);
            }
        }

        /// <summary>
        /// Private method to clean up the transaction context slot.
        /// Should be invoked at the completion of local transaction work.
        /// This can be invoked on the Rollback or Commit of a local transaction. 
        /// </summary>
        /// <param name="id">transaction id</param>
        private void cleanUpSlots(TxID id)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("cleanUpSlots (Remote TCB) - cleanUpSlots for TxID: " + id);
            }
            // Clear the slots on the thread for the next transaction.
            id.putSlot(this.ivClientTransactionContextSlot, null);
        }

        /// <summary>
        /// Marks the enlisted log sequences as written and resets the lists of enlisted
        /// log sequences and partitions.
        /// </summary>
        /// <param name="tranContext">the client-side context which holds the enlisted log sequences</param> 
        private void cleanUpLogSequences(ClientTransactionContext tranContext)
        {
            IList<LogSequence> enlisted = tranContext.ivEnlistedLogSequences;
            int numLogSequences = enlisted.Count;
            {
                // When nothing is enlisted, the existing lists are kept as they are rather than
                // being replaced.
                if (numLogSequences > 0)
                {
                    for (int i = 0; i < numLogSequences; ++i)
                    {
                        LogSequenceImpl logImpl = (LogSequenceImpl)(enlisted[i]);
                        logImpl.MarkWritten();
                    }

                    // We have used the enlisted items to mark written, reset the lists
                    tranContext.ivEnlistedLogSequences = new List<LogSequence>();
                    tranContext.ivEnlistedPartitions = new ArrayList();
                }
            }
        }

        /// <summary>
        /// Flushes the changes to a single Map, does not commit on the server.
        /// </summary>
        /// <param name="tranContext">transaction context.</param>
        public void mapFlush(ClientTransactionContext tranContext)
        {
            processReadWriteRequestAndResponse(tranContext, 2,
                                 requestOperations[2], false);
        }

        /// <summary>
        /// Private method to process read write response.
        /// </summary>
        /// <param name="tranContext">transaction context</param>
        /// <param name="responseMessage">response from server</param>
        /// <param name="tcbMode">indicate the commit mode</param>
        private void processReadWriteResponse(ClientTransactionContext tranContext, ResponseSystemEvent responseMessage,
                                             int tcbMode)
        {
            TxID txid = tranContext.ivTxID;

            if (Log.IsEntryEnabled)
            {
                Log.Entry("processReadWriteResponse (Remote TCB) for TxID: " + txid);
            }

            IBM.VeltaNor.Caching.TransactionCallbackException tcbRoot = null;
            IBM.VeltaNor.Caching.Security.ExpiredCredentialException expiredCredException = null;

            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug("processReadWriteResponse (Remote TCB) - Waiting for Read/Write Response event for TxID: : " + txid);
                }

                // A response equal to useReceiveMessageForResponse is only a marker; in that case
                // the real response is read from the message handler for this transaction.
                ResponseSystemEvent responseEvent = (responseMessage == ClientCoreMessageHandlerConstants.useReceiveMessageForResponse ?
                   this.ivMessageHandler.receiveMessage(txid) : responseMessage);

                // since we got a response message back from the server, process the incoming message and
                // receive the message.
                ivMessageHandler.processInComingMessage(tranContext, responseEvent);

                switch (responseEvent.getMessageType())
                {
                    case SystemEventTypeCatalog.READWRITE_RESPONSE_EVENT:

                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug("processReadWriteResponse (Remote TCB) - Event Received: READWRITE_RESPONSE_EVENT TxID:" + txid);
                        }

                        bool transactionResult = responseEvent.getTransactionResult();

                        if (this.isSecurityEnabled)
                        {
                            // get the new server session generated
                            bool b = this.getSessionSSOTokenFromResp(txid, responseEvent);

                            SecurityUtil.propSecurityAttrsFromResponseToRuntime(
                                        responseEvent, this.clientSecurityContext, !b);
                        }

                        if (transactionResult == false)
                        {
                            // setup the failure messages
                            if (responseEvent.getResultException() == null && responseEvent.getThrowable() != null)
                            {
                                // indicate that we have an exeception
                                responseEvent.setResultException(responseEvent.getThrowable());
                            }


                            if (responseEvent.getResultException() != null)
                            {
                                Exception ex = responseEvent.getResultException();

                                if (Log.IsDebugEnabled)
                                {
                                    Log.Debug("processReadWriteResponse (Remote TCB) - Exception Encountered Remotely: " + ex.Message +
                                               " for TxID:" + txid + " TCB Mode:" + tcbMode);
                                }

                                // An optimistic collision reported directly is wrapped with
                                // rolled-back set to false. When it is nested inside a
                                // TransactionException, the server's rolled-back flag is passed
                                // on, and commit() reads that flag to decide whether to clear the
                                // context.
                                if (ex is OptimisticCollisionException)
                                {
                                    IList<LogSequence> enlisted = tranContext.ivEnlistedLogSequences;

                                    tcbRoot = new RemoteOptimisticCollisionException(
                                        "Client Services - received exception from remote server: " + ex,
                                        enlisted,
                                        (OptimisticCollisionException)ex,
                                        false);
                                }
                                else if (ex is TransactionException)
                                {
                                    TransactionException transactionException = (TransactionException)ex;

                                    OptimisticCollisionException e = (OptimisticCollisionException)XioDotNetUtils.GetException<OptimisticCollisionException>(transactionException);
                                    if (e != null)
                                    {
                                        IList<LogSequence> enlisted = tranContext.ivEnlistedLogSequences;

                                        tcbRoot = new RemoteOptimisticCollisionException(
                                        "Client Services - received exception from remote server: " + ex,
                                        enlisted,
                                        e,
                                        transactionException.wasTransactionRolledBack());
                                    }
                                    else
                                    {
                                        tcbRoot = new ClientServerTransactionCallbackException(
                                        "Client Services - received exception from remote server: " + ex, ex);
                                    }
                                }
                                else
                                {
                                    tcbRoot = new ClientServerTransactionCallbackException(
                                        "Client Services - received exception from remote server: " + ex, ex);
                                }
                            }
                            else
                            {
                                if (Log.IsDebugEnabled)
                                {
                                    Log.Debug("processReadWriteResponse Warning: (Remote TCB) Received a bad result without an exception in TCB Commit. TxID:" + txid);
                                }

                                tcbRoot = new ClientServerTransactionCallbackException(
                                   "Client Services - Received a commit failure from remote server without an exception from remote server");
                            }
                        }
                        else
                        {
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug("processReadWriteResponse (Remote TCB) - remote request successful on remote server for TxID:" + txid + " TCB Mode:" + tcbMode);
                            }
                        }
                        break;

                    case SystemEventTypeCatalog.RESPONSE_TIMEOUT_EVENT:

                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug("processReadWriteResponse (Remote TCB) - Event Received: RESPONSE_TIMEOUT_EVENT TxID:" + txid);
                        }
                        Log.Warn(new MessageKey("CLIENT_RESPONSE_TIMEOUT_CWOBJ1203W"), txid);

                        tcbRoot = new ClientServerTransactionCallbackException(
                           "Client Services - Event Received: RESPONSE_TIMEOUT_EVENT TxID: " + txid);
                        break;

                    default:
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug("processReadWriteResponse (Remote TCB) - OGS Message Type from SystemEventTypeCatalog Unknown: " + responseEvent.getMessageType() + " for TxID: " + txid);
                        }

                        Exception exception = responseEvent.getResultException();

                        if (exception != null)
                        {

                            // An expired credential is held apart from tcbRoot and rethrown
                            // unwrapped after the try block. This lets
                            // processReadWriteAsyncResponse catch it and retry; if it were
                            // wrapped, the retry would never happen.
                            if (exception is ExpiredCredentialException)
                            {
                                expiredCredException = (ExpiredCredentialException)exception;
                            }
                            else
                            {
                                tcbRoot = new ClientServerTransactionCallbackException(exception);
                            }
                        }
                        else
                        {
                            Log.Warn(new MessageKey("UNKNOWN_MESSAGE_TYPE_CWOBJ1204W"), responseEvent);
                            tcbRoot = new ClientServerTransactionCallbackException("Client Services - Received Unexpected Message: "
                                                             + responseEvent.getMessageType() + " for TxID: " + txid);
                        }

                        break;
                }
            }
            catch (Exception t)
            {
                if (Log.IsExitEnabled)
                    Log.Exit("processReadWriteResponse (Remote TCB) caught and throwing for TxID: " + txid + ", original exception=" + t);
                throw new ClientServerTransactionCallbackException("Client Services - Exception during commit processing: " + t, t);
            }

            // The expired credential is checked before tcbRoot, but the two are never both set,
            // because they come from separate branches.
            if (expiredCredException != null)
            {
                if (Log.IsExitEnabled)
                    Log.Exit("processReadWriteResponse (Remote TCB) throwing for TxID: " + txid + ", credential exception=" + expiredCredException);
                throw expiredCredException;
            }

            if (tcbRoot != null)
            {
                if (Log.IsExitEnabled)
                    Log.Exit("processReadWriteResponse (Remote TCB) throwing for TxID: " + txid + ", transaction exception=" + tcbRoot);
                throw tcbRoot;
            }

            if (Log.IsExitEnabled)
            {
                Log.Exit("processReadWriteResponse (Remote TCB) for TxID: " + txid);
            }
        }

        /// <summary>
        /// The message was sent with retry logic so there may never be a case where an exception is thrown.
        /// 
        /// </summary>
        /// <exception cref="IBM.VeltaNor.Caching.TransactionCallbackException"> any connection error </exception>
        public Response sendMessage(ClientTransactionContext tranContext,
                                        string mapName, string mapSetName,
                                        Request requestMessage, int partitionKey)
        {
            TxID txid = tranContext.ivTxID;

            RequestSystemEvent req = (RequestSystemEvent)requestMessage;
            // at this point, the user will have signaled a read write transaction
            requestMessage.setReadOnly(false);

            this.initializeRequest(req, tranContext, txid, txid.getSession().getTransactionTimeout());

            this.ivMessageHandler.sendMessage(tranContext, mapName, mapSetName, req, partitionKey);
            // The counter is advanced after every send, whether or not a response comes back.
            tranContext.ivPerRequestCounter++;
            // 'Helo', 'GetNext', 'Rollback' and 'Terminate' requests are async, there will be no response for those requests.
            ResponseSystemEvent responseMessage = null;

            if (Log.IsExitEnabled)
            {
                Log.Exit<ResponseSystemEvent>("sendMessage", responseMessage);
            }
            // The return value is always null, because no response is read back for this send.
            return responseMessage;

        }
        /// <summary>
        /// Initialize the F1 mesg via RequestSystemEvent, common technique for XIO sends
        /// </summary>
        /// <param name="requestMessage">the request to initialize</param>
        /// <param name="tranContext">transaction context</param>
        /// <param name="txid">transaction id</param>
        /// <param name="sessionTimeout">the session timeout</param>
        private void initializeRequest(RequestSystemEvent requestMessage,
                                       ClientTransactionContext tranContext, TxID txid, int sessionTimeout)
        {
            // This call ensures that the session context is properly set, later a subsequent call must be made
            // if security is enabled to set the actual security context.
            requestMessage.initializeRequest(ivObjectGridName, tranContext, sessionTimeout, this.clientID);

            if (this.isSecurityEnabled)
            {
                // The flag reports whether a session credential was put on the request, and the
                // security attributes from the runtime are added to match.
                bool b = this.setSessionCredOnRequest(txid, requestMessage);

                SecurityUtil.propSecurityAttrsFromRuntimeToRequest(
                              this.clientSecurityContext, requestMessage, b);
            }
            // Every request from this process carries the same client UUID, which is created once
            // when the class is loaded.
            tranContext.setClientUUID(clientUUID);
        }
        /// <summary>
        /// Process get response. Only few cases need to be handled by this method. TCB doesn't do work for parallel transaction
        /// </summary>
        /// <param name="tranContext">transaction context</param>
        /// <param name="responseMessage">response from server</param>
        /// <returns></returns>
        private ResponseSystemEvent processGetResponse(ClientTransactionContext tranContext, ResponseSystemEvent responseMessage)
        {
            TxID txid = tranContext.ivTxID;
            ResponseSystemEvent getResponse = (responseMessage == ClientCoreMessageHandlerConstants.useReceiveMessageForResponse ?
                                                    this.ivMessageHandler.receiveMessage(txid) : responseMessage);

            // A null response is treated as a timeout, the same way as message type 900.
            if (getResponse == null)
            {
                Log.Warn(new MessageKey("CLIENT_RESPONSE_TIMEOUT_CWOBJ1203W"), txid.ToString());
                throw new ClientServerLoaderException("Client Services - Remote server timed out");
            }

            ivMessageHandler.processInComingMessage(tranContext, getResponse);

            switch (getResponse.getMessageType())
            {
                case SystemEventTypeCatalog.GET_RESPONSE_EVENT:
                    // A read only transaction whose keys were not found at the replica is rerouted to the primary.
                    if (!tranContext.ivIsReadWriteTransaction && !getResponse.getTransactionResult() &&
                         getResponse.getMapName() != null &&
                         getResponse.getMapName().Equals(Constants.KEY_NOT_FOUND_RESULT_ON_REPLICA))
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug("processGetResponse (Remote TCB) read only transaction established encountered keys not found at replica, rerouting request to primary for txid:" + txid);
                        }
                        throw new RetryPrimaryException();
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug("Loader Event Received: GET_RESPONSE_EVENT:" + txid);
                    }

                    if (this.isSecurityEnabled)
                    {
                        bool b = this.getSessionSSOTokenFromResp(txid, getResponse);

                        SecurityUtil.propSecurityAttrsFromResponseToRuntime(
                            getResponse, this.clientSecurityContext, !b);
                    }

                    if (getResponse.getTransactionResult() == false &&
                        (getResponse.getResultException() != null || getResponse.getThrowable() != null))
                    {
                        //make sure we examine Throwable if no result exception is specified
                        Exception ex = getResponse.getResultException();
                        if (ex == null)
                        {
                            ex = getResponse.getThrowable();
                        }
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug("processGetResponse (Remote TCB) Loader Event Received Exception during get:" + ex);
                        }
                        throw new ClientServerLoaderException(
                                "Client Services - Received exception from remote server",
                                    ex);
                    }

                    break;
                case SystemEventTypeCatalog.RESPONSE_TIMEOUT_EVENT:
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug("processGetResponse (Remote TCB) - Warning: Received a timeout event from server. TxID:" + txid);
                    }

                    Log.Warn(new MessageKey("CLIENT_RESPONSE_TIMEOUT_CWOBJ1203W"), txid.ToString());
                    throw new ClientServerLoaderException("remote server timed out");
                default:
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug("processGetResponse (Remote TCB) - OGS Message Type from SystemEventTypeCatalog Unknown: " + getResponse.getMessageType() + " for TxID: " + txid);
                    }
                    Exception exception = getResponse.getResultException();
                    if (exception != null)
                    {
                        // An expired credential is rethrown unwrapped so
                        // getGetResponseWithAuthenticationRetry can catch it and retry.
                        if (exception is ExpiredCredentialException)
                        {
                            throw (ExpiredCredentialException)getResponse.getResultException();
                        }

                        throw new ClientServerLoaderException(exception);
                    }
                    else
                    {
                        Log.Warn(new MessageKey("UNKNOWN_MESSAGE_TYPE_CWOBJ1204W"), getResponse);
                        throw new ClientServerLoaderException("Client Services - Loader Unexpected Message: "
                                                        + getResponse.getMessageType() + " for TxID:" + txid);
                    }
            }

            return getResponse;
        }
        /// <summary>
        /// For single or multiple send message that we process request and response within the tcb
        /// </summary>
        /// <param name="tranContext"></param>
        /// <param name="sendMode"></param>
        /// <param name="operationType"></param>
        /// <param name="asyncSend"></param>
        private void processReadWriteRequestAndResponse(ClientTransactionContext tranContext,
                                                          int sendMode, int operationType, bool asyncSend)
        {
            ArrayList messageList = processReadWriteAsyncRequest(tranContext, sendMode,
                                                                operationType,
                                                                "processReadWriteRequestAndResponse (Remote TCB)", asyncSend);
            if (messageList != null)
            {
                processReadWriteAsyncResponse(tranContext, messageList, sendMode);
            }
        }

        /// <summary>
        ///
        /// Private method to process rollback/commit/flush request. It needs to handle every situation that can occur in the process.
        /// </summary>
        /// <param name="tranContext">
        /// transaction context</param>
        /// <param name="sendMode">
        /// indicate the commit mode: 'Commit','Flush'</param>
        /// <param name="operationType">
        /// </param>
        /// <param name="traceHdr">
        /// trace header</param>
        /// <param name="asyncSend">
        /// flag for async send</param>
        private ArrayList processReadWriteAsyncRequest(ClientTransactionContext tranContext,
                                                          int sendMode, int operationType,
                                                          string traceHdr, bool asyncSend)
        {
            TxID txid = tranContext.ivTxID;
            ResponseSystemEvent responseMessage = null;
            ArrayList messageList = new ArrayList();

            if (traceHdr == null)
            {
                traceHdr = "processReadWriteAsyncRequest (Remote TCB)";
            }

            if (Log.IsEntryEnabled)
            {
                Log.Entry(traceHdr + " for TxID: " + txid + RemoteTransactionCallbackConstants.requestModes[sendMode] + " " + SessionImpl.getOperationString(operationType));
            }

            IList enlisted = null;
            IList<LogSequence> logSequenceList = null;
            // The operationType argument is always replaced by the code looked up from sendMode,
            // so sendMode alone decides the operation that is sent: 0 gives 1201, 1 gives 1202, 2
            // gives 1203 and 3 gives 1204.
            operationType = requestOperations[sendMode];

            // Added this log message to indicate more detail than the entry exit on the trace section of 
            // processReadWriteRequestAndResponse
            if (!tranContext.ivIsReadWriteTransaction)
            {
                if (Log.IsExitEnabled)
                {
                    Log.Exit(traceHdr + " for TxID: " + txid + " The transaction is not a read/write transaction, no-op'ing the wire call.");
                }

                return null;
            }

            // Commit and flush send every enlisted partition and log sequence. Map flush sends
            // only the single log sequence and partition recorded for that map.
            if (sendMode == 0 || sendMode == 1)
            {
                // in this path the commit/flush may or may not include dirty data but either way
                // the commit/flush was 'collecting' any logsequences that were modified as part of
                // local ops (map get/insert/update/remove operations). these logsequences are needed
                // so that we can specify which log we're seeking, we need to include any logsequence that
                // we are waiting for a response on so we only return data that has changed that we know
                // we waited for.
                // Thus, the logsequence for this flush/commit request was also set in the associated
                // requestEvent, however, it will not be sent over the wire.
                enlisted = tranContext.ivEnlistedPartitions;
                logSequenceList = tranContext.ivEnlistedLogSequences;
            }
            else if (sendMode == 2)
            {
                LogSequence singleLogSequence = tranContext.ivMapFlushLogSequence;
                logSequenceList = new List<LogSequence>(1);
                logSequenceList.Add(singleLogSequence);

                enlisted = new List<int>(1);
                enlisted.Add(tranContext.ivMapFlushPartition);
            }
            else if (sendMode == 3 && tranContext.ivIsInitialRWTranOperation)
            {
                if (Log.IsExitEnabled)
                {
                    Log.Exit(traceHdr + " - Transaction encountered rollback before initial network transmission, allow local rollback without server notification " + txid.ToString());
                }

                // For all rollback cases, there is no more information to be pulled back from the server.
                return null;
            }

            try
            {
                // creates the request event for read/write processing.
                SessionImpl session = (SessionImpl)txid.getSession();
                ClientReadWriteRequestSystemEvent request = new
                    ClientReadWriteRequestSystemEvent(operationType, session.getTransactionType(),
                             session.getTransactionIsolation());

                // A rollback request never carries log sequences, because no data comes back from
                // the server for a rollback.
                if (sendMode != 3)
                {
                    if (logSequenceList != null)
                    {
                        request.addLogSequence(logSequenceList);
                    }
                }

                // This is the last message being sent before the standard
                // message should be sent by the normal methods.
                initializeRequest(request, tranContext, txid, session.getTransactionTimeout());

                // Determine how the message should be sent and sent it.
                // the sendReadWriteRequest is very different than the sendMessage, it sequences requests, and
                // batches requests if asynch.

                responseMessage = this.ivMessageHandler.sendReadWriteRequest(request, sendMode,
                                                                            tranContext, enlisted, logSequenceList);

                tranContext.ivPerRequestCounter++;

                if (Log.IsExitEnabled)
                {
                    Log.Exit(traceHdr + " returning true for TxID: " + txid);
                }

                // Add the request and response event to the array list and return it.
                messageList.Add(request);
                messageList.Add(responseMessage);
                return messageList;
            }
            catch (IBM.VeltaNor.Caching.TransactionCallbackException)
            {
                // we rethrow this exception.
                throw;
            }
            catch (Exception t)
            {
                // set the throwable to this instance
                if (t is GridException && (t.InnerException is TransactionException))
                    t = t.InnerException;
                throw new ClientServerTransactionCallbackException("Client Services - Exception during commit processing: " + t, t);
            }
        }
        /// <summary>
        /// With the Async send for transactions, we handle the response from a RW request with this generic callback handler
        /// 
        /// </summary>
        private void processReadWriteAsyncResponse(ClientTransactionContext tranContext, ArrayList messageList, int sendMode)
        {
            ClientReadWriteRequestSystemEvent requestEvent = (ClientReadWriteRequestSystemEvent)messageList[OUTGOING_MSG];
            TxID txid = tranContext.ivTxID;
            ResponseSystemEvent responseEvent = (ResponseSystemEvent)messageList[RESPONSE_EVT];

            if (Log.IsEntryEnabled)
            {
                Log.Entry("processReadWriteAsyncResponse (Remote TCB) for TxID: " + txid + " " + RemoteTransactionCallbackConstants.requestModes[sendMode] + " " + SessionImpl.getOperationString(requestEvent.getOperationType()));
            }

            // A request without a client security context gets a retry count of 0, so an expired
            // credential ends the loop at once with an exception instead of resending.
            int retryCount = (requestEvent.getCsContext() == null) ? 0 : requestEvent.getCsContext().getCsConfig().getAuthenticationRetryCount();
            int retryTimes = 0;
            bool retry = true;
            ExpiredCredentialException expiredCredentialException = null;

            TxID id = tranContext.ivTxID;

            // The loop ends only when a response is processed without an
            // ExpiredCredentialException; every other exception from processReadWriteResponse
            // leaves the loop and reaches the caller unchanged.
            while (retry == true)
            {
                try
                {
                    // if we do not have a response yet, get it from the asynch bus.
                    if (responseEvent == null)
                    {
                        // Must pass retry flag since we process responses here.
                        responseEvent = ivMessageHandler.sendReadWriteRequest(requestEvent, sendMode, tranContext, null, null);
                    }

                    processReadWriteResponse(tranContext, responseEvent, sendMode);

                    retry = false;
                }
                catch (ExpiredCredentialException ce)
                {
                    expiredCredentialException = ce;

                    Log.Error(new MessageKey("EXPIRED_CREDENTIAL_EXCEPTION"), ce.Message);
                }

                // Example: with an authentication retry count of 2, the request is resent after
                // the first and the second expired credential, and the third expired credential
                // throws "Maximum number of times for retry has been reached".
                if (retry == true)
                {
                    if (retryCount == 0)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug("processReadWriteRequestAndResponse ( Remote TCB) - The configuration doesn't indicate retry when the credential is expired.");
                        }

                        throw new ClientServerTransactionCallbackException(
                            "Client Services - The configuration doesn't indicate retry when the credential is expired.",
                            expiredCredentialException);
                    }
                    else
                    {
                        retryTimes++;
                        if (retryTimes <= retryCount)
                        {
                            // re-get the credential.
                            SecurityUtil.reGetCredentialFromSession((SessionImpl)id.getSession(), requestEvent);
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug("retry the request with new credential");
                            }

                            retry = true;

                            ivMessageHandler.sendMessage(tranContext, (RequestSystemEvent)requestEvent,
                                                    tranContext.ivPinnedMapSet, "" + tranContext.ivPinnedPartition
                                                   , "Remote TCB Event Submitted: " + id.ToString());
                        }
                        else
                        {
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug("processReadWriteRequestAndResponse ( Remote TCB) - Maximum number of times for retry has been reached.");
                            }

                            throw new ClientServerTransactionCallbackException(
                                "Client Services - Maximum number of times for retry has been reached.",
                                expiredCredentialException);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// Sets the session security context on the specified request. Without a session
        /// CredentialGenerator, the credential of the client security context is set on the session.
        /// </summary>
        /// 
        /// <param name="txid"> the transaction id
        /// </param>
        /// <param name="request"> which needs svc and cred set
        /// </param>
        /// <returns> true if we set a credential on the request
        /// </returns>
        private bool setSessionCredOnRequest(TxID txid, RequestSystemEvent request)
        {
            ICredential credential = null;
            if (Log.IsEntryEnabled)
            {
                Log.Entry("setSessionCredOnRequest: {0} {1} {2}",
                    new Object[] { txid, request, this });
            }

            SessionImpl impl = (SessionImpl)txid.getSession();

            // On a serverless configuration, we don't have the SessionManager
            if (impl.getCredGenerator() == null)
            {
                credential = this.clientSecurityContext.getCredentialObj();
                impl.setCredential(credential);
            }

            // False is returned only when there is no generator and also no credential, and then
            // no session context is set on the request.
            if (impl.getCredGenerator() == null && credential == null)
            {
                // its ok to not have customer defined credGen
                if (Log.IsExitEnabled)
                {
                    Log.Exit("setSessionCredOnRequest (Remote TCB) - The session CredentialGenerator is null.");
                }
                return false;
            }

            request.setSessionContext(impl.getSessionSecurityContext());

            if (Log.IsExitEnabled)
            {
                Log.Exit("setSessionCredOnRequest (Remote TCB)", "true");
            }
            return true;
        }

        /// <summary>
        /// Get the new SSO token from the response message
        /// 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="response"></param>
        /// <returns> true if we have a new token
        /// </returns>
        private bool getSessionSSOTokenFromResp(TxID id,
                                                ResponseSystemEvent response)
        {
            if (Log.IsEntryEnabled)
            {
                Log.Entry("getSessionSSOTokenFromResp (Remote TCB): {0} {1} {2}",
                   new Object[] { id, response, this });
            }

            // Without a session context in the response there is no new token.
            if (response.getSessionContext() == null)
            {
                if (Log.IsExitEnabled)
                {
                    Log.Exit("getSessionSSOTokenFromResp (Remote TCB) false");
                }
                return false;
            }

            SessionImpl impl = (SessionImpl)id.getSession();

            impl.getSessionSecurityContext().setSSOToken(response.getSessionContext().getSSOToken());

            if (Log.IsExitEnabled)
            {
                Log.Exit("getSessionSSOTokenFromResp ( Remote TCB) true");
            }
            return true;
        }
        
        /// <summary>
        /// 
        /// The send method is used to send a single message and receive a single
        /// response message.  This is not used for read/write Request/Response.
        /// This should be used outside tcb for loader reads and other maps.
        /// 
        /// </summary>
        /// <param name="tranContext"> transaction context used to coorelate a transaction.
        /// </param>
        /// <param name="mapName"> object associated to the read write response event.
        /// </param>
        /// <param name="mapSetName"> the map set name
        /// </param>
        /// <param name="outGoingMessage"> to send to the server
        /// </param>
        /// <param name="partition"> partition num for applicable hashing
        /// </param>
        /// <param name="readOnlyForcedToPrimary"> whether a read only request is forced to the primary
        /// </param>
        public Response mapGet(ClientTransactionContext tranContext,
                                                       string mapName,
                                                       string mapSetName,
                                                       Request outGoingMessage,
                                                       int partition,
                                                       bool readOnlyForcedToPrimary)
        {
            RequestSystemEvent requestMessage = (RequestSystemEvent)outGoingMessage;
            TxID txid = tranContext.ivTxID;

            this.initializeRequest(requestMessage, tranContext, txid, txid.getSession().getTransactionTimeout());

            ResponseSystemEvent responseMessage;

            responseMessage = this.ivMessageHandler.sendGetRequest(tranContext, mapName, mapSetName, requestMessage, partition, readOnlyForcedToPrimary);
            tranContext.ivPerRequestCounter++;

            // A get response gets the same expired-credential retry as read/write requests, but
            // its failures come out as ClientServerLoaderException.
            return this.getGetResponseWithAuthenticationRetry(tranContext, requestMessage, responseMessage, mapSetName, "" + partition);
        }

        /// <summary>
        /// 
        ///  get the response and handle the credential exception if need to retry
        /// </summary>
        /// <param name="tranContext">the transaction for which the message is targeted.</param>
        /// <param name="outGoingMessage">the Request to be sent</param>
        /// <param name="responseMessage">the Response that was returned from send or null in the case of async send</param>
        /// <param name="mapSetName">the map set name</param>
        /// <param name="partition">the partition</param>
        /// <returns></returns>
        private ResponseSystemEvent getGetResponseWithAuthenticationRetry(ClientTransactionContext tranContext,
                                                                          RequestSystemEvent outGoingMessage,
                                                                          ResponseSystemEvent responseMessage,
                                                                          string mapSetName, string partition)
        {
            ClientSecurityContext csContext = outGoingMessage.getCsContext();
            int retryCount = (csContext == null) ? 0 : csContext.getCsConfig().getAuthenticationRetryCount();
            int retryTimes = 0;
            ResponseSystemEvent response;
            TxID txid = tranContext.ivTxID;

            // The loop ends either by returning a processed response or by throwing once retries
            // are disabled or used up.
            while (true)
            {
                try
                {
                    // The same responseMessage is passed on every pass. When it is the receive
                    // marker, each pass reads the response to the resent request; otherwise the
                    // first response object is processed again.
                    response = this.processGetResponse(tranContext, responseMessage);
                    break;
                }
                catch (ExpiredCredentialException ce)
                {
                    Log.Error(new MessageKey("EXPIRED_CREDENTIAL_EXCEPTION"), ce.Message);
                    if (retryCount == 0)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug("processGetRequestAndResponse ( Remote TCB) - The configuration doesn't indicate retry when credential is expired.");
                        }

                        throw new ClientServerLoaderException(
                            "Client Services - The configuration doesn't indicate retry when credential is expired.",
                            ce);
                    }
                    else
                    {
                        retryTimes++;
                        if (retryTimes <= retryCount)
                        {
                            // re-get the credential.
                            SecurityUtil.reGetCredentialFromSession((SessionImpl)txid.getSession(), outGoingMessage);
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug("retry the request with new credential");
                            }

                            String eventDescription = null;
                            if (Log.IsDebugEnabled)
                            {
                                eventDescription = "Loader Event Submitted: GET_NEXT_REQUEST_EVENT [" + ivObjectGridName + "," + outGoingMessage.getMapName() + "] TxID:" + txid.ToString();
                            }

                            ivMessageHandler.sendMessage(tranContext, outGoingMessage, mapSetName, partition, eventDescription);
                        }
                        else
                        {
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug("Maximum number of times for retry has been reached.");
                            }

                            throw new ClientServerLoaderException(
                                "Client Services - Maximum number of times for retry has been reached.",
                                ce);
                        }
                    }
                }
            }
            return response;
        }


        /// <summary>
        /// This is the local client receive counterpart to the remote server
        /// processResponse logic for a read-write transaction wire response.
        /// </summary>
        /// <param name="txid">the transaction for which the message is targeted.</param>
        /// <param name="outGoingMessage">the Request to be sent</param>
        /// <param name="responseMessage">the Response that was returned from send or null in the case of async send</param>
        private ResponseSystemEvent getResponseWithAuthenticationRetry(TxID txid,
                                                                      RequestSystemEvent outGoingMessage,
                                                                      ResponseSystemEvent responseMessage,
                                                                      string mapSetName, string partitionName,
                                                                      bool processIncomingMessage)
        {
            ClientSecurityContext csContext = outGoingMessage.getCsContext();
            int retryCount = (csContext == null) ? 0 : csContext.getCsConfig().getAuthenticationRetryCount();
            int retryTimes = 0;
            ResponseSystemEvent response = null;

            try
            {

                while (true)
                {

                    // With the receive marker the handler is read again on every pass, so each
                    // retry gets the reply to the request that was just resent.
                    response = (responseMessage == ClientCoreMessageHandlerConstants.useReceiveMessageForResponse ?
                       this.ivMessageHandler.receiveMessage(txid) : responseMessage);

                    if (response == null)
                    {
                        Log.Warn(new MessageKey("CLIENT_RESPONSE_TIMEOUT_CWOBJ1203W"), txid.ToString());
                        throw new IBM.VeltaNor.Caching.TransactionCallbackException("Client Services - Remote server timed out");
                    }

                    // if the session pool is not configured, the poolManager is null (only for the partitioned EntityManager/session search)
                    // then we won't process the incoming message from server to get the context.
                    if (processIncomingMessage)
                    {
                        this.ivMessageHandler.processInComingMessage(this.getClientTransactionContext(txid), response);
                    }

                    // Only an ExpiredCredentialException leads to a retry; any other result
                    // exception is wrapped and ends the loop.
                    Exception ex = response.getResultException();
                    if (ex == null)
                    {
                        break;
                    }

                    ExpiredCredentialException credException = ex as ExpiredCredentialException;
                    if (credException != null)
                    {
                        Log.Error(new MessageKey("EXPIRED_CREDENTIAL_EXCEPTION"), credException.Message);
                        if (retryCount == 0)
                        {
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug("(CORBA Remote TCB) - The configuration doesn't indicate retry when credential is expired.");
                            }

                            throw new IBM.VeltaNor.Caching.TransactionCallbackException(
                                "Client Services - The configuration doesn't indicate retry when credential is expired.",
                                credException);
                        }
                        else
                        {
                            retryTimes++;
                            if (retryTimes <= retryCount)
                            {
                                /* re-get the credential. */
                                SecurityUtil.reGetCredentialFromSession((SessionImpl)txid.getSession(), outGoingMessage);
                                if (Log.IsDebugEnabled)
                                    Log.Debug("retry the request with new credential");

                                this.ivMessageHandler.sendMessage(this.getClientTransactionContext(txid), outGoingMessage, mapSetName, partitionName, null);
                            }
                            else
                            {
                                if (Log.IsDebugEnabled)
                                {
                                    Log.Debug("Maximum number of times for retry has been reached.");
                                }

                                throw new IBM.VeltaNor.Caching.TransactionCallbackException(
                                    "Client Services - Maximum number of times for retry has been reached.",
                                    credException);
                            }
                        }
                    }
                    else
                    {
                        throw new IBM.VeltaNor.Caching.TransactionCallbackException(ex);
                    }
                }
            }
            catch (LoaderException le)
            {
                throw new IBM.VeltaNor.Caching.TransactionCallbackException(le);
            }

            return response;
        }

        /// <summary>
        /// Sends a single message and receives the single dynamic map creation response message.
        /// 
        /// The message was sent with retry logic so there may never be a case where 
        ///  an exception is thrown.
        /// </summary>
        /// <returns></returns>
        public Response sendMapCreation(ClientTransactionContext tranContext, string mapName,
                                 string mapSetName, int partitionKey)
        {

            DynamicMapRequestEvent req = new DynamicMapRequestEvent();

            TxID txid = tranContext.ivTxID;

            // A timeout of 0 is passed for map creation, rather than the session's transaction
            // timeout.
            this.initializeRequest(req, tranContext, txid, 0);

            req.setMapName(mapName);
            req.setReadOnly(false);

            ResponseSystemEvent responseMessage = this.ivMessageHandler.sendMessage(tranContext, mapName, mapSetName, req, partitionKey);

            // When security is on, the session token and security attributes are updated from the
            // response before its result is checked, so they are applied even when the creation
            // fails.
            if (this.isSecurityEnabled)
            {
                bool b = this.getSessionSSOTokenFromResp(txid, responseMessage);
                SecurityUtil.propSecurityAttrsFromResponseToRuntime(
                    responseMessage, this.clientSecurityContext, !b);
            }

            // A failed map creation rethrows the server's exception without wrapping it.
            if (!responseMessage.getTransactionResult())
            {
                throw responseMessage.getResultException();
            }

            return responseMessage;
        }
    }
}
