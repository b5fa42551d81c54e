/*
 * Map entry that also holds an array of next-generation entries.
 */
namespace IBM.Ws.Caching.Utils
{
    internal interface HashTreeMapEntry : MemoryBasedMapEntry
    {
        HashTreeMapEntry[] getNextGeneration();

        void setNextGeneration(HashTreeMapEntry[] generation);
    }
}
