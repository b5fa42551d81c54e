/*
 * Declares notification of an ExceptionMessage together with the XIORef of the destination actor.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal interface DispatchExceptionListener
    {
        void dispatchException(XIORef destinationActor, ExceptionMessage exceptionEncountered);
    }
}
