/*
 * Declares read and configuration accessors for a named map, and an extended contract that adds
 * key typing, key and value factories, a serializer context and conversion between objects and
 * bytes. BackingMapExtensions inherits every BackingMap member, so anything that implements it can
 * also be passed where a plain BackingMap is expected.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface BackingMap
	{
		string getName();
		void setCopyMode(CopyMode mode, object valueInterface);
		CopyMode getCopyMode();
		void setLockStrategy(LockStrategy lockStrategy);
		LockStrategy getLockStrategy();
        bool getReadOnly();

        ObjectGrid getObjectGrid();

		void setLockTimeout(int seconds);
		int getLockTimeout();

		bool getNullValuesSupported();
		int getTimeToLive();

        PartitionManager getPartitionManager();

		int getMapType();

		string getMapSetName();

        bool isNearCacheEnabled();
	}
	
	internal interface BackingMapExtensions : BackingMap
	{
		KeyType getKeyType();

		DataObjectKeyFactory getKeyFactory();

		DataObjectContextExtensions getSerializerContext();

		bool useValueSerializer();

	   bool useKeySerializer();

		DataObjectValueFactory getValueFactory();

		/// <summary>
		/// The CopyToBytesType argument says which part of an entry the bytes hold, such as key,
		/// value or TTL data; objectToBytes takes the same selector.
		/// </summary>
		object bytesToObject<TValue>(byte[] bytes, CopyToBytesType type);

        byte[] objectToBytes(object value, CopyToBytesType type);

		ActivationType getActivationType();
        bool isCopyToBytesXDF();
    }
}
