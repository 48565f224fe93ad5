using System.Collections.Generic;
using Fax.Installation;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Installation parameters read through InstallerContext, whose values usually arrive as text.
    /// </summary>
    public class InstallerContextTests
    {
        [Fact]
        public void ConvertsNumericTextParameters()
        {
            var context = new InstallerContext(new Dictionary<string, object> { { "Port", "8080" }, { "Retries", 3 } }, null);
            Assert.Equal(8080, context.GetParameter<int>("Port"));
            Assert.Equal(3L, context.GetParameter<long>("Retries"));
        }
    }
}
