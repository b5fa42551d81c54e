/*
 * Wraps a local actor or a future so that it can be addressed from elsewhere, and delivers
 * incoming messages to it through Dispatch. The kind chosen at construction decides how receive
 * failures are handled and where chunks come from. Subclasses may report another kind. Hashing and
 * equality use the wrapped object's registry index, registry id and endpoint id rather than the
 * wrapper instance.
 */
using System;
using System.Collections.Generic;
using Google.ProtocolBuffers;
using System.Text;
using IBM.Ws.Caching.Xio;

namespace IBM.Ws.Caching.Xio
{
	using ClientLogger = IBM.Ws.Caching.Logging.ClientLogger;
	using Messages = IBM.Ws.Caching.Logging.Messages;
	using Message = Google.ProtocolBuffers.IMessage;
	using XsByteBuffer = IBM.Ws.Caching.Utils.XsByteBuffer;
    /// <summary>
	/// A Referable (aka referenceable) is similar to a Java reference.  A Referable 
	/// can only refer to an Actor or a Future - i.
	/// e. the object must be able to receive messages.  The Referable can be wrapped in an XIORef and thus serialized and transmitted to remote machines
	/// </summary>
	internal class XIOReferable
	{

	  private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.Xio", "XIOReferable");

	  public enum REFERRABLE_TYPE
	  {
		 ACTOR, FUTURE, TOMBSTONE
	  }

	  private readonly REFERRABLE_TYPE type;
	  private LocalActor registered;
	  /// <summary>
	  /// This is set only by the future constructor and stays null for actors, which is why
	  /// hasCallback checks it for null.
	  /// </summary>
	  private FutureImpl futureImpl;

	  public XIOReferable(LocalActor a)
	  {
		 this.registered = a;
		 this.type = REFERRABLE_TYPE.ACTOR;
	  }

	  public XIOReferable(FutureImpl f)
	  {
		 // A future is stored both as the receiver and in futureImpl, so it can take messages and
		 // also answer the chunk and callback calls.
		 this.registered = f;
		 this.futureImpl = f;
		 this.type = REFERRABLE_TYPE.FUTURE;
	  }

	  /// <summary>
	  /// This is used only for logging. An exception thrown while reading the message becomes a
	  /// string instead of escaping Dispatch.
	  /// </summary>
	  private string resolveMsgClass(MessageInfoImpl messageInfo)
	  {
		 try
		 {
			Message message = messageInfo.GetMessage(false);
			if (message != null)
				return message.GetType().Name;
			else
				return "NoMessage";
		 }
		 catch (Exception e)
		 {
			return "Error " + e.ToString();
		 }
	  }

	  /// <summary>
	  /// Send a message to the referable (aka referenced) object.
	  /// </summary>
	  public virtual void Dispatch(MessageInfo messageInfoIn)
	  {
		 string messageClassName = "NoMessage";
		 MessageInfoImpl messageInfo = (MessageInfoImpl)messageInfoIn;
		 // The message class is resolved here only when trace or debug logging is on. Otherwise it
		 // is resolved only if a receive failure needs it for the log.
		 bool tracing = false; // #512870 lazy eval message tracing

		 if (LOGGER.IsTraceEnabled || LOGGER.IsDebugEnabled)
		 {
			messageClassName = resolveMsgClass(messageInfo);
			tracing = true;
		 }

		 if (LOGGER.IsEntryEnabled)
		 {
			LOGGER.Entry("Dispatch: msgClass=" + messageClassName + ", local msgReqId=" + messageInfo.GetRequestID() + ", from remote msgId=" + messageInfo.GetMessageId() + ", type=" + type);
		 }

		 // When a future's receive fails, the failure is only logged and the sender gets no reply.
		 // When an actor's receive fails, the exception is augmented, logged and sent back to the
		 // sender.
		 if (type == REFERRABLE_TYPE.FUTURE)
		 {
			try
			{
			   registered.Receive(messageInfo);
			}
			catch (Exception e)
			{
			   // Including message tracing for diagnosing message issues.
			   string filter = getSender(messageInfo) + " [" + messageInfo.GetMessage(false) + "]";
			   if (!tracing)
			   {
				  messageClassName = resolveMsgClass(messageInfo);
				  tracing = true;
			   }
			   LOGGER.FirstFail("Dispatch: msgClass='" + messageClassName + "'; local msgReqId='" + messageInfo.GetRequestID() + "'; from remote msgId='" + messageInfo.GetMessageId() + "'; filter='" + filter + "' - exception on calling Future '" + registered + "' receive, e = '" + e + "'");
			}
		 }
		 else
		 {
			try
			{
			   registered.Receive(messageInfo);
			}
		 catch (Exception e)
		 {
			// #509856: convert any runtime exception back into CacheEx
			IMessage msg = messageInfo.GetMessage(false);
			// Including message tracing for diagnosing message issues.
			String receiveInfo = getSender(messageInfo) + " [" + ((msg == null) ? "No Message" : msg.ToString()) + "]";
			
			if (!tracing)
			{
				messageClassName = resolveMsgClass(messageInfo);
				tracing = true;
			}
			// The exception is augmented with message context before it is logged and returned to
			// the sender.
			e = ObjectGridXIOException.createAugmentedException(messageInfo, e); 
			LOGGER.FirstFail("Dispatch: msgClass='" + messageClassName + "'; local msgReqId='" + messageInfo.GetRequestID() + "'; from remote msgId='" + messageInfo.GetMessageId() + "'; filter='" + receiveInfo + "' - exception on calling Actor '" + registered + "' receive, e = '" + e + "'");
			// return sender an error not a hang
			MessageDispatcher.sendException((MessageInfo)messageInfo, e);
			}
		 }

		 if (LOGGER.IsExitEnabled)
		 {
			LOGGER.Exit("Dispatch: " + messageClassName + ", local reqId=" + messageInfo.GetRequestID() + ", from remote msgId=" + messageInfo.GetMessageId());
		 }
	  }

	  public virtual int GetSlot()
	  {
		 return registered.GetRegistryIndex();
	  }

	  public virtual REFERRABLE_TYPE GetReferableType()
	  {
		 return type;
	  }

	  public virtual ActorRef GetRegistered()
	  {
		 return this.registered;
	  }
	  public virtual Acting GetActing()
	  {
		 return this.registered;
	  }

	  public override int GetHashCode()
	  {
		 int idx = this.registered.GetRegistryIndex();
		 // The hash is the sum of the hash codes of the index, the registry id and the endpoint
		 // id, so two wrappers of the same registered object hash alike.
		 return idx.GetHashCode() + registered.GetRegistryID().GetHashCode() + registered.GetEndPointId().GetHashCode();
	  }

	  public override bool Equals(object o)
	  {
		 if (this == o)
			 return true;

		 if (o == null || !(o is XIOReferable))
			 return false;

		 XIOReferable xioRef = (XIOReferable)o;
		 // Equality also requires the same referable type, registry index and registry id, and
		 // that both endpoint ids are the same object by reference.
		 if (!xioRef.GetReferableType().Equals(type))
			 return false;

		 ActorRef ar = xioRef.GetRegistered();
		 if (ar.GetRegistryIndex() == this.registered.GetRegistryIndex() && ar.GetRegistryID() == this.registered.GetRegistryID() && object.ReferenceEquals(ar.GetEndPointId(), this.registered.GetEndPointId()))
			 return true;

		 return false;
	  }

	  public override string ToString()
	  {
		  StringBuilder sb = new StringBuilder(32);
		 sb.Append('[').Append(base.ToString());
		 sb.Append(",registered=").Append(this.registered);
		 sb.Append(']');
		 return sb.ToString();
	  }

	  public virtual XsByteBuffer[] getChunks(IList<int> localChunkSizes, MessageInfoImpl messageInfoImpl)
	  {
		 ChunkAllocator source = null;
		 // A future supplies chunks through its chunk allocator. An actor supplies them only if it
		 // is a ChunkAllocator itself. Otherwise the result is null.
		 if (type == REFERRABLE_TYPE.FUTURE)
		 {
			source = futureImpl.getChunkAllocator();
		 }
		 else if (registered is ChunkAllocator)
		 {
			source = (ChunkAllocator)registered;
		 }
		 if (source != null)
		 {
			return source.getChunks(localChunkSizes, messageInfoImpl);
		 }
		 return null;
	  }

	  public virtual bool hasCallback()
	  {
		return futureImpl != null && futureImpl.hasCallback();
	  }

	  private string getSender(MessageInfo messageInfo)
	  {
		ActorRef sender = messageInfo.GetSender();
		// With no sender, the result is an empty string, so the log text can be built without a
		// null check.
		string senderString = "";
		if (sender != null)
		{
		   senderString = sender.ToString();
		}
		return senderString;
	  }

	}

}
