/*
 * Defines three fixed shard kinds as shared static instances, each holding a small numeric id.
 * valueOf turns an id back into its instance by indexing an array ordered by id, and ToString
 * names the instance from that id. Both constructors are private, so only this class creates
 * instances.
 */
using System;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    internal class ShardType
    {
        private static ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Deployment",
                                                                        "ShardType");

        private static readonly long serialVersionUID = 3009627809085570691L;


        private byte _type;

        public static readonly ShardType PRIMARY = new ShardType(0);
        public static readonly ShardType SYNCHRONOUS_REPLICA = new ShardType(1);
        public static readonly ShardType ASYNCHRONOUS_REPLICA = new ShardType(2);

        /// <summary>
        /// The order must match the ids 0, 1 and 2 given to the static fields, because valueOf uses
        /// the id directly as the array index.
        /// </summary>
        private static readonly ShardType[] PRIVATE_VALUES = { 
                                                           PRIMARY,
                                                           SYNCHRONOUS_REPLICA,
                                                           ASYNCHRONOUS_REPLICA};

        /// <summary>
        /// The Shard Type (PRIMARY, SYNCHRONOUS_REPLICA, or ASYNCHRONOUS_REPLICA).
        /// </summary>
        /// 
        private ShardType(byte type)
        {
            this._type = type;
        }

        private ShardType()
            : this(0)
        {
        }

        /// <summary>
        /// Returns the ShardType for the given ID.
        /// </summary>
        /// <param name="id">The numeric id to get the ShardType for.</param>
        /// <returns>The ShardType.</returns>
        public static ShardType valueOf(byte id)
        {
            try
            {
                // A byte is never negative, so only ids of 3 or more fail; for example, 5 throws
                // IndexOutOfRangeException, which is logged and turned into a null result.
                return PRIVATE_VALUES[id];
            }
            catch (Exception)
            {
                logger.Debug((() => "valueOf : Unknown ShardType " + id + " passed; returning null"));
                return null;
            }
        }
        
        public override String ToString()
        {
            switch (_type)
            {
                case 0:
                    return "PRIMARY";
                case 1:
                    return "SYNCHRONOUS_REPLICA";
                case 2:
                    return "ASYNCHRONOUS_REPLICA";
                // Any other id is shown with its number, such as "UNKNOWN: 7".
                default:
                    return "UNKNOWN: " + _type;

            }
        }
    }
}
