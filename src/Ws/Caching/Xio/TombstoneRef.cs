/*
 * Stands in for a referable whose actor has stopped. It keeps the stopped reference and answers
 * slot, registered-actor and acting queries from it. Every message dispatched to it is answered by
 * sending an InvalidXIORefException back to the sender. A one-shot timer removes it from
 * XIORegistry five minutes after it is created. It offers no chunks and no callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
	using ClientLogger = IBM.Ws.Caching.Logging.ClientLogger;
	using Message = Google.ProtocolBuffers.IMessage;
	using XsByteBuffer = IBM.Ws.Caching.Utils.XsByteBuffer;

	internal class TombstoneRef : XIOReferable
	{
	  private static ClientLogger logger = ClientLogger.GetClientLogger("Client.XIO", "TombstoneRef");

	  private XIOReferable stoppedRef;
	  private string targetInfo;
	  private Timer timer;

	  /// <summary>
	  /// The base constructor gets the stopped reference's registered actor cast to LocalActor, and
	  /// the name lookup casts it to Actor, so either cast throws if the object is not of that
	  /// type. The description is built once, for example "Tombstone(T, n id: 12 index: 3)".
	  /// </summary>
	  internal TombstoneRef(XIOReferable xioref) : base((LocalActor)xioref.GetRegistered())
	  {
		this.stoppedRef = xioref;
		ActorRef ar = xioref.GetRegistered();
		StringBuilder bldr = new StringBuilder(64);
		bldr.Append("Tombstone(");
		bldr.Append(ar.GetType().Name);
		string arName = ((Actor)ar).GetName();
		if (arName != null)
		{
		   bldr.Append(", ").Append(arName);
		}
		bldr.Append(" id: ").Append(ar.GetRegistryID());
		bldr.Append(" index: ").Append(ar.GetRegistryIndex());
		bldr.Append(')');
		this.targetInfo = bldr.ToString();
		// A due time of 300000 ms and a period of -1 make the timer fire once, after five minutes.
		// The timer field keeps it referenced.
		this.timer = new Timer(this.ExpiredCallback, this, 300000, -1);
	  }

	  public void ExpiredCallback(object state)
	  {
		 XIORegistry.DeRegister(this);
		 }

	  // receive an incomming message
	  public override void Dispatch(MessageInfo mi)
	  {
		 MessageInfoImpl messageInfo = (MessageInfoImpl)mi;
		 
		 if (logger.IsDebugEnabled)
		 {
			// this is a new request even if messageInfo already had a requestID
			// I'm using a message id which is unique across all remote XIO.EndPoints
			// because we are sending the TombstoneException immediately back to
			// the sender of the stopped message
			Message message = mi.GetMessage(false);
			string msgClass = "No message";
			if (message != null)
			{
			   msgClass = message.GetType().Name;
			}
			logger.Debug("Tombstone received local reqId=" + mi.GetRequestID() + ", remote reqId=" + ((MessageInfoImpl)mi).GetMessageId() + " [" + mi + "] " + msgClass + " for " + this);
		 }

		 // The exception carries the stopped reference's id, the id of the message that reached
		 // the tombstone and the sender's endpoint id. When the message has no sender endpoint,
		 // the local endpoint id is used.
		 com.ibm.ws.xs.xio.protobuf.XIORef stoppedRefProto = GetRegistered().GetID();
		 InvalidXIORefException tombstone = new InvalidXIORefException(this.targetInfo, stoppedRefProto);
		 tombstone.setCausedByMessageId(messageInfo.GetMessageId());
		 Google.ProtocolBuffers.ByteString endpointId = mi.getSenderEndpointId();
		 if (endpointId == null)
		 {
			endpointId = XIORegistry.GetLocalEndPointID();
		 }
		 tombstone.setCausedByEndpointId(endpointId.ToByteArray());
		 MessageDispatcher.sendException(mi.GetSender(), stoppedRefProto, tombstone);
	  }

	  // refindex is an endpoint-specific index to a particular Object
	  public override int GetSlot()
	  {
		 return stoppedRef.GetSlot();
	  }

	  public override REFERRABLE_TYPE GetReferableType()
	  {
		 return REFERRABLE_TYPE.TOMBSTONE;
	  }

	  public override ActorRef GetRegistered()
	  {
		 return stoppedRef.GetRegistered();
	  }
	  public override Acting GetActing()
	  {
		return stoppedRef.GetActing();
	  }

	  public override string ToString()
	  {
		 return this.targetInfo;
	  }

	  public override XsByteBuffer[] getChunks(IList<int> localChunkSizes, MessageInfoImpl mi)
	  {
		return null;
	  }

	  public override bool hasCallback()
	  {
		 return false;
	  }
   }
}
