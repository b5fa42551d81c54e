/*
 * Declares completion hooks: OnComplete receives the received message, the sent message and their
 * Future, OnFailure receives an exception, and OnSuccess receives a protobuf IMessage.
 */
using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal interface Callback
    {
		void OnComplete( MessageInfo receivedMessageInfo, MessageInfo sentMessageInfo, Future future);
		void OnFailure(Exception e);
		void OnSuccess(IMessage m);
	}
}
