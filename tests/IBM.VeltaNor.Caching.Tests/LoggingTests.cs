/*
 * Prepares one temporary working directory for the whole test assembly and checks how ClientLogger
 * writes messages and first failures. TestLog.Dir is set once by Init. The module initializer
 * touches it so Init runs before any test. Write creates uniquely named properties files there,
 * and Read flushes NLog before returning a log file's text. The LoggingTests check message-key
 * formatting, the split between SystemFirstFailure.log and SystemOut.log, and which levels the
 * copied config enables.
 */
using System;
using System.IO;
using IBM.Ws.Caching.Logging;
using NLog;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    // The client loads Client.Net.Log.config from the working directory once per process, so every
    // test that logs runs after this has set up a temporary working directory.
    internal static class TestLog
    {
        /// <summary>
        /// A static readonly initializer runs Init exactly once, the first time TestLog is used.
        /// </summary>
        internal static readonly string Dir = Init();

        // Runs when the assembly loads, so no test, in any order, reaches ClientLogger before Init.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start() { GC.KeepAlive(Dir); }

        /// <summary>
        /// Init creates a new directory under the temp path and copies the log config from the test
        /// output folder into it. It then makes that directory the working directory before the
        /// first ClientLogger call, so the client finds that copy.
        /// </summary>
        private static string Init()
        {
            // A GUID in "N" format gives each test run its own directory, so files from earlier
            // runs never match.
            string dir = Path.Combine(Path.GetTempPath(), "vn-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "logs"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Client.Net.Log.config"), Path.Combine(dir, "Client.Net.Log.config"));
            Directory.SetCurrentDirectory(dir);
            // This first call is what makes the client read Client.Net.Log.config. It has to come
            // after SetCurrentDirectory.
            ClientLogger.GetClientLogger("Client.Tests", "TestLog");
            return dir;
        }

        internal static string Write(params string[] lines)
        {
            // A fresh GUID per call means tests never overwrite each other's properties files.
            string f = Path.Combine(Dir, Guid.NewGuid().ToString("N") + ".properties");
            File.WriteAllLines(f, lines);
            return f;
        }

        internal static string Read(string file)
        {
            // Flush pushes any pending NLog writes to disk, so the text read next includes
            // messages just logged.
            LogManager.Flush();
            return File.ReadAllText(Path.Combine(ClientLogger.GetClientLogger("Client.Tests", "TestLog").LogDir, file));
        }
    }

    public class LoggingTests
    {
        [Fact]
        public void MessageKeyTextIsWrittenToTheLogFile()
        {
            // Referencing Dir guarantees Init has run even if this test is the first thing to
            // touch TestLog.
            Assert.NotNull(TestLog.Dir);
            ClientLogger.GetClientLogger("Client.Tests", "Logging").Info(new MessageKey("XIO_ENDPOINTID_CWOBJ9054I"), "0a1b2c");
            Assert.Contains("CWOBJ9054I: The client endpoint id is 0a1b2c.", TestLog.Read("SystemOut.log"));
        }

        [Fact]
        public void FirstFailuresGoOnlyToTheFirstFailureLog()
        {
            Assert.NotNull(TestLog.Dir);
            ClientLogger log = ClientLogger.GetClientLogger("Client.Tests", "FirstFail");
            log.FirstFail("first failure {0}", "ff-7");
            log.FFDC("ffdc {0}", "ff-8");
            string ff = TestLog.Read("SystemFirstFailure.log");
            Assert.Contains("first failure ff-7", ff);
            Assert.Contains("ffdc ff-8", ff);
            // The first-failure text must not leak into the ordinary output log.
            Assert.DoesNotContain("ff-7", TestLog.Read("SystemOut.log"));
        }

        [Fact]
        public void IsEnabledAnswersWithNLogLevels()
        {
            Assert.NotNull(TestLog.Dir);
            ClientLogger log = ClientLogger.GetClientLogger("Client.Tests", "Levels");
            Assert.True(log.IsEnabled(LogLevel.Error));
            Assert.True(log.IsEnabled(LogLevel.Info));
            // Debug is expected to be off under the config copied by Init, while Info and Error
            // are on.
            Assert.False(log.IsEnabled(LogLevel.Debug));
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The C# compiler recognises ModuleInitializer by its full name, so declaring it here lets
    /// Start be used on frameworks that lack the attribute.
    /// </summary>
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
