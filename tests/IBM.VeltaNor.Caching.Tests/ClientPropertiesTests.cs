/*
 * Checks that ClientProperties reads a properties file into typed settings and enforces the checks
 * on each setting. GoodFileParses writes a file with a repeated key, a commented-out line, padded
 * values and an invalid store location, then checks each parsed property and the logged warning.
 * The theory pairs each bad line with whether construction should throw ArgumentException. Several
 * rows add securityEnabled=true or logPruningEnabled=false to show that some checks only apply
 * under those switches. The last test expects the same rejection to come out of a full Connect and
 * be logged with its message key.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using IBM.Ws.Caching.Properties;
using IBM.Ws.Caching.Security;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class ClientPropertiesTests
    {
        [Fact]
        public void GoodFileParses()
        {
            // The second requestRetryTimeout line should win over the first, and the line starting
            // with '#' must not set xioTimeout. Values carry spaces around '=' and after commas on
            // purpose.
            ClientProperties p = new ClientProperties(TestLog.Write("requestRetryTimeout=1", "requestRetryTimeout = 5000", "# xioTimeout=7",
                "xioTimeout=10", "preferZones=z1, z2", "shuffleBootstrapAddresses=FALSE", "transportType=tcp/ip",
                "credentialAuthentication=never", "protocol=Tls12", "xioMultiplicityLimit=4", "bufferPoolSizes=4, 8",
                "transportProbeSocketSendTimeout=-1", "logPruningMaxLogfileAge=3", "logPruningInterval=2",
                "logPruningTriggerCheckInterval=7", "logPruningFileFilters= a.log, ,b_?.log", "publicKeyFile=C\\:/k.cer",
                "clientCertificateKeyStoreLocation=Nowhere"));
            Assert.Equal(5000, p.RequestRetryTimeout);
            Assert.Equal(10, p.XioTimeout);
            // Only the comma is removed, so the second zone keeps its leading space.
            Assert.Equal(new[] { "z1", " z2" }, p.PreferZones);
            Assert.False(p.ShuffleBootstrapAddresses);
            Assert.Equal(SecurityConstants.TCP_IP, p.TransportType);
            Assert.Equal(SecurityConstants.CREDENTIAL_AUTHENTICATION_NEVER, p.CredentialAuthentication);
            Assert.Equal(System.Security.Authentication.SslProtocols.Tls12, p.Protocol);
            Assert.Equal(4u, p.XIOMultiplicityLimit);
            Assert.Equal(new[] { 4, 8 }, p.BufferPoolSizes);
            Assert.Equal(-1, p.TransportProbeSocketSendTimeout);
            Assert.Equal(TimeSpan.FromDays(3), p.LogPruningMaxLogfileAge);
            Assert.Equal(TimeSpan.FromHours(2), p.LogPruningInterval);
            Assert.Equal(TimeSpan.FromMinutes(7), p.LogPruningTriggerCheckInterval);
            // Unlike preferZones, the filters come back trimmed, and the blank entry between the
            // two commas is dropped.
            Assert.Equal(new[] { "a.log", "b_?.log" }, p.LogPruningFileFilters);
            // The C# literal gives the file the text C\:/k.cer. The backslash escape before the
            // colon is expected to be removed when parsed.
            Assert.Equal("C:/k.cer", p.PublicKeyFile);
            // With security off, the invalid location falls back to CurrentUser and is only
            // logged. The theory's last row shows that the same value throws once
            // securityEnabled=true.
            Assert.Equal(StoreLocation.CurrentUser, p.ClientCertificateKeyStoreLocation);
            Assert.Contains("The value Nowhere is not valid for property clientCertificateKeyStoreLocation.", TestLog.Read("SystemErr.log"));
        }

        // One row per validation rule: true where the code throws ArgumentException, false where it accepts.
        [Theory]
        [InlineData(true, "shuffleBootstrapAddresses=yes")]
        [InlineData(true, "requestRetryTimeout=-2")]
        [InlineData(true, "xioTimeout=-1")]
        [InlineData(true, "xioRequestTimeout=0")]
        [InlineData(true, "threadpoolMonitorMinLevelThresholdPercent=101")]
        [InlineData(true, "xioMultiplicityLimit=0")]
        [InlineData(true, "bufferPoolSizes=4,,8")]
        [InlineData(true, "logPruningDirectoryFilters=*_*,a\0b")]
        [InlineData(true, "logPruningMaxLogfileAge=-1")]
        [InlineData(true, "logPruningInterval=0")]
        [InlineData(false, "logPruningInterval=0", "logPruningEnabled=false")]
        [InlineData(true, "transportType=UDP", "securityEnabled=true")]
        [InlineData(false, "transportType=UDP")]
        [InlineData(true, "credentialAuthentication=Maybe", "securityEnabled=true")]
        [InlineData(true, "protocol=Tls13", "securityEnabled=true")]
        [InlineData(true, "clientCertificateKeyStoreLocation=Nowhere", "securityEnabled=true")]
        public void EachRuleRejectsWhatTheCodeRejects(bool throws, params string[] lines)
        {
            // Record.Exception returns null when the constructor succeeds, so rows marked false
            // check that nothing at all is thrown.
            Exception e = Record.Exception(() => new ClientProperties(TestLog.Write(lines)));
            if (throws) Assert.IsType<ArgumentException>(e); else Assert.Null(e);
        }

        [Fact]
        public void BadValueGivesArgumentExceptionAndLogsIt()
        {
            // logPruningEnabled=false keeps this Connect from starting a pruner, which is left to
            // LogPrunerTests. The test expects the bad value to be rejected before any network
            // work, so the free port is never contacted.
            Assert.Throws<ArgumentException>(() => ConnectTests.Connect(ConnectTests.FreePort(), "logPruningEnabled=false", "xioRequestTimeout=abc"));
            Assert.Contains("CWOBJ0008E: The value abc is not valid for property xioRequestTimeout.", TestLog.Read("SystemErr.log"));
        }
    }
}
