/*
 * Checks that the log pruner started by Connect deletes log directories older than
 * logPruningMaxLogfileAge, nested ones included, and leaves young ones. Files in app_100_1 and its
 * nested app_100_2 are back-dated 10 days against a 5-day limit. A Connect to a free port is made,
 * which is expected to fail. The test then waits for the pruning message in SystemOut.log before
 * checking the directories and the first-failure log.
 */
using System;
using System.IO;
using System.Threading;
using IBM.Ws.Caching.Logging;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    // The only test that connects with pruning on: Connect starts one pruner per AppDomain.
    public class LogPrunerTests
    {
        [Fact]
        public void ThePrunerThatConnectStartsPrunesOldLogDirectories()
        {
            // Both directory names sit under the logs folder that TestLog.Init creates beside the
            // working directory.
            string old = Path.Combine(TestLog.Dir, "logs", "app_100_1"), young = Path.Combine(TestLog.Dir, "logs", "app_200_1");
            // A matching directory inside another one is emptied and deleted while its parent is pruned.
            string nested = Path.Combine(old, "app_100_2");
            Directory.CreateDirectory(nested);
            Directory.CreateDirectory(young);
            foreach (string f in new[] { Path.Combine(old, "SystemOut.log"), Path.Combine(old, "SystemErr_00001.log"), Path.Combine(nested, "SystemOut.log") })
            {
                File.WriteAllText(f, "old");
                // Ten days back against logPruningMaxLogfileAge=5 puts every old file past the
                // limit. The young file keeps its current write time.
                File.SetLastWriteTime(f, DateTime.Now.AddDays(-10));
            }
            File.WriteAllText(Path.Combine(young, "SystemOut.log"), "young");

            // No server listens on the free port, so Connect throws ConnectException. xioTimeout=5
            // bounds that wait, and the pruner is expected to have started anyway.
            Assert.Throws<ConnectException>(() => ConnectTests.Connect(ConnectTests.FreePort(), "logPruningMaxLogfileAge=5", "xioTimeout=5"));

            // The loop polls up to 100 times at 100 ms for the message marking the end of a
            // pruning pass.
            for (int i = 0; i < 100 && !TestLog.Read("SystemOut.log").Contains("CWOBJ6211I: Log pruning of"); i++)
                Thread.Sleep(100);
            string firstFailures = Path.Combine(ClientLogger.GetClientLogger("Client.Tests", "TestLog").LogDir, "SystemFirstFailure.log");
            // The first-failure log may not exist at all. Only its presence with the pruning error
            // text fails the test.
            Assert.False(File.Exists(firstFailures) && File.ReadAllText(firstFailures).Contains("Unexpected exception during pruning"));
            Assert.False(Directory.Exists(old));
            Assert.True(File.Exists(Path.Combine(young, "SystemOut.log")));
        }
    }
}
