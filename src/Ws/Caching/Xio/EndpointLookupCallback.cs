/*
 * Resumes a registry message that was held while unknown endpoint IDs were looked up. When the
 * lookup reply arrives, OnComplete stores each returned endpoint list under the matching requested
 * ID and records any ObjectGridXIOException on the held runnable's message info. It then either
 * re-queues the runnable or runs it inline. If that hand-off fails, the exception is sent back to
 * the original sender and the runnable's buffer chunks are released.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IBM.Ws.Caching.Logging;
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;


namespace IBM.Ws.Caching.Xio
{
    internal class EndpointLookupCallback : Callback
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "EndpointLookupCallback");

        /// <summary>
        /// Endpoint IDs that were asked for, in request order; the reply's lists are matched to
        /// them by position.
        /// </summary>
        private IList<ByteString> unresolvedEndpts;
        
        /// <summary>
        /// The deferred message work that resumes once the lookup result has been recorded.
        /// </summary>
        private XIORegistryRunnable runnable;

        private XIORef senderRefId;

        /// <summary>
        /// When non-empty, this is attached to exceptions so that a failure can be traced to the
        /// sending endpoint.
        /// </summary>
        private ByteString senderEndpointID;



        public EndpointLookupCallback(IList<ByteString> unresolvedEndpts, XIORegistryRunnable runnable, XIORef senderRefId, ByteString senderEndpointID)
        {
            this.unresolvedEndpts = unresolvedEndpts;
            this.runnable = runnable;
            this.senderRefId = senderRefId;
            this.senderEndpointID = senderEndpointID;
        }


        public void OnComplete(MessageInfo result, MessageInfo sentMessageInfo, Future f)
        {
            MessageInfoImpl runnableMsgInfoImpl = runnable.getMessageInfoImpl();
            try
            {
                EndpointLookupResponse responseLookup = (EndpointLookupResponse)result.GetMessage();

                IList<EndpointList> endpointListsList = responseLookup.EndpointListsList;
                // Position i of the reply belongs to unresolvedEndpts[i], so the reply must list
                // endpoints in request order; for example, IDs [A, B] with lists [L0, L1] store
                // A→L0 and B→L1.
                for (int i = 0; i < endpointListsList.Count; i++)
                {
                    IList<Endpoint> endpointsList = endpointListsList[i].EndpointsList;
                    ByteString endpointID = unresolvedEndpts[i];
                    XIORegistry.PutEndpointsForEndpointID(endpointID, endpointsList);
                }
            }
            catch (ObjectGridXIOException ogx)
            {
                if (senderEndpointID != null && !senderEndpointID.IsEmpty)
                {
                    ogx.setCausedByEndpointId(senderEndpointID.ToByteArray());
                }

                // The exception is stored rather than rethrown, so the runnable still executes
                // below and reports the failure through its own message info.
                runnableMsgInfoImpl.setException(ogx);
            }

            //
            // put the runnable back to the message queue or execute it directly
            //
            try
            {
                if (runnable.shouldQueue())
                {
                    XIOQueueManager.QueueIncomingMessageInfo(runnable);
                }
                else
                {
                    runnable.run();
                }
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error queueing message in onComplete: {0} '{1}'", ex.GetType(), ex.Message);
                }

                //
                // Try to push the actual exception to the sender so it can end with a
                // more directed exception.  (This is also done in AbstractMessageRunnable).
                //
                if (senderEndpointID != null && !senderEndpointID.IsEmpty)
                {
                    ObjectGridXIOException ogx = ex as ObjectGridXIOException;
                    if (ogx != null)
                    {
                        ogx.setCausedByEndpointId(senderEndpointID.ToByteArray());
                    }
                }
                // The error is sent to the sender's reference at the target of the lookup message,
                // so the original requester is told of the failure.
                MessageDispatcher.sendException(senderRefId, ((MessageInfoImpl)sentMessageInfo).GetTarget(), ex);

                //
                // if the registry runner has chunk to release, release the ByteBuffers
                //
                if (runnableMsgInfoImpl.GetChunks() != null)
                {
                    foreach (XsByteBuffer bb in runnableMsgInfoImpl.GetChunks())
                        bb.release();
                }
            }
        }


        public void OnFailure(Exception e)
        {
        }


        public void OnSuccess(IMessage m)
        {
        }


        public override string ToString()
        {
            StringBuilder strbuf = new StringBuilder(32);
            strbuf.Append("EndpointLookupCallback [");
            strbuf.Append(XIOProtobufCommonMsgUtil.hexString(senderEndpointID));
            strbuf.Append(",{");
            bool firstTime = true;
            // Commas go only between IDs, giving EndpointLookupCallback [sender,{id1,id2}], with
            // each ID in hex form.
            foreach (ByteString tmpBytes in unresolvedEndpts)
            {
                if (!firstTime)
                {
                    strbuf.Append(',');
                }
                else
                {
                    firstTime = false;
                }
                strbuf.Append(XIOProtobufCommonMsgUtil.hexString(tmpBytes));
            }

            strbuf.Append("}]");

            return strbuf.ToString();
        }
    }
}
