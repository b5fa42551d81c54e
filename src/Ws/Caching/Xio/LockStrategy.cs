/*
 * Defines three fixed lock strategies with ids 0, 1 and 2, exposed as static instances and told
 * apart only by the text ToString returns.
 */
namespace IBM.Ws.Caching.Xio
{

    internal class LockStrategy
    {
        public static LockStrategy NONE = new LockStrategy((byte)0);
        public static LockStrategy OPTIMISTIC = new LockStrategy((byte)1);
        public static LockStrategy PESSIMISTIC = new LockStrategy((byte)2);

        private byte _Id;

        /// <summary>
        /// Chains to id 0, so an instance built this way prints as NONE.
        /// </summary>
        private LockStrategy()
            : this((byte)0)
        {
        }

        private LockStrategy(byte id)
        {
            _Id = id;
        }

        public override string ToString()
        {
            switch (_Id)
            {
                case 0:
                    return "NONE LockStrategy";
                case 1:
                    return "OPTIMISTIC LockStrategy";
                case 2:
                    return "PESSIMISTIC LockStrategy";
                // Ids outside 0 to 2 cannot come from the static instances but fall back to
                // UNKNOWN.
                default:
                    return "UNKNOWN LockStrategy";
            }
        }
    }
}
