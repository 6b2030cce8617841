/*
 * Drives the account features end to end. Each test types a command script through Run, then
 * checks three things: what the app printed, the backend's Store, and the app's own database with
 * its two-line credentials file. Login is the shared prefix that signs in as Email.
 */
using System.IO;
using System.Linq;
using AgricultureApp;
using Xunit;

namespace AgricultureApp.Tests
{
    /// <summary>
    /// Register, login, social login, change and reset password, logout.
    /// </summary>
    public class AccountJobTests : AppTest
    {
        [Fact]
        public void RegisterCreatesTheAccountAndSignsIn()
        {
            // The first CREATE ACCOUNT opens the registration page and the second submits it; the
            // trailing menu is what Last reads, so its LOGOUT entry shows the new account is
            // signed in.
            var output = Run("menu", "tap LOGIN", "tap CREATE ACCOUNT", "type 1 Anna", "type 2 Vella", "type 3 anna@farm.example", "type 4 pass123", "tap CREATE ACCOUNT", "menu");

            Assert.Contains("  * LOGOUT\n", Last(output));
            var account = Store.FindAccount("anna@farm.example");
            Assert.Equal(("Anna", "Vella", "pass123"), (account.Name, account.Surname, account.Password));
            var user = AppDatabase().GetUser();
            Assert.Equal(("anna@farm.example", "Anna", "Vella"), (user.Email, user.Name, user.Surname));
        }

        [Fact]
        public void LoginChecksItsFieldsAndThePasswordThenSignsIn()
        {
            // The empty submit, the address maria.borg with no domain and the wrong password each
            // raise one alert, in that order; field 1 then keeps Email while field 2 is retyped
            // with the right password.
            var output = Run("menu", "tap LOGIN", "tap LOGIN", "type 1 maria.borg", "type 2 olive2026", "tap LOGIN",
                "type 1 " + Email, "type 2 wrong-password", "tap LOGIN", "type 2 " + Password, "tap LOGIN", "menu");

            var alerts = output.Split('\n').Where(l => l.StartsWith("ALERT")).ToList();
            Assert.Equal(new[] {
                "ALERT: Error: Email and password are required [OK]",
                "ALERT: Error: Email address is invalid [OK]",
                "ALERT: Error: Login details are not valid [OK]" }, alerts);
            var menu = Last(output);
            Assert.Contains("  * LOGOUT\n", menu);
            Assert.Contains("  * UNPAID ITEMS\n", menu);
            Assert.Equal(Email, AppDatabase().GetUser().Email);
            Assert.Equal(new[] { Email, Password }, File.ReadAllLines(Path.Combine(DataFolder, "credentials")));
        }

        [Fact]
        public void SocialLoginSignsInTheAccountBoundToTheSocialId()
        {
            // Run hands this to the app as an environment variable; the OAuth stub splits it at
            // the first colon into id fb-10001 and token token-1, and the test expects that id to
            // be bound to Email's account.
            Settings["AGRI_SOCIAL_ACCOUNT"] = "fb-10001:token-1";

            var output = Run("menu", "tap LOGIN", "tap Social Media Login", "menu", "tap ORDER HISTORY");

            // Last holds the ORDER HISTORY page, so the menu is taken from the last step whose
            // echoed command is menu.
            Assert.Contains("  * LOGOUT\n", output.Split("\n> ").Last(s => s.StartsWith("menu")));
            Assert.Contains("No Items", Last(output));
            Assert.Equal(Email, AppDatabase().GetUser().Email);
            var secret = Store.FindAccount(Email).Secret;
            Assert.False(string.IsNullOrEmpty(secret));
            // After a social sign-in the credentials file holds the account's Secret in place of a
            // password.
            Assert.Equal(new[] { Email, secret }, File.ReadAllLines(Path.Combine(DataFolder, "credentials")));
        }

        [Fact]
        public void ChangePasswordSendsTheNewPasswordAndStoresIt()
        {
            // A character typed in the middle of a full field (15 at most) is refused.
            var output = Run(Login.Concat(new[] { "menu", "tap CHANGE PASSWORD", "type 1 hives2027-olive", "type 1 hives2027X-olive",
                "type 2 hives2027-olive", "tap CHANGE PASSWORD" }).ToArray());

            // With the X refused, field 1 keeps the 15-character hives2027-olive, which matches
            // the confirmation, so the change goes through and the dashboard comes back.
            Assert.Contains("ALERT: Information: Password changed [OK]", output);
            Assert.Contains("<LIVESTOCK>", Last(output));
            Assert.Equal("hives2027-olive", Store.FindAccount(Email).Password);
            Assert.Equal(new[] { Email, "hives2027-olive" }, File.ReadAllLines(Path.Combine(DataFolder, "credentials")));
        }

        [Fact]
        public void ResetPasswordAsksTheBackendToMailTheInstructions()
        {
            var output = Run("menu", "tap RESET PASSWORD", "type 1 " + Email, "tap RESET");

            Assert.Contains("ALERT: Information: You will receive an email with the instructions to change the password [OK]", output);
            Assert.Contains("LOGIN DETAILS", Last(output));
            Assert.Equal(new[] { Email }, Store.ResetRequests);
        }

        [Fact]
        public void LogoutForgetsTheUserAndTheCart()
        {
            // Adding Quail to the basket first gives logout a non-empty cart to clear.
            var output = Run(Login.Concat(new[] { "tap LIVESTOCK", "tap Quail", "tap ORDER", "tap ADD TO SHOPPING BASKET", "menu", "tap LOGOUT", "menu" }).ToArray());

            var menu = Last(output);
            Assert.Contains("LOGIN DETAILS", menu);
            Assert.Contains("  * LOGIN\n", menu);
            Assert.DoesNotContain("LOGOUT", menu);
            Assert.Null(AppDatabase().GetUser());
            Assert.Empty(AppDatabase().ListShoppingItems());
        }
    }
}
