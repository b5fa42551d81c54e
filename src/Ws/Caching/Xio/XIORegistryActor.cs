/*
 * Handles registry requests that arrive as messages. XIORef name and endpoint-id lookups are
 * answered from XIORegistry with a reply whose reply-to id is the request id and which carries the
 * caller's security context; failed lookups send an exception through MessageDispatcher instead.
 * Broadcast messages are unpacked from their chunks in one of two layouts and dispatched through
 * BroadcastRegistry by name, or to "*" when unnamed. Some message types are dropped silently, and
 * any unknown type makes Receive throw.
 */
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using System;
using System.Collections;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    internal class XIORegistryActor : Actor
    {
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger( "Client.Xio", "XIORegistryActor" );

        internal XIORegistryActor()
        {
            // Each construction registers a new XIORegistryListener with BroadcastRegistry.
            BroadcastRegistry.register( new XIORegistryListener() );
        }

        public override void Receive( MessageInfo messageInfo )
        {
            if( LOGGER.IsTraceEnabled )
            {
                LOGGER.Trace( "Received: {0}", messageInfo.GetRequestID() );
            }

            ClientSecurityContext clientSecurityContext = null;

            Google.ProtocolBuffers.IMessage message = messageInfo.GetMessage( false );

            // The caller's security context is kept so it can be attached to whichever reply is
            // built below.
            if( messageInfo.GetClientSecurityContext() != null )
            {
                clientSecurityContext = messageInfo.GetClientSecurityContext();
            }

            // A null message is logged and dropped without any reply.
            if( message == null )
            {
                if( LOGGER.IsDebugEnabled )
                {
                    LOGGER.Debug( "Received a null message. local reqId=" + messageInfo.GetRequestID() );
                }

                return;
            }

            if( LOGGER.IsTraceEnabled)
            {
                LOGGER.Trace( "Receive: " + message.GetType().Name );
            }

            if( message is XIORefLookupRequest )
            {
                XIORefLookupRequest lookupRequest = (XIORefLookupRequest)message;

                String xioRefName = lookupRequest.XioRefName;

                if( LOGGER.IsTraceEnabled )
                {
                    LOGGER.Trace( "Receive: Lookup of XioRefName={0}", xioRefName );
                }

                // If the name is not registered, the exception gets an id from the shared
                // exception counter. It is augmented with the request's MessageInfo and sent back
                // instead of a response.
                ActorRef actorRef = XIORegistry.Find( xioRefName );

                if( actorRef == null )
                {
                    if( LOGGER.IsDebugEnabled )
                    {
                        LOGGER.Debug( "Actor [" + xioRefName + "] not found, sending exception, local reqId=" + messageInfo.GetRequestID());
                    }
                    ActorNotFoundException anfe = new ActorNotFoundException( "Can not find XIO Reference for " + xioRefName );
                    anfe.setExceptionId( XIOExceptionConverter.exceptionCount.GetAndIncrement() );
                    ObjectGridXIOException sendex =  ObjectGridXIOException.createAugmentedException( (MessageInfoImpl)messageInfo, anfe );
                    MessageDispatcher.sendException( messageInfo, sendex );
                }
                else
                {
                    // The response carries the found actor's id.
                    XIORefLookupResponse.Builder builder = XIORefLookupResponse.CreateBuilder();
                    builder.XioRef = actorRef.GetID();

                    MessageInfoImpl info = (MessageInfoImpl)MessageInfoFactory.GetInstance().CreateMessageInfo( builder.Build() );

                    if( clientSecurityContext != null )
                    {
                        info.SetClientSecurityContext( clientSecurityContext );
                    }
                    // The reply-to id ties the response to the request on the sender's side.
                    info.SetReplyToId( messageInfo.GetRequestID() );

                    messageInfo.GetSender().Tell( info );
                }
            }
            else if( message is EndpointLookupRequest )
            {
                EndpointLookupRequest lookupRequest = ( EndpointLookupRequest )message;

                IList<Google.ProtocolBuffers.ByteString> endpointIds =
                    lookupRequest.EndpointIdList;

                if( LOGGER.IsTraceEnabled )
                {
                    LOGGER.Trace( "Receive: lookup EndpointIds={0}",
                        XIOProtobufCommonMsgUtil.hexString( endpointIds ) );
                }

                EndpointLookupResponse.Builder x = EndpointLookupResponse.CreateBuilder();

                // Endpoint lists are added in request order, so the response's lists line up with
                // the requested ids. If any id is unknown, only the exception is sent: with ids a
                // and b where b is unknown, no partial response for a goes out.
                foreach( Google.ProtocolBuffers.ByteString eid in endpointIds )
                {
                    IList<Endpoint> endpointsForEP = XIORegistry.GetEndpointsForEndpointID( eid );

                    if( endpointsForEP == null )
                    {
                        EndpointNotFoundException endpointNotFound = new EndpointNotFoundException(
                            "Can not find endpoints for " + XIOProtobufCommonMsgUtil.hexString( eid ) );

                        ObjectGridXIOException ogxioE = ObjectGridXIOException.createAugmentedException(
                            (MessageInfoImpl)messageInfo, endpointNotFound );

                        MessageDispatcher.sendException( messageInfo, ogxioE );
                        return;
                    }

                    EndpointList endpoints =
                        EndpointList.CreateBuilder().AddRangeEndpoints( endpointsForEP ).Build();

                    x.AddEndpointLists( endpoints );
                }

                MessageInfoImpl newInfo = (MessageInfoImpl)MessageInfoFactory.GetInstance().CreateMessageInfo( x.Build() );

                if( clientSecurityContext != null )
                {
                    newInfo.SetClientSecurityContext( clientSecurityContext );
                }

                newInfo.SetReplyToId( messageInfo.GetRequestID() );
                messageInfo.GetSender().Tell( newInfo );
            }
            else if( message is ForceJavaCore )
            {
                // ForceJavaCore is accepted and ignored, with no reply.
                return;
            }
            else if( message is EmptyMessage )
            {
                // do nothing, EmptyMessage is used to avoid sending responses
                // when message chunks are dropped because clients are unavailable
                return;
            }
            else if( message is Broadcast )
            {
                Broadcast bc = (Broadcast)message;
                handleBroadcast( messageInfo, bc );
            }
            //ExceptionMessage sent when request timeout
            //happens on client side and client consider
            //server side failed.
            else if( message is ExceptionMessage )
            {
                // Dropped without a reply.
                return;
            }
            else
            {
                var msgTypeName = message.GetType().Name;
                if( LOGGER.IsDebugEnabled )
                {
                    LOGGER.Debug( "Receive: Received an unexpected message type [" + msgTypeName + "]" );
                }
                // Any message type not handled above makes Receive throw GridException.
                throw new IBM.VeltaNor.Caching.GridException( "unsupported message type: " + msgTypeName );
            }

        }//Receive

        //
        // extract new message from the old bin data
        private MessageInfo extractV1Broadcast( MessageInfo message, Broadcast bc )
        {
            // In the V1 layout the inner message fills the readable region of the first chunk
            // only. It is parsed straight from that chunk's backing array. On success chunk 0 is
            // released and any later chunks move to the new MessageInfo; on failure every chunk is
            // released and the exception is rethrown. For example, with 3 chunks, chunk 0 is
            // parsed and released and chunks 1 and 2 are attached.
            if( LOGGER.IsTraceEnabled )
            {
                LOGGER.Trace( "Extracting V1 inner message from broadcast" );
            }

            MessageInfo info = message;
            XsByteBuffer[] chunks = message.GetChunks();

            // The offset is absolute within the backing array: the array offset plus the current
            // position.
            int offset = chunks[0].arrayOffset() + chunks[0].position();
            int length = chunks[0].remaining();

            Google.ProtocolBuffers.IMessage new_msg;

            try
            {
                new_msg = XIOProtobufCommonMsgUtil.parseMessage<Google.ProtocolBuffers.IMessage>(
                    XIOMessageTypes.getMessageTypeForID( bc.Type ),
                    chunks[0].array(), offset, length );

                XIOChannelUtils.CheckForXIORefs( bc.Type, new_msg, (MessageInfoImpl)message );
            }
            catch( Exception e )
            {
                if( LOGGER.IsDebugEnabled )
                {
                    LOGGER.Debug( "Error handling v1 broadcast, {0} chunks, {1}", chunks.Length, e );
                }

                for( int i = 0; i < chunks.Length; i++ )
                {
                    chunks[i].release();
                }

                throw;
            }

            chunks[0].release();
            info = MessageInfoFactory.GetInstance().CreateMessageInfo( new_msg );

            if( 1 < chunks.Length )
            {
                XsByteBuffer[] trailingChunks = new XsByteBuffer[chunks.Length - 1];
                Array.Copy( chunks, 1, trailingChunks, 0, trailingChunks.Length );
                info.SetChunks( trailingChunks );
            }

            return info;
        }//extractV1Broadcast

        //
        //
        // extract new message from the old bin data
        private MessageInfo extractV2Broadcast( MessageInfo message, Broadcast bc )
        {
            // In the V2 layout MsgCount gives how many leading chunks hold the inner message, read
            // through an XIOBBInputStream, and the rest become the new MessageInfo's chunks. For
            // example, with 5 chunks and MsgCount 2, chunks 0 and 1 are parsed and chunks 2 to 4
            // are attached. A count above the chunk total releases every chunk and throws.
            if( LOGGER.IsTraceEnabled )
            {
                LOGGER.Trace( "Extracting V2 inner message from broadcast" );
            }

            MessageInfo info = message;
            XsByteBuffer[] chunks = message.GetChunks();
            XsByteBuffer[] trailingChunks = null;

            uint innerMsgSize = bc.MsgCount;
            if( LOGGER.IsTraceEnabled )
            {
                LOGGER.Trace( "Inner message in {0} of {1} chunks", innerMsgSize, chunks.Length );
            }

            if( innerMsgSize > chunks.Length )
            {
                if( LOGGER.IsDebugEnabled )
                {
                    LOGGER.Debug( "Error handling v2 broadcast, inner message count {0} exceeds {1} chunks", innerMsgSize, chunks.Length );
                }

                XsByteBufferUtilsInternal.releaseBufferArray( chunks );

                throw new ObjectGridXIOException( "broadcast inner message count " + innerMsgSize
                    + " exceeds the number of received chunks " + chunks.Length );
            }

            XsByteBuffer[] innerMsgChunks = new XsByteBuffer[innerMsgSize];

            // When every chunk belongs to the inner message, there are no trailing chunks and the
            // new MessageInfo gets none.
            if( chunks.Length == innerMsgSize ) // limit case where entire message is limited to one chunk.
            {
                innerMsgChunks = chunks;
            }
            else // add any trailing chunks into the message so the remaining methods can continue with their handling
            {
                trailingChunks = new XsByteBuffer[chunks.Length - innerMsgSize];

                for( uint i = 0; i < innerMsgSize; i++ )
                {
                    innerMsgChunks[i] = chunks[i];
                }

                uint j = 0;

                // i starts at the first trailing chunk while j fills the trailing array from 0.
                for( uint i = innerMsgSize; j < trailingChunks.Length; ++j, ++i )
                {
                    trailingChunks[j] = chunks[i];
                }
            }

            XIOBBInputStream inputStream = new XIOBBInputStream( innerMsgChunks );
            Google.ProtocolBuffers.IMessage new_msg;
            try
            {
                new_msg = XIOProtobufCommonMsgUtil.parseMessage<Google.ProtocolBuffers.IMessage>(
                    XIOMessageTypes.getMessageTypeForID( bc.Type ), inputStream );

                XIOChannelUtils.CheckForXIORefs( bc.Type, new_msg, (MessageInfoImpl)message );
            }
            catch( Exception e )
            {
                if( LOGGER.IsDebugEnabled )
                {
                    LOGGER.Debug( "Error handling v2 broadcast, {0}, {1}", inputStream, e );
                }
                // On a parse failure only the trailing chunks are released here; the stream over
                // the inner chunks is closed in the finally block.
                if( trailingChunks != null )
                {
                    XsByteBufferUtilsInternal.releaseBufferArray( trailingChunks );
                }

                throw;
            }
            finally
            {
                inputStream.Close();
            }

            info = MessageInfoFactory.GetInstance().CreateMessageInfo( new_msg );

            if( trailingChunks != null )
            {
                info.SetChunks( trailingChunks );
            }

            return info;
        }//extractV2Broadcast




        //
        //the message HAS to have a particular object (byte buf) as the last entry in the array list
        //and can't be anywhere else. if 2nd object encoded n first then this will fail.
        private void handleBroadcast( MessageInfo message, Broadcast bc )
        {
            // A Type field means an inner message is present. MsgCount then selects the V2 layout,
            // and its absence selects V1. Without a Type, the original MessageInfo is dispatched
            // unchanged. Any exception, including those rethrown by the extract methods, is logged
            // through FirstFail and swallowed, so a bad broadcast never escapes Receive.
            try
            {
                MessageInfo info = message;

                //deal with included message
                if( bc.HasType )
                {
                    if( bc.HasMsgCount )
                    {
                        info = extractV2Broadcast( message, bc );
                    }
                    else
                    {
                        info = extractV1Broadcast( message, bc );
                    }
                }
                else
                {
                    //otherwise it was a "BroadcastText" message which has no extracted message
                }

                //now dispatch
                if( bc.HasName )
                {
                    if( LOGGER.IsTraceEnabled )
                    {
                        LOGGER.Trace( "handleBroadcast: Incoming named broadcast [{0}]", bc.Name );
                    }

                    BroadcastRegistry.dispatch( bc.Name, info );
                }
                else
                {
                    if( LOGGER.IsTraceEnabled )
                    {
                        LOGGER.Trace( "handleBroadcast: Incoming global broadcast" );
                    }

                    // Unnamed broadcasts go to listeners registered under "*".
                    BroadcastRegistry.dispatch( "*", info );
                }
            }
            catch( Exception x )
            {
                LOGGER.FirstFail( "handleBroadcast: Error handling broadcast dispatch.  " + x.GetType() + ", " + x.Message );
            }
        }//handleBroadcast

    }
}
