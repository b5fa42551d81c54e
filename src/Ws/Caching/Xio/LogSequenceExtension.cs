/*
 * Adds cloning and an int special-map flag to LogSequence.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface LogSequenceExtension : LogSequence
    {
        LogSequence Clone();
        void setSpecialMapFlag(int specialMap);
        int getSpecialMapFlag();
    }
}
