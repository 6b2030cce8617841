/*
 * Calls the user and order service classes directly against the backend replacement, for
 * operations that no screen triggers. Token logs in once and hands the returned token to each
 * call. Each result is checked both on its returned error and on the state left in Store.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace AgricultureApp.Tests
{
    /// <summary>
    /// The service calls no screen makes, each against the backend replacement.
    /// </summary>
    public class ServiceCallTests : AppTest
    {
        async Task<string> Token()
        {
            // Points App.BACKENDADDR at the replacement before any service call is made.
            App.BACKENDADDR = Backend.Address;
            var auth = await new UserServices().Auth(new AuthTO { email = Email, password = Password });
            Assert.Equal(Error.Success, auth.error);
            // Auth must succeed, and only then is its payload read as AuthResponseTO.
            return ((AuthResponseTO)auth.payload).Token;
        }

        [Fact]
        public async Task DeleteOrderUpdatePasswordAndResetPasswordWithAToken()
        {
            var token = await Token();
            var order = Store.PlaceOrder(Store.FindAccount(Email), new[] { (21, 3) });

            var deleted = await new OrderServices().DeleteOrder(token, new PayOrderTO { orderID = order.Id, lang = "EN" });
            var updated = await new UserServices().UpdatePassword(new UpdatePasswordTO { password = "hives2027" }, token);
            var reset = await new UserServices().ResetPassword(new ResetPasswordTO { email = Email, lang = "en" }, token);
            // An address with no account makes ResetPassword return Failed, with the reason in a
            // FailedResponseTO.
            var unknown = await new UserServices().ResetPassword(new ResetPasswordTO { email = "nobody@farm.example", lang = "en" }, token);

            Assert.Equal(Error.Success, deleted.error);
            Assert.Empty(Store.Orders);
            Assert.Equal(30, Store.Items.Single(i => i.Id == 21).AmountLeft);
            Assert.Equal(Error.Success, updated.error);
            Assert.Equal("hives2027", Store.FindAccount(Email).Password);
            Assert.Equal(Error.Success, reset.error);
            // Only the known address is recorded as a reset request.
            Assert.Equal(new[] { Email }, Store.ResetRequests);
            Assert.Equal(Error.Failed, unknown.error);
            Assert.Equal("No account has this e-mail", ((FailedResponseTO)unknown.payload).Details);
        }
    }
}
