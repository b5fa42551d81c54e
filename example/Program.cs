/*
 * Runs one pass over a grid against the catalog address in args[0], in this order: connect, open
 * the grid, write and read a key through the auto-commit map, then commit one explicit transaction
 * and roll back a second on a transactional view of the same map. Both keys are then read back
 * through the auto-commit map, the partition count and the partition of "hello" are printed, and
 * the context is disconnected once the grid has been disposed.
 */
using System;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;

// Connects to the catalog address on the command line (host:port), opens a grid and uses both map kinds
// and the partition manager. Usage: Example host:port [grid] [map]
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Example host:port [grid] [map]");
            // Exit code 2 marks a usage error; a completed run returns 0.
            return 2;
        }
        string gridName = args.Length > 1 ? args[1] : "Grid";
        string mapName = args.Length > 2 ? args[2] : "Map1";

        IGridManager manager = GridManagerFactory.GetGridManager();
        // The single host:port argument becomes the catalog domain info; the returned context is
        // needed both to get the grid and to disconnect at the end.
        IClientConnectionContext context = manager.Connect(manager.CatalogDomainManager.CreateCatalogDomainInfo(args[0]));
        Console.WriteLine("connected to domain " + context.DomainName);
        // The using block disposes the grid before Disconnect runs below.
        using (IGrid grid = manager.GetGrid(context, gridName))
        {
            Console.WriteLine("grid " + grid.Name + " maps: " + string.Join(", ", grid.GetGridMapNames()));

            IGridMapPessimisticAutoTx<string, string> autoMap = grid.GetGridMapPessimisticAutoTx<string, string>(mapName);
            autoMap.Put("hello", "world");
            Console.WriteLine("auto-commit get hello = " + autoMap.Get("hello"));

            // A second view of the same map; its writes only take effect between Begin and Commit.
            IGridMapPessimisticTx<string, string> txMap = grid.GetGridMapPessimisticTx<string, string>(mapName);
            txMap.Transaction.Begin();
            txMap.Put("committed", "yes");
            txMap.Transaction.Commit();
            txMap.Transaction.Begin();
            txMap.Put("rolledback", "yes");
            txMap.Transaction.Rollback();
            // Both keys are read through the auto-commit view; the ?? prints (none) when Get
            // returns null.
            Console.WriteLine("after commit: " + autoMap.Get("committed") + ", after rollback: " + (autoMap.Get("rolledback") ?? "(none)"));

            IPartitionManager<string, string> partitions = autoMap.PartitionManager;
            Console.WriteLine("partitions: " + partitions.NumPartitions + ", key hello is in " + partitions.GetPartition("hello"));
        }
        Console.WriteLine("disconnected: " + manager.Disconnect(context));
        return 0;
    }
}
