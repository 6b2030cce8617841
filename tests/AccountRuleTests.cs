/*
 * Checks the refusals of the account forms and the backend. Each test submits a form several
 * times, fixing one problem between tries, then compares the alert lines in order with the
 * expected ones and checks that nothing was stored. The last test stops the backend to raise the
 * connectivity alert.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AgricultureApp.Tests
{
    /// <summary>
    /// The checks the account forms and the backend make before anything is stored.
    /// </summary>
    public class AccountRuleTests : AppTest
    {
        static string[] Alerts(string output) => output.Split('\n').Where(l => l.StartsWith("ALERT")).ToArray();

        [Fact]
        public void RegisterChecksEachFieldInTurnAndShowsTheServersRefusal()
        {
            // Each CREATE ACCOUNT press after adding one field meets the next check; with the
            // malformed address typed and no password yet, the password-length alert comes first,
            // so length is checked before the address format.
            var output = Run("menu", "tap LOGIN", "tap CREATE ACCOUNT", "tap CREATE ACCOUNT",
                "type 1 Anna", "tap CREATE ACCOUNT", "type 2 Vella", "tap CREATE ACCOUNT",
                "type 3 anna.farm.example", "tap CREATE ACCOUNT", "type 4 pass123", "tap CREATE ACCOUNT",
                "type 3 " + Email, "tap CREATE ACCOUNT");

            Assert.Equal(new[] {
                "ALERT: Alert: Name cannot be empty [OK]",
                "ALERT: Alert: Surname cannot be empty [OK]",
                "ALERT: Alert: Email cannot be empty [OK]",
                "ALERT: Alert: Password minimum length is six characters [OK]",
                "ALERT: Alert: Email address is invalid [OK]",
                "ALERT: Registration failed: An account with this e-mail already exists [OK]" }, Alerts(output));
            Assert.Contains("REGISTRATION DETAILS", Last(output));
            // Still two accounts, so no attempt, the duplicate address included, added one.
            Assert.Equal(2, Store.Accounts.Count);
            Assert.Null(AppDatabase().GetUser());
        }

        [Fact]
        public void ChangePasswordNeedsSixCharactersAndAMatchingConfirmation()
        {
            // hive has four characters, under six; hives2027 alone lacks a confirmation; hives2028
            // does not match it.
            var output = Run(Login.Concat(new[] { "menu", "tap CHANGE PASSWORD", "type 1 hive", "tap CHANGE PASSWORD",
                "type 1 hives2027", "tap CHANGE PASSWORD", "type 2 hives2028", "tap CHANGE PASSWORD" }).ToArray());

            Assert.Equal(new[] {
                "ALERT: Alert: Password minimum length is six characters [OK]",
                "ALERT: Alert: Password confirmation cannot be empty [OK]",
                "ALERT: Alert: Passwords do not match [OK]" }, Alerts(output));
            Assert.Equal(Password, Store.FindAccount(Email).Password);
        }

        [Fact]
        public void ResetPasswordChecksTheAddressAndReportsAnUnknownOne()
        {
            // An empty field, nobody with no @ and an address with no account give the three
            // alerts, the unknown one reported as a connection error.
            var output = Run("menu", "tap RESET PASSWORD", "tap RESET", "type 1 nobody", "tap RESET", "type 1 nobody@farm.example", "tap RESET");

            Assert.Equal(new[] {
                "ALERT: Alert: Email cannot be empty [OK]",
                "ALERT: Alert: Email address is invalid [OK]",
                "ALERT: Connection Error: Failed to request password. [OK]" }, Alerts(output));
            Assert.Contains("RESET PASSWORD", Last(output));
            // The backend recorded no request for the unknown address.
            Assert.Empty(Store.ResetRequests);
        }

        [Fact]
        public void SocialLoginWithoutABoundAccountFails()
        {
            Settings["AGRI_SOCIAL_ACCOUNT"] = "fb-99999:token-9";

            var output = Run("menu", "tap LOGIN", "tap Social Media Login", "menu");

            Assert.Contains("ALERT: Error: Failed to authenticate, Please make sure you have a master email bound to the facebook account [OK]", output);
            Assert.Contains("  * LOGIN\n", Last(output));
            Assert.Null(AppDatabase().GetUser());
        }

        [Fact]
        public async Task PagesShowTheConnectivityAlertWithoutTheBackend()
        {
            // The backend stops before the app starts, yet Run still passes its address, so the
            // app's calls to it fail.
            await Backend.App.StopAsync();

            // Only the LIVESTOCK and WEATHER pages raise the alert; back and menu add none, so two
            // lines are expected.
            var output = Run("tap LIVESTOCK", "back", "menu", "tap WEATHER");

            Assert.Equal(new[] {
                "ALERT: Alert: Internet connectivity is required to perform operation [OK]",
                "ALERT: Alert: Internet connectivity is required to perform operation [OK]" }, Alerts(output));
        }
    }
}
