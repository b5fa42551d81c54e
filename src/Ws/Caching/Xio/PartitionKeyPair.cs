using System;
using IBM.Ws.Caching.Xio.Plugins.Io;
using IBM.Ws.Caching.Xio;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Ordered pair of string and Int16:
    ///     Value : String
    ///     Order : Int16 ( 0 to n : If not available , -1 )
    /// </summary>
    internal class PartitionKeyPair
    {
        /// <summary>
        /// By the convention in the summary, order is -1 when no position is available.
        /// </summary>
        public PartitionKeyPair(String value, Int16 order)
        {
            this.value = value;
            this.order = order;
        }

        public String getValue()
        {
            return value;
        }

        public void setValue(String value)
        {
            this.value = value;
        }

        public Int16 getOrder()
        {
            return order;
        }

        public void setOrder(Int16 order)
        {
            this.order = order;
        }
        private String value = null;
        /// <summary>
        /// The -1 default only matters for code that reads the field before the constructor assigns
        /// it.
        /// </summary>
        private Int16 order = -1;
    }
}
