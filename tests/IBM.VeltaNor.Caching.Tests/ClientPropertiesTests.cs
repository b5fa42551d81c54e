using System;
using IBM.Ws.Caching.Properties;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class ClientPropertiesTests
    {
        [Fact]
        public void GoodFileParses()
        {
            ClientProperties p = new ClientProperties(TestLog.Write("requestRetryTimeout = 5000", "xioTimeout=10",
                "preferZones=z1,z2", "# requestRetryTimeout=7", "protocol=Tls12", "logPruningMaxLogfileAge=3"));
            Assert.Equal(5000, p.RequestRetryTimeout);
            Assert.Equal(10, p.XioTimeout);
            Assert.Equal(new[] { "z1", "z2" }, p.PreferZones);
            Assert.Equal(System.Security.Authentication.SslProtocols.Tls12, p.Protocol);
            Assert.Equal(TimeSpan.FromDays(3), p.LogPruningMaxLogfileAge);
        }

        [Fact]
        public void BadValueGivesArgumentExceptionAndLogsIt()
        {
            Assert.Throws<ArgumentException>(() => new ClientProperties(TestLog.Write("xioRequestTimeout=abc")));
            Assert.Contains("CWOBJ0008E: The value abc is not valid for property xioRequestTimeout.", TestLog.Read("SystemErr.log"));
        }
    }
}
