/*
 * Checks the rules the backend applies when an order is sent or paid: stock running out between
 * cart and submit, a payment the bank authorises, an item taken off sale, and the unpaid list
 * after an order is opened. The refusals in these tests surface in the app as the same
 * internet-connectivity alert, not as a specific message.
 */
using System.Linq;
using Xunit;

namespace AgricultureApp.Tests
{
    /// <summary>
    /// Stock, payment outcomes and the items that can no longer be paid.
    /// </summary>
    public class OrderRuleTests : AppTest
    {
        [Fact]
        public void AnOrderPastTheStockLeftIsRefusedAndTheCartKept()
        {
            var output = Run(Login.Concat(new[] { "tap LIVESTOCK", "tap Goat kid", "tap ORDER", "step 2 3", "tap ADD TO SHOPPING BASKET" }).ToArray());
            Assert.Contains("<SHOPPING CART>", Last(output));
            // Another account orders one goat kid straight in Store while the cart holds three, so
            // the two left no longer cover the cart.
            Store.PlaceOrder(Store.FindAccount("joe.camilleri@farm.example"), new[] { (18, 1) });

            // This Run issues no login steps, so it relies on the session and cart left by the
            // first Run.
            output = Run("tap SHOPPING CART", "tap SUBMIT ORDER", "answer Yes");

            Assert.Contains("ALERT: Error: Internet connectivity is required to perform operation [OK]", output);
            Assert.Contains("- Goat kid | Price: 120.00 € | Amount: 3", Last(output));
            // The refused cart keeps its three goat kids, and Store holds only the outside order.
            Assert.Equal(3, AppDatabase().ListShoppingItems().Single().Amount);
            Assert.Single(Store.Orders);
            Assert.Equal(2, Store.Items.Single(i => i.Id == 18).AmountLeft);
        }

        [Fact]
        public void APaymentTheBankTakesThanksTheUserAndMovesTheOrderToTheHistory()
        {
            var order = Store.PlaceOrder(Store.FindAccount(Email), new[] { (17, 1) });
            // Calling AcceptPayments for this order is what lets the payment below be authorised.
            Store.AcceptPayments(order.Id);

            var output = Run(Login.Concat(new[] { "menu", "tap UNPAID ITEMS", "tap Order : " + order.Id, "tap SUBMIT ORDER", "answer Yes", "tap EXIT", "menu", "tap ORDER HISTORY" }).ToArray());

            // A beehive line makes the app ask about the deposit first; answering Yes goes on to
            // the bank.
            Assert.Contains("QUESTION: Information: This order is bound to a deposit.", output);
            Assert.Contains("Thank you, your payment was received.\n[EXIT]", output.Split("\n> ").First(s => s.StartsWith("answer Yes")));
            Assert.Contains("- Order: " + order.Id + " | Payment date: ", Last(output));
            Assert.Equal(AgricultureApp.Backend.Store.Authorised, Store.Payments.Single().Status);
            Assert.NotNull(order.paidDate);
        }

        [Fact]
        public void AnOrderWithAnItemNoLongerSoldIsNotSentToPayment()
        {
            var order = Store.PlaceOrder(Store.FindAccount(Email), new[] { (21, 1) });
            // Taking item 21 off sale after the order exists makes the submit fail before any
            // payment starts, as the empty Payments list confirms.
            Store.Items.Single(i => i.Id == 21).Available = false;

            var output = Run(Login.Concat(new[] { "menu", "tap UNPAID ITEMS", "tap Order : " + order.Id, "tap SUBMIT ORDER" }).ToArray());

            Assert.Contains("ALERT: Error: Internet connectivity is required to perform operation [OK]", output);
            Assert.Contains("==== Order Details ====", Last(output));
            Assert.Empty(Store.Payments);
        }

        [Fact]
        public void UnpaidItemsReloadEveryPageAfterAnOrderIsOpened()
        {
            // Places 21 one-quail orders; opening the last and going back must list all 21 exactly
            // once, with no row lost or repeated on reload.
            var orders = Enumerable.Range(0, 21).Select(i => Store.PlaceOrder(Store.FindAccount(Email), new[] { (21, 1) })).ToList();

            var output = Run(Login.Concat(new[] { "menu", "tap UNPAID ITEMS", "tap Order : " + orders[20].Id, "back" }).ToArray());

            var rows = Last(output).Split('\n').Where(l => l.StartsWith("- Order : ")).ToList();
            Assert.Equal(21, rows.Count);
            Assert.Equal(21, rows.Distinct().Count());
        }

        [Fact]
        public void UnpaidItemsWithoutOrdersSaysSo()
        {
            var output = Run(Login.Concat(new[] { "menu", "tap UNPAID ITEMS" }).ToArray());

            Assert.Contains("No Items", Last(output));
        }
    }
}
