using CommonUtility;
using Xunit;

namespace LanleNex.Tests
{
    public class CommonUtilityTests
    {
        [Fact]
        public void RememberedSignInRoundTripsThroughDesWithTheSignInKey()
        {
            var saved = DESUtility.Encrypt("amy@example.com", "CHANGEME");

            Assert.NotEqual("amy@example.com", saved);
            Assert.Equal("amy@example.com", DESUtility.Decrypt(saved, "CHANGEME"));
        }
    }
}
