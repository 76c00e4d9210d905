/*
 * Checks two helpers from the common utility library. The first is that DES encryption with a key
 * round-trips a stored sign-in string. The second is that the video chooser returns the recorded
 * playlist URL only when a HEAD request to it succeeds, and otherwise returns the live URL.
 */
using System.Linq;
using System.Threading.Tasks;
using CommonUtility;
using Xunit;

namespace LanleNex.Tests
{
    public class CommonUtilityTests
    {
        [Fact]
        public void RememberedSignInRoundTripsThroughDesWithTheSignInKey()
        {
            // The ciphertext must differ from the input, and decrypting with the same key must
            // give the input back.
            var saved = DESUtility.Encrypt("amy@example.com", "CHANGEME");

            Assert.NotEqual("amy@example.com", saved);
            Assert.Equal("amy@example.com", DESUtility.Decrypt(saved, "CHANGEME"));
        }

        [Fact]
        public async Task TheRecordedVideoIsChosenOnlyWhenItsUrlAnswers()
        {
            // The stub matches only the request path, not the host. Lesson 11's recorded playlist
            // answers 200 and anything else answers 404, so lesson 12 counts as not recorded.
            using var server = new LocalServer(c => (c.Path == "/Lessons/11_540P/playlist.m3u8" ? 200 : 404, ""));
            const string recorded = "http://hls.video.example/Lessons/{0}_540P/playlist.m3u8";

            Assert.Equal(string.Format(recorded, 11), await WebClientUtility.IsWebVideoExisted("http://live.example/11.m3u8", string.Format(recorded, 11)));
            Assert.Equal("http://live.example/12.m3u8", await WebClientUtility.IsWebVideoExisted("http://live.example/12.m3u8", string.Format(recorded, 12)));
            // Each lookup is expected to make exactly one HEAD request and no GET.
            Assert.Equal(new[] { "HEAD", "HEAD" }, server.Calls.Select(c => c.Method));
        }
    }
}
