/*
 * Declares a hashtable of SystemCacheEntry subtypes in which most operations take a TxID; entries
 * can be inserted, updated, removed, and walked through first, last, next and previous. It also
 * reports size, maximum size and used bytes, can be reset, and holds a BaseMap and a
 * CacheEntryFactory.
 */
using System;
using System.Collections.Generic;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface ObjectGridHashtable<MapEntry> 
	where MapEntry : SystemCacheEntry
	{
		void clear(TxID tranID);
        bool containsKey(TxID tranID, object key);
		MapEntry get(TxID tranID, object key, bool updateRevision);
		/// <summary>
		/// Hash lookup takes no TxID and returns a List, so several entries can share one hash
		/// code.
		/// </summary>
		List<MapEntry> getByHash(int hashCode);
		MapEntry remove(TxID tranID, MapEntry element, bool invalidated,
				bool bOverrideRevHistory);
		MapEntry refreshQueue(TxID tranID, MapEntry element);
		MapEntry update(TxID tranID, Object oldValue, MapEntry newElement,
				bool bOverrideRevHistory);
		bool insert(TxID tranID, MapEntry newElement);
		int size();
		int maxSize();
	    long getUsedBytes();
		MapEntry first(TxID tranID);
		MapEntry last(TxID tranID);
		MapEntry next(TxID tranID, MapEntry element);
		MapEntry prev(TxID tranID, MapEntry element);
	    IEnumerator<MapEntry> elements(BackingMap map);
		CacheEntryFactory getCacheEntryFactory();
		bool copiesOnRead();
		void destroy(int destroyType);

		ObjectGridHashtable<MapEntry> reset();
		void setBaseMap(BaseMap baseMap);
		BaseMap getBaseMap();
	}
}
