/*
 * Checks that user-defined key and value types written by one client are read back intact by
 * another through a seven-partition server. ClassAlias, FieldAlias and Transient shape what is
 * sent, and the overloaded ToString must not get in the way. The test puts an Order under an
 * OrderKey from the first connection, then reads it from the second. It then checks that only the
 * PartitionKey field decides the partition, both on the client and in the server's per-partition
 * counts.
 */
using System.Linq;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching.Stubs;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class OrderKey
    {
        /// <summary>
        /// Only Customer carries PartitionKey, so Number does not affect the partition.
        /// </summary>
        [PartitionKey] public int Customer;
        public string Number;
        /// <summary>
        /// Equals compares both fields, while the hash uses only Customer. Equal keys still hash
        /// alike.
        /// </summary>
        public override bool Equals(object o) { OrderKey k = o as OrderKey; return k != null && k.Customer == Customer && k.Number == Number; }
        public override int GetHashCode() { return Customer; }
    }

    [ClassAlias("test.Order")]
    public class Order
    {
        /// <summary>
        /// The private field is aliased "amt"; Amount reads and writes it.
        /// </summary>
        [FieldAlias("amt")] private decimal amount;
        public decimal Amount { get { return amount; } set { amount = value; } }
        public string[] Items;
        /// <summary>
        /// Transient marks Note to be left out, so the reading client sees null.
        /// </summary>
        [Transient] public string Note;
        // A class may overload ToString.
        public string ToString(string format) { return amount.ToString(format); }
    }

    public class UserTypeTests
    {
        [Fact]
        public void UserTypesPutByOneClientAreReadBackByAnother()
        {
            // Port = 0 leaves the choice to Start, which returns the port actually bound.
            GridServerStandIn server = new GridServerStandIn(new GridServerOptions { Port = 0, Grid = "G", Maps = new[] { "Orders" }, Partitions = 7 });
            int port = server.Start();
            try
            {
                IGridManager gm = GridManagerFactory.GetGridManager();
                // Two separate connections make m2's read come from the server, not from anything
                // m1 holds.
                IClientConnectionContext c1 = ConnectTests.Connect(port, "logPruningEnabled=false", "xioTimeout=5");
                IClientConnectionContext c2 = ConnectTests.Connect(port, "logPruningEnabled=false", "xioTimeout=5");
                IGridMapPessimisticAutoTx<OrderKey, Order> m1 = gm.GetGrid(c1, "G").GetGridMapPessimisticAutoTx<OrderKey, Order>("Orders");
                IGridMapPessimisticAutoTx<OrderKey, Order> m2 = gm.GetGrid(c2, "G").GetGridMapPessimisticAutoTx<OrderKey, Order>("Orders");

                m1.Put(new OrderKey { Customer = 12, Number = "A-1" }, new Order { Amount = 9.5m, Items = new[] { "x", "y" }, Note = "local" });
                Order read = m2.Get(new OrderKey { Customer = 12, Number = "A-1" });
                Assert.Equal(9.5m, read.Amount);
                Assert.Equal(new[] { "x", "y" }, read.Items);
                Assert.Null(read.Note);

                // Only the [PartitionKey] field counts: 12 % 7.
                Assert.Equal(5, m2.PartitionManager.GetPartition(new OrderKey { Customer = 12, Number = "B-2" }));
                // Only one entry has been put, so partition 5 holds it and the other six are
                // empty.
                Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 0 }, Enumerable.Range(0, 7).Select(p => server.Count("Orders", p)));
                gm.Disconnect(c1);
                gm.Disconnect(c2);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
