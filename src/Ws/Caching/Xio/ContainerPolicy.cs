/*
 * An empty base policy type and a subtype holding an initial primary count fixed at construction.
 */
namespace IBM.Ws.Caching.Xio
{
    class ContainerPolicy
    {
    }


    class InitialPrimary : ContainerPolicy
    {
        private int initialCount;

        public InitialPrimary(int count)
        {
            initialCount = count;
        }

        public int getInitialPrimaryCount()
        {
            return initialCount;
        }
    }
}
