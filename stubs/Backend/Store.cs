// Part of the replacement for the app's backend: the state, kept in memory and seeded from
// data.json, and the rules of accounts, stock, orders and payments.
using System.Security.Cryptography;
using System.Text.Json;

namespace AgricultureApp.Backend
{
    public class Store
    {
        public const int Authorised = 3, Declined = 4;

        public readonly object Lock = new object();
        public List<Account> Accounts { get; }
        public List<Item> Items { get; }
        public List<ForecastDay> Forecast { get; }
        public List<Order> Orders { get; } = new List<Order>();
        public List<Payment> Payments { get; } = new List<Payment>();
        public List<string> ResetRequests { get; } = new List<string>();
        readonly HashSet<int> acceptedOrders = new HashSet<int>();
        readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        int nextOrderId = 1, nextLineId = 1;

        public Store(string dataFile)
        {
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(dataFile));
            Accounts = seed.Accounts;
            Items = seed.Items;
            Forecast = seed.Forecast;
        }

        static string NewKey() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        public Account FindAccount(string email) =>
            Accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));

        public string IssueToken(Account account)
        {
            var token = NewKey();
            tokens[token] = account.Email;
            return token;
        }

        /// <summary>
        /// The account of "auth TOKEN" or "auth TOKEN AgriApp", or null.
        /// </summary>
        public Account Authorize(string header)
        {
            var words = (header ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2 || words[0] != "auth" || !tokens.TryGetValue(words[1], out var email))
                return null;
            return FindAccount(email);
        }

        /// <summary>
        /// The password, or the secret handed out by a social sign-in, opens the account.
        /// </summary>
        public static bool PasswordMatches(Account account, string password) =>
            !string.IsNullOrEmpty(password) && (password == account.Password || password == account.Secret);

        public string NewSecret(Account account) => account.Secret = NewKey();

        /// <summary>
        /// Takes the amounts from stock. Null when an item is unknown, unavailable or short.
        /// A positive deposit replaces the price of its line in the total.
        /// </summary>
        public Order PlaceOrder(Account account, IEnumerable<(int ItemId, int Amount)> wanted)
        {
            var lines = wanted.ToList();
            var items = lines.Select(l => Items.FirstOrDefault(i => i.Id == l.ItemId)).ToList();
            if (lines.Count == 0)
                return null;
            for (int i = 0; i < lines.Count; i++)
                if (items[i] == null || !items[i].Available || lines[i].Amount <= 0 || lines[i].Amount > items[i].AmountLeft)
                    return null;
            var order = new Order { Id = nextOrderId++, orderedDate = DateTime.Now, Email = account.Email };
            for (int i = 0; i < lines.Count; i++)
            {
                var item = items[i];
                item.AmountLeft -= lines[i].Amount;
                order.lstItems.Add(new OrderLine
                {
                    Id = nextLineId++, itemID = item.Id, itemName = item.Title, itemNameMT = item.TitleMt, amount = lines[i].Amount,
                    Price = item.Price, Deposit = item.Deposit, Thumbnail = item.Thumbnail, photo = item.Photo
                });
            }
            order.total = Math.Round(order.lstItems.Sum(l => (l.Deposit > 0 ? l.Deposit : l.Price) * l.amount), 2);
            order.vat = Math.Round(order.total * 18 / 118, 2);
            order.Deposit = order.boundToDeposit = order.lstItems.Any(l => l.Deposit > 0);
            Orders.Add(order);
            return order;
        }

        public Order UnpaidOrder(Account account, int orderId) =>
            Orders.FirstOrDefault(o => o.Id == orderId && o.Email == account.Email && o.paidDate == null);

        /// <summary>
        /// Drops an unpaid order and puts its amounts back in stock.
        /// </summary>
        public void DeleteOrder(Order order)
        {
            foreach (var line in order.lstItems)
            {
                var item = Items.FirstOrDefault(i => i.Id == line.itemID);
                if (item != null)
                    item.AmountLeft += line.amount;
            }
            Orders.Remove(order);
        }

        /// <summary>
        /// Lines whose item can no longer be sold.
        /// </summary>
        public List<OrderLine> FailedLines(Order order) =>
            order.lstItems.Where(l => Items.FirstOrDefault(i => i.Id == l.itemID)?.Available != true).ToList();

        public Payment StartPayment(Order order)
        {
            var payment = new Payment { Reference = NewKey(), OrderId = order.Id };
            Payments.Add(payment);
            return payment;
        }

        public Payment FindPayment(string reference) => Payments.FirstOrDefault(p => p.Reference == reference);

        /// <summary>
        /// Lets the bank take the payments of an order; only a test calls this. Without it every
        /// payment is declined.
        /// </summary>
        public void AcceptPayments(int orderId)
        {
            lock (Lock)
                acceptedOrders.Add(orderId);
        }

        /// <summary>
        /// The payment page's answer: Authorised, and the order paid, when the bank takes it.
        /// </summary>
        public void Settle(Payment payment)
        {
            if (payment.Status == Authorised)
                return;
            if (!acceptedOrders.Contains(payment.OrderId))
            {
                payment.Status = Declined;
                return;
            }
            payment.Status = Authorised;
            payment.Paid = DateTime.Now;
            Orders.First(o => o.Id == payment.OrderId).paidDate = payment.Paid;
        }

        static readonly string[] MalteseDays = { "Il-Ħadd", "It-Tnejn", "It-Tlieta", "L-Erbgħa", "Il-Ħamis", "Il-Ġimgħa", "Is-Sibt" };

        /// <summary>
        /// Five days from today, the readings of the data file's days in turn.
        /// </summary>
        public List<ForecastDay> FiveDays(DateTime today)
        {
            var days = new List<ForecastDay>();
            for (int i = 0; i < 5; i++)
            {
                var date = today.AddDays(i);
                var reading = Forecast[i % Forecast.Count];
                days.Add(new ForecastDay
                {
                    currentTempretureh = reading.currentTempretureh, tempretureHigh = reading.tempretureHigh, tempretureLow = reading.tempretureLow,
                    condition = reading.condition, conditionMT = reading.conditionMT, winddirection = reading.winddirection,
                    windspeed = reading.windspeed, humidity = reading.humidity,
                    day = date.DayOfWeek.ToString(), dayMT = MalteseDays[(int)date.DayOfWeek], Month = date.Month, dayOfMonth = date.Day
                });
            }
            return days;
        }
    }
}
