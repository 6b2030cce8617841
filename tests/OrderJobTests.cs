/*
 * Drives the app through Run with scripted taps, steps, typing and answers, then checks the
 * captured text, the app's local database and the backend replacement in Store. Splitting the
 * output on "\n> " gives one chunk per command, each starting with that command's text, so a test
 * can pick the screen that followed a given step. The tests cover ordering while signed out,
 * filling and editing the cart, submitting it, a declined payment and the history of paid orders.
 */
using System.Linq;
using Xunit;

namespace AgricultureApp.Tests
{
    /// <summary>
    /// Ordering, the cart, paying and the purchase history.
    /// </summary>
    public class OrderJobTests : AppTest
    {
        [Fact]
        public void OrderWhileSignedOutAsksToLogInAndReturnsToTheItem()
        {
            // Answering Yes to the login question leads to the login fields; after LOGIN the app
            // must be back on the Quail item, as the asserts below check.
            var output = Run("tap LIVESTOCK", "tap Quail", "tap ORDER", "answer Yes", "type 1 " + Email, "type 2 " + Password, "tap LOGIN");

            Assert.Contains("QUESTION: Information: You need to log in to order.", output);
            var item = Last(output);
            Assert.Contains("TITLE\nQuail\n", item);
            Assert.Contains("[ORDER]", item);
            // The e-mail stored in the local database shows the login was saved, not only that the
            // screen changed.
            Assert.Equal(Email, AppDatabase().GetUser().Email);
        }

        [Fact]
        public void AddToCartTakesTheSteppedAmountAndTheDashboardGainsTheCartRow()
        {
            var output = Run(Login.Concat(new[] { "tap LIVESTOCK", "tap Rabbit pair", "tap ORDER", "step 2 3", "tap ADD TO SHOPPING BASKET" }).ToArray());

            // The last chunk that starts with "step" must show the stepped value 3, the same
            // amount the cart row stores below.
            Assert.Contains("(1) []: 3 (read only)", output.Split("\n> ").Last(s => s.StartsWith("step")));
            Assert.Contains("<SHOPPING CART>", Last(output));
            var line = Assert.Single(AppDatabase().ListShoppingItems());
            // The cart row for Rabbit pair carries item id 16.
            Assert.Equal(16, line.ItemID);
            Assert.Equal(3, line.Amount);
        }

        [Fact]
        public void CartShowsLinesAndTotalChangesAndRemovesLinesAndSubmitsTheOrder()
        {
            var output = Run(Login.Concat(new[] {
                "tap LIVESTOCK", "tap Beehive", "tap ORDER", "step 2 2", "tap ADD TO SHOPPING BASKET",
                "tap LIVESTOCK", "tap Quail", "tap ORDER", "tap ADD TO SHOPPING BASKET",
                "tap TREES & PLANTS", "tap Fig tree", "tap ORDER", "tap ADD TO SHOPPING BASKET",
                "tap SHOPPING CART", "tap Quail", "step 2 4", "tap UPDATE",
                "tap Fig tree", "tap DELETE",
                "tap SUBMIT ORDER", "answer Yes" }).ToArray());

            var steps = output.Split("\n> ");
            var cart = steps.First(s => s.StartsWith("tap SHOPPING CART"));
            Assert.Contains("- Beehive | Deposit: 40.00 € | Amount: 2", cart);
            Assert.Contains("- Quail | Price: 5.00 € | Amount: 1", cart);
            Assert.Contains("- Fig tree | Price: 9.00 € | Amount: 1", cart);
            // Two beehives at a 40.00 deposit plus one quail at 5.00 and one fig tree at 9.00 give
            // 80 + 5 + 9 = 94.00.
            Assert.Contains("Total\n94.00 €", cart);
            // Raising Quail to 4 gives 80 + 20 + 9 = 109.00.
            Assert.Contains("Total\n109.00 €", steps.First(s => s.StartsWith("tap UPDATE")));
            var removed = steps.First(s => s.StartsWith("tap DELETE"));
            Assert.DoesNotContain("Fig tree", removed);
            // Deleting the fig tree leaves 80 + 20 = 100.00, the total the submitted order
            // carries.
            Assert.Contains("Total\n100.00 €", removed);
            Assert.Contains("ALERT: Information: Your order has been submitted.", Last(output));
            // A submitted order leaves the local cart empty.
            Assert.Empty(AppDatabase().ListShoppingItems());

            var order = Assert.Single(Store.Orders);
            // Only Beehive (17) and Quail (21) reach the order, with their edited amounts, in the
            // order they were added.
            Assert.Equal(new[] { (17, 2), (21, 4) }, order.lstItems.Select(l => (l.itemID, l.amount)));
            Assert.Equal(100, order.total);
            // The stock left in Store for item 17 must read 2 after this order took 2.
            Assert.Equal(2, Store.Items.Single(i => i.Id == 17).AmountLeft);
            Assert.Equal(12, Store.Items.Single(i => i.Id == 4).AmountLeft);
        }

        [Fact]
        public void PayingAnUnpaidOrderIsDeclinedThenRetriedAndExited()
        {
            // The order is placed straight in Store, so it exists only on the backend and shows
            // under unpaid items; AcceptPayments is not called for it, and both attempts below
            // come back declined.
            var order = Store.PlaceOrder(Store.FindAccount(Email), new[] { (21, 2) });

            var output = Run(Login.Concat(new[] { "menu", "tap UNPAID ITEMS", "tap Order : " + order.Id, "tap SUBMIT ORDER", "tap RETRY", "tap EXIT" }).ToArray());

            var steps = output.Split("\n> ");
            Assert.Contains("- Order : " + order.Id + " | Order date : ", steps.First(s => s.StartsWith("tap UNPAID ITEMS")));
            var details = steps.First(s => s.StartsWith("tap Order"));
            Assert.Contains("- Quail | Price: 5.00 € | Amount: 2", details);
            Assert.Contains("Total\n10.00 €", details);
            // The same declined text, with RETRY and EXIT, must follow both SUBMIT ORDER and
            // RETRY.
            var declined = "The payment was not completed: The payment was declined.\nPlease contact your bank for more information.\n[RETRY]\n[EXIT]";
            Assert.Contains(declined, steps.First(s => s.StartsWith("tap SUBMIT ORDER")));
            Assert.Contains(declined, steps.First(s => s.StartsWith("tap RETRY")));
            Assert.Contains("<LIVESTOCK>", Last(output));
            // Each attempt records its own payment, so SUBMIT ORDER plus RETRY makes two, and the
            // order keeps no paid date.
            Assert.Equal(2, Store.Payments.Count);
            Assert.All(Store.Payments, p => Assert.Equal(AgricultureApp.Backend.Store.Declined, p.Status));
            Assert.Null(order.paidDate);
        }

        [Fact]
        public void PurchaseHistoryListsPaidOrdersAndTheirDetails()
        {
            // AcceptPayments followed by Settle(StartPayment) pays the order on the backend before
            // the app runs, so it is listed as history.
            var order = Store.PlaceOrder(Store.FindAccount(Email), new[] { (17, 1) });
            Store.AcceptPayments(order.Id);
            Store.Settle(Store.StartPayment(order));

            var output = Run(Login.Concat(new[] { "menu", "tap ORDER HISTORY", "tap Order: " + order.Id }).ToArray());

            var history = output.Split("\n> ").First(s => s.StartsWith("tap ORDER HISTORY"));
            // The payment date is built from the unpadded Day and Month numbers followed by "/".
            Assert.Contains("- Order: " + order.Id + " | Payment date: " + order.paidDate.Value.Day + "/" + order.paidDate.Value.Month + "/", history);
            Assert.Contains("Total: 40.00 € ( Deposit )", history);
            var details = Last(output);
            Assert.Contains("- Beehive | Deposit: 40.00 € | Amount: 1", details);
            // A paid order's details offer no SUBMIT ORDER button.
            Assert.DoesNotContain("[SUBMIT ORDER]", details);
        }
    }
}
