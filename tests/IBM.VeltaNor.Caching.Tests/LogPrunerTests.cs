using System;
using System.IO;
using System.Threading;
using IBM.Ws.Caching.LogFilePruner;
using IBM.Ws.Caching.Properties;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class LogPrunerTests
    {
        [Fact]
        public void OldLogDirectoriesArePruned()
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

            ClientProperties props = new ClientProperties(TestLog.Write("logPruningMaxLogfileAge=5"));
            new Thread(new LogPrunerThread(props).LogPrunerThreadStart) { IsBackground = true }.Start();

            for (int i = 0; i < 100 && Directory.Exists(old); i++)
                Thread.Sleep(100);
            Assert.False(Directory.Exists(old));
            Assert.True(File.Exists(Path.Combine(young, "SystemOut.log")));
            Assert.Contains("CWOBJ6211I: Log pruning of", TestLog.Read("SystemOut.log"));
        }
    }
}
