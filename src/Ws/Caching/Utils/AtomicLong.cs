/*
 * A long counter whose reads, writes and updates each run under a lock on the instance. This comes
 * from MethodImplOptions.Synchronized, so no two of these calls on the same object interleave.
 */
using System.Runtime.CompilerServices;

namespace IBM.Ws.Caching.Utils
{
    class AtomicLong
    {
        public AtomicLong()
        {
        }

        public AtomicLong(long l)
        {
            _long = l;
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public bool CompareAndSet(long expected, long update)
        {
            bool recordSet = false;
            if (_long == expected)
            {
                _long = update;
                recordSet = true;
            }
            return recordSet;
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public long Get()
        {
            return _long;
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public void Set(long value)
        {
            _long = value;
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public long GetAndDecrement()
        {
            return _long--;
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public long GetAndIncrement()
        {
            return _long++;
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public long IncrementAndGet()
        {
            return ++_long;
        }

        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public long DecrementAndGet()
        {
            return --_long;
        }

        private long _long;
    };
}
