using GardeVia.Core;
using Xunit;

namespace Tests.Core
{
    public class SmokeTests
    {
        [Fact]
        public void Disposes()
        {
            int n = 0;
            var d = new DisposalWrapper(() => n++, null);
            d.Dispose(); d.Dispose();
            Assert.Equal(1, n);
        }
    }
}
