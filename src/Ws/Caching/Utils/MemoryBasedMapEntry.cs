/*
 * Map entry contract that links entries into a queue through settable previous and next pointers.
 * Each entry carries a revision owner and number, an int lock state and a waiter.
 */
namespace IBM.Ws.Caching.Utils
{
    internal interface MemoryBasedMapEntry
    {
        MemoryBasedMapEntry getPreviousQueueEntry();

        MemoryBasedMapEntry getNextQueueEntry();

        void setPreviousQueueEntry(MemoryBasedMapEntry previous);

        void setNextQueueEntry(MemoryBasedMapEntry next);

        short getRevisionOwner();

        long getRevisionNumber();

        int getLockState();

        void setLockState(int lockState);

        Waiter getWaiter();

        void setWaiter(Waiter waiter);
    }
}
