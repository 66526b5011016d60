using caltevia.Common.AddInExpress.Services;
using Xunit;

namespace caltevia.Common.AddInExpress.Tests
{
    public class FrameworkFipsPolicyCheckOverrideTests
    {
        /// <summary>
        /// Mono's CryptoConfig never reports FIPS-only mode, so only this branch runs here.
        /// </summary>
        [Fact]
        public void DisableReturnsFalseWhenFipsOnlyModeIsOff()
        {
            Assert.False(FrameworkFipsPolicyCheckOverride.Disable());
        }
    }
}
