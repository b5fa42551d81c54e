/*
 * Declares a named map's change log within an ObjectGrid, with size, dirty and rollback flags, and
 * IMapIterator views over pending changes, all changes, or changes filtered by type or key lists.
 */
using System.Collections;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface LogSequence
	{
		int size();

		IMapIterator getPendingChanges();
		IMapIterator getAllChanges();

		IMapIterator getChangesByTypes(IList types);

		IMapIterator getChangesByKeys(IList keys);

		string getMapName();

		string getObjectGridName();

        bool isDirty();

        bool isRollback();
    }
}
