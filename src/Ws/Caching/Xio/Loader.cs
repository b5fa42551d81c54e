/*
 * Declares preloading a map through a Session, fetching a key list under a TxID with an update
 * flag, and batch updating from a LogSequence.
 */
using System.Collections;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    internal interface Loader
    {
        void preloadMap(Session session, BackingMap backingMap);
        IList get(TxID txid, IList keyList, bool forUpdate);
        void batchUpdate(TxID txid, LogSequence sequence);
    }
}
