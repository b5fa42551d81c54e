
/*
 * Declares one log record: type, undo type, key, current value, before and after images, cache
 * entry and pending flag.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface LogElement
	{
        LogType getType();
        object getCurrentValue();
        CacheEntry getCacheEntry();
        bool isPending();
        long getLastAccessTime();
        LogType getUndoType();
        object getBeforeImage();
        object getAfterImage();
        object getKey();
    }
}
