/*
 * Declares a plugin bound to one BackingMap through a setter and getter, and is also Initializable
 * and Destroyable.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface BackingMapPlugin : Initializable, Destroyable
	{
		void setBackingMap(BackingMap map);
		BackingMap getBackingMap();
	}
}
