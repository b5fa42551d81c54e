using System.Threading;

namespace IBM.Ws.Caching.Utils
{
    /// <summary>
    /// A reader/writer lock on this object's monitor. Many readers or one writer hold it; the
    /// writer may take it again and may also read. Stop calls need not come from the starting thread.
    /// </summary>
    internal class RWLock
    {
        private readonly string name;
        private int readers;
        private Thread writer;
        private int writeDepth;

        public RWLock() : this(null)
        {
        }

        public RWLock(string name)
        {
            this.name = name;
        }

        public void startReading()
        {
            lock (this)
            {
                while (writer != null && writer != Thread.CurrentThread) Monitor.Wait(this);
                readers++;
            }
        }

        public void stopReading()
        {
            lock (this)
            {
                if (--readers == 0) Monitor.PulseAll(this);
            }
        }

        public void startWriting()
        {
            lock (this)
            {
                while (writer != Thread.CurrentThread && (writer != null || readers > 0)) Monitor.Wait(this);
                writer = Thread.CurrentThread;
                writeDepth++;
            }
        }

        public void stopWriting()
        {
            lock (this)
            {
                if (--writeDepth == 0)
                {
                    writer = null;
                    Monitor.PulseAll(this);
                }
            }
        }

        public override string ToString()
        {
            return "RWLock[" + name + ", readers=" + readers + ", writeDepth=" + writeDepth + "]";
        }
    }
}
