/*
 * Declares allocation of an XsByteBuffer array from a list of requested chunk sizes and a
 * MessageInfoImpl.
 */
using System;
using System.Collections.Generic;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    internal interface ChunkAllocator
	{
#pragma warning disable 475
        XsByteBuffer[] getChunks(IList<Int32> localChunkSizes,
            MessageInfoImpl messageInfoImpl);
    }
}
