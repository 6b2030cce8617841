/*
 * Checks what a signed-out user sees at start: the dashboard tiles, the pickup notice with no cart
 * tile, and only the signed-out menu entries.
 */
using Xunit;

namespace AgricultureApp.Tests
{
    public class StartJobTests : AppTest
    {
        [Fact]
        public void StartShowsTheDashboardAndTheSignedOutMenu()
        {
            var output = Run("menu");

            var menu = Last(output);
            Assert.Contains("<LIVESTOCK>", menu);
            Assert.Contains("<EXTENSION SERVICES>", menu);
            Assert.Contains("<TREES & PLANTS>", menu);
            Assert.Contains("Pickup needs to be done", menu);
            Assert.DoesNotContain("SHOPPING CART", menu);
            // Each entry must stand on its own "  * NAME" line, so EXTENSION SERVICE cannot be
            // matched inside the EXTENSION SERVICES tile.
            foreach (var cell in new[] { "HOME", "EXTENSION SERVICE", "PICKUP INFORMATION", "WEATHER", "LANGUAGE", "CONTACT US", "LOGIN", "RESET PASSWORD", "REPORT ISSUE", "TERMS OF USE" })
                Assert.Contains("  * " + cell + "\n", menu);
            Assert.DoesNotContain("LOGOUT", menu);
            Assert.DoesNotContain("UNPAID ITEMS", menu);
        }
    }
}
