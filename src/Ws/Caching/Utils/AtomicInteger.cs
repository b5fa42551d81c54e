using System.Threading;

namespace IBM.Ws.Caching.Utils
{
    /// <summary>An int counter updated with interlocked operations.</summary>
    internal class AtomicInteger
    {
        private int _value;

        public AtomicInteger()
        {
        }

        public AtomicInteger(int value)
        {
            _value = value;
        }

        public int GetAndIncrement()
        {
            return Interlocked.Increment(ref _value) - 1;
        }

        public int IncrementAndGet()
        {
            return Interlocked.Increment(ref _value);
        }
    }

    /// <summary>
    /// A counter that starts at start and goes up by step; a value that would pass max is
    /// replaced by start, so the parity of start is kept.
    /// </summary>
    internal class WrappingAtomicInteger
    {
        private readonly int start;
        private readonly int max;
        private readonly int step;
        private int _value;

        public WrappingAtomicInteger() : this(0, int.MaxValue, 1)
        {
        }

        public WrappingAtomicInteger(int start, int max, int step)
        {
            this.start = start;
            this.max = max;
            this.step = step;
            _value = start;
        }

        public int Get()
        {
            return Volatile.Read(ref _value);
        }

        /// <summary>Returns the current value and moves on by step.</summary>
        public int GetAndIncrement()
        {
            while (true)
            {
                int cur = Volatile.Read(ref _value);
                int next = cur > max - step ? start : cur + step;
                if (Interlocked.CompareExchange(ref _value, next, cur) == cur) return cur;
            }
        }
    }
}
