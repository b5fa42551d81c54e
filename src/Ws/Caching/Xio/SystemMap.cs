/*
 * Describes the internal side of a cache map. It applies a transaction's log sequence to the map
 * and can undo it, and it looks up raw entries with locking options. It converts keys and values
 * to and from bytes through the configured serializers. It extends KeyConfig and CacheEntryHelper
 * and exposes its backing map, grid and name.
 */
using System.Collections;
using System.Collections.Generic;
using IBM.Ws.Caching.Xio.Plugins.Io;
using NLog;

namespace IBM.Ws.Caching.Xio
{
	internal interface SystemMap : KeyConfig, CacheEntryHelper
	{
		long applyPMap(TxID tx, LogSequenceImpl ls);

		void applyCacheLoader(SessionImpl session, TxID tx, LogSequenceImpl logSequence);

		/// <summary>
		/// Full lookup form: the caller sets update intent, bypass of the base map, a lock timeout
		/// override, auto-commit and lock isolation. The overload below takes only the key.
		/// </summary>
		SystemCacheEntry getRaw(TxID txid, object key, bool forUpdate, bool bypassBaseMap, bool implicitGetOperation, int lockTimeoutOverride, bool autoCommit, int lockIsolationLevel);

		SystemCacheEntry getRaw(object key);

		IList<CacheEntry> getAllRaw(TxID txid, IList keys, bool forUpdate, bool bypassBaseMap, int lockTimeoutOverride, bool autoCommit, int lockIsolationLevel);

		SystemCacheEntry createCacheEntry(Session session, object k, object v);

		LockResult lockAndCheckExistence(TxID txID, object key, byte lockMode, long lockTimeout, System.Threading.Thread thread);

		/// <summary>
		/// Batch form of the method above: it takes a key list and returns an array of lock results
		/// instead of a single one.
		/// </summary>
		LockResult[] lockAllAndCheckExistence(TxID txID, IList keyList, byte lockMode, long lockTimeout, System.Threading.Thread thread);

		void undoApplyPMap(TxID tx, LogSequenceImpl ls);

		BackingMap getBackingMap();

		Ws.Caching.Utils.XsByteBuffer objectToByteBuffer(object value, CopyToBytesType type);

		byte[] objectToBytes(object value, CopyToBytesType type);

		object bytesToObject<TValue>(byte[] bytes, CopyToBytesType type);

		DataObjectContextExtensions getSerializerContext();

		bool useValueSerializer();

		ValueSerializerPlugin getValueDataSerializer();

		bool isVersionableValueSerializer();

		bool useKeySerializer();

		KeySerializerPlugin getKeyDataSerializer();

		DataObjectValueFactory getValueFactory();

		KeyConversion getKeyConversion();

		string getName();

		ObjectGrid getObjectGrid();

		byte[] redoObjectToBytesIfNecessary(object updatedValue, CopyToBytesType type, byte[] updatedValueBytes);

		bool isCopyToBytesXDF();
	}
}
