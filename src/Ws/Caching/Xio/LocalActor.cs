namespace IBM.Ws.Caching.Xio
{
    /// <summary>An actor or future registered in this process: messages for it are handed to Receive.</summary>
    internal interface LocalActor : ActorRef, Acting
    {
        void Receive(MessageInfo message);
    }
}
