using System;
using System.Linq;

namespace IBM.Ws.Caching.Utils
{
    /**
    A doubly-linked list of waiters.
    */
    internal sealed class Waiter
    {
        /** previous pointer in waiter queue */
        private Waiter before;
        /** next pointer in waiter queue */
        private Waiter after;
        /** virtual lock request counter for deadlock check */
        private int lockState;
        /** latch holds threads until signalled */
        private readonly CountDownLatch latch = new CountDownLatch(1);
        /**
        Construct new waiter with the given lock state.
        Initializes the before/after pointers to point to this waiter,
        making it a circular queue of one.
        */
        private Waiter(int lockState)
        {
            // A lone waiter links to itself; getBefore and getAfter report that as null.
            this.before = this.after = this;
            this.lockState = lockState;
        }

        /**
        Get previous waiter in queue.
        */
        private Waiter getBefore()
        {
            return this.before != this ? this.before : null;
        }

        /**
        Get next waiter in queue.
        */
        private Waiter getAfter()
        {
            return this.after != this ? this.after : null;
        }

        /**
        Put this thread to sleep until signalled.  Tolerates interruptions.
        */
        private void await()
        {
            try
            {
                this.latch.await();
            }
            catch (System.Threading.ThreadInterruptedException)
            {
            }
        }

        /**
        Increment the lock state for deadlock detection.
        */
        private void incrementLockState()
        {
            this.lockState++;
        }

        /**
        Get the lock state for deadlock detection.
        */
        private int getLockState()
        {
            return this.lockState;
        }

        /**
        Release this waiter and signal the underlying thread to wakeup.
        */
        private void release()
        {
            this.latch.countDown();
        }

        /**
        Insert this waiter into the queue before the given one.
        */
        private void addBefore(Waiter next)
        {
            // Order matters: the old predecessor is rewired before next.before is overwritten.
            next.before.after = this;
            this.before = next.before;
            this.after = next;
            next.before = this;
        }

        /**
        Remove this waiter from the queue and return the successor.
        */
        private Waiter removeAndGetAfter()
        {
            // A waiter alone in its queue has no successor, so nothing is unlinked.
            if (this.after == this)
            {
                return null;
            }
            else
            {
                this.after.before = this.before;
                this.before.after = this.after;
                Waiter after = this.after;

                // The removed waiter is reset to a circular queue of one so it can be inserted
                // again.
                this.before = this.after = this;
                return after;
            }
        }

    }
}
