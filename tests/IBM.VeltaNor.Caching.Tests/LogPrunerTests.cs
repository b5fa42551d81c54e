using System;
using System.IO;
using System.Threading;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    // The only test that connects with pruning on: Connect starts one pruner per AppDomain.
    public class LogPrunerTests
    {
        [Fact]
        public void ThePrunerThatConnectStartsPrunesOldLogDirectories()
        {
            string old = Path.Combine(TestLog.Dir, "logs", "app_100_1"), young = Path.Combine(TestLog.Dir, "logs", "app_200_1");
            Directory.CreateDirectory(old);
            Directory.CreateDirectory(young);
            foreach (string f in new[] { "SystemOut.log", "SystemErr_00001.log" })
            {
                File.WriteAllText(Path.Combine(old, f), "old");
                File.SetLastWriteTime(Path.Combine(old, f), DateTime.Now.AddDays(-10));
            }
            File.WriteAllText(Path.Combine(young, "SystemOut.log"), "young");

            Assert.Throws<ConnectException>(() => ConnectTests.Connect(ConnectTests.FreePort(), "logPruningMaxLogfileAge=5", "xioTimeout=5"));

            for (int i = 0; i < 100 && !TestLog.Read("SystemOut.log").Contains("CWOBJ6211I: Log pruning of"); i++)
                Thread.Sleep(100);
            Assert.False(Directory.Exists(old));
            Assert.True(File.Exists(Path.Combine(young, "SystemOut.log")));
        }
    }
}
