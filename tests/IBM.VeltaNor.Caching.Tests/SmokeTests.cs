using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void LibraryLoads()
        {
            Assert.Equal("IBM.VeltaNor.Caching", typeof(IBM.VeltaNor.Caching.Map.TtlType).Assembly.GetName().Name);
        }
    }
}
