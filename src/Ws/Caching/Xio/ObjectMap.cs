/*
 * Declares a named map of key and value objects with single and list-based get, put, insert,
 * update, upsert, remove, invalidate and lock calls, plus TTL, lock timeout and put mode settings.
 * ObjectMapExtensions adds overloads that carry update, dirty-read, version and long context
 * arguments, and gives access to the key type and the internal key.
 */
using System;
using System.Collections;


using IBM.VeltaNor.Caching.Map;

namespace IBM.Ws.Caching.Xio
{
	internal interface ObjectMap
	{
		String getName();

		/// <summary>
		/// The type argument does not change the return type, which stays object, so callers still
		/// have to cast.
		/// </summary>
		Object get<T>(Object key);

		Object put(Object key, Object value);

		Object getForUpdate<T>(Object key);

		Object remove(Object key);

		IList getAll<T>(IList keyList);

		IList getAllForUpdate<T>(IList keyList);

		void removeAll(IList keyList);

		void putAll(System.Collections.IDictionary map);

		void invalidate(Object key, bool isGlobal);

		void invalidateAll(IList keyList, bool isGlobal);

		int setTimeToLive(int ttl);

		void update(Object key, Object value);

		void insert(Object key, Object value);

		void flush();

		bool containsKey(Object key);

		void touch(Object key);

		void setLockTimeout(int seconds);

		bool Lock(Object key, LockMode lockMode);

		System.Collections.Generic.IList<bool> lockAll(IList keyList, LockMode lockMode);

		void upsert(Object key, Object value);

		void upsertAll(System.Collections.IDictionary map);

		/// <summary>
		/// The mode is one of the two PutMode values, INSERTUPDATE or UPSERT.
		/// </summary>
		void setPutMode(PutMode putMode);

		PutMode getPutMode();
	}

	/// <summary>
	/// Defines the operations that can be performed on an ObjectMap.
	/// This interface is exposed to the Container Server.
	/// More than others, some operations that can be performed on an ObjectMap can have many overrides.
	/// </summary>
	internal interface ObjectMapExtensions : ObjectMap
	{
		Object get<T>(Object key, bool forUpdate, bool dirtyRead, bool returnValue);

		Object getWithSingleRetry<T>(Object key);

		/// <summary>
		/// overrideIsolationLevel is an int, which matches the int isolation level used by
		/// ObjectGrid and ObjectGridConfiguration.
		/// </summary>
		IList getAll<T>(IList keyList, bool forUpdate, int overrideIsolationLevel, bool returnValue);

        void update(Object key, Object value, Object versionValue, long context);

		Object remove(Object key, Object versionValue, long context);

		void insert(Object key, Object value, long context);

		void touch(Object key, bool getLock, bool throwException);

		Object put(Object key, Object value, long context);

		void upsert(Object key, Object value, long context);

		KeyType getKeyType();

		Object getInternalKey(Object key);
	}
}
