namespace IBM.Ws.Caching.Xio {
  using System;
  using System.Text;
  using System.Runtime.CompilerServices;

  using Google.ProtocolBuffers;

  using com.ibm.ws.xs.xio.protobuf;
  using IBM.Ws.Caching.Logging;

/// <summary>
/// Queued task that delivers a received message to its target and
/// sends any failure back to the sender.
/// </summary>
  internal class XIORegistryRunnable :Runnable
	{
		private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "XIORegistryRunnable");
		private static readonly string BAD_ENDPOINT_MARKER = "Target has an endpoint id=";

		private MessageInfoImpl    Message;
		private XIOReferable       referable;
		
		internal XIORegistryRunnable (MessageInfoImpl msg, XIOReferable xioref)
		{
			Message = msg;
			referable = xioref;
		}
		
		public MessageInfoImpl getMessageInfoImpl ()
		{
			return Message;
		}
		
		public XIOReferable getReferable ()
		{
			return referable;
		}

		public bool shouldQueue() {
		  // With no referable the task always queues; only future-type referables run without
		  // queuing.
		  if (referable == null) return true;
		  return referable.GetReferableType() != XIOReferable.REFERRABLE_TYPE.FUTURE;
		}
		
		public void run ()
		{
			if (logger.IsTraceEnabled)
				logger.Trace("run: " + this);
		    
			try
			{
				// The argument false is passed through unchanged; its meaning is defined by
				// MessageInfoImpl.
				IMessage m = Message.GetMessage(false);
				if (m is ExceptionMessage)
				{
					ExceptionMessage em = (ExceptionMessage)m;
					if (em.HasExceptionMessage_)
					{
						String excMsg = em.ExceptionMessage_;

						// Check for our end-point-has-changed marker in the exception message
						int posMarker = excMsg.IndexOf(BAD_ENDPOINT_MARKER);
						// The endpoint id is extracted only when the marker is followed by a
						// space; ids at the end of the message are not found, and the extracted
						// value is not used further.
						if (-1 != posMarker)
						{
							// Get the part after the marker
							int posStart = posMarker + BAD_ENDPOINT_MARKER.Length;

							// Find the next space
							int posBlank = excMsg.IndexOf(' ', posStart);
							if (-1 != posBlank)
							{
								// Get the endpoint id
								String ep = excMsg.Substring(posStart, posBlank - (posStart));
							} // found next blank
						} // found BAD_ENDPOINT_MARKER
					} // has exception message
				} // exception message
      
				// Every message, exception or not, goes to the target; the parsing above never
				// blocks delivery.
				XIORegistry.SendToTarget(Message.GetTarget(), referable, Message);
			}
			catch (Exception e)
			{
				// Send the exception back to the client to stuff in the future/context
				if (logger.IsDebugEnabled)
					logger.Debug("run: exception on calling sendToTarget: {0} '{1}'", e.GetType(), e.Message);

				// Any failure during parsing or delivery is returned to the sender so its pending
				// future or context completes instead of waiting.
				MessageDispatcher.sendException(
				  Message.GetSender(), Message.GetTarget(), e);
			}
		}
		
		public override String ToString()
		{
			// 32 is only an initial capacity; the builder grows as needed.
			StringBuilder sb = new StringBuilder(32);
			sb.Append('[').Append(GetType().Name).Append('@').Append(GetHashCode());
			sb.Append(" msg=").Append((object)Message);
			sb.Append(" ref=").Append((object)referable);
			sb.Append(']');
			return sb.ToString();
		}
	}
}
