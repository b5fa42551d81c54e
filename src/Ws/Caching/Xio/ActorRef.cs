using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Represents the object through which a remote actor can be contacted.
	/// 
	/// Note that ActorRef can be used in the field type for protobuf messages, but the only
	/// field on ActorRef that will ever be carried will be the XIORef.
	/// </summary>
	internal interface ActorRef : Identifiable, XIORegistered
	{
		/// <summary>
		/// Reports whether this reference handles local sends asynchronously; the Tell and Ask
		/// overloads below are declared without any blocking contract.
		/// </summary>
		bool doesLocalAsync();

		/// <summary>
		/// Sends a message to the actor represented by this reference, with no sender.
		/// 
		/// No Future is created, so no reply will occur, although Setup may be called with a null reply-to.
		/// </summary>
		void Tell(MessageInfo message);

		/// <summary>
		/// Sends a message to the actor represented by this reference.
		/// The actor represented by replyto will be informed as the sender of the message.
		/// </summary>
		void Tell(MessageInfo message, ActorRef replyto);

		/// <summary>
		/// Sends a protobuf message to the actor represented by this reference, and returns a Future representing the replies to that message.
		/// 
		/// The return type on a Future will be <code>ActorRef</code> by default. The <code>ActorRef</code> may be supplemented with a <code>Callback</code>
		/// to provide post-processing of the reply.
		/// </summary>
		Future Ask(MessageInfo message);

		/// <summary>
		/// Sends a proto buf message to the actor represented by this refernece, and returns a Future representing
		/// the expected returned message.
		/// 
		/// The callback will be executed in order to provide post-processing of replies.
		/// </summary>
		Future Ask(MessageInfo message, Callback c);
	}
}
