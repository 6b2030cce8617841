// Part of the replacement for the app's backend: what it keeps and what it sends. JSON names
// are the names of the app's TO classes.
namespace AgricultureApp.Backend
{
    public class Account
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string SocialId { get; set; }
        public string Secret { get; set; }
    }

    public class Item
    {
        public int Id { get; set; }
        public int Categoryid { get; set; }
        public string Title { get; set; }
        public string TitleMt { get; set; }
        public string Descrption { get; set; }
        public string DescriptionMt { get; set; }
        public bool Available { get; set; }
        public int AmountLeft { get; set; }
        public double Price { get; set; }
        public bool Depositrequired { get; set; }
        public bool ShowPrices { get; set; }
        public double Deposit { get; set; }
        public string Photo { get; set; }
        public string Thumbnail { get; set; }
    }

    public class OrderLine
    {
        public int Id { get; set; }
        public int itemID { get; set; }
        public string itemName { get; set; }
        public string itemNameMT { get; set; }
        public int amount { get; set; }
        public double Price { get; set; }
        public double Deposit { get; set; }
        public string Thumbnail { get; set; }
        public string photo { get; set; }
    }

    public class Order
    {
        public int Id { get; set; }
        public DateTime orderedDate { get; set; }
        public DateTime? paidDate { get; set; }
        public double vat { get; set; }
        public double total { get; set; }
        public List<OrderLine> lstItems { get; set; } = new List<OrderLine>();
        public bool collected { get; set; }
        public int status { get; set; }
        public bool Deposit { get; set; }
        public bool boundToDeposit { get; set; }
        [System.Text.Json.Serialization.JsonIgnore]
        public string Email { get; set; }
    }

    /// <summary>
    /// A payment page handed out for an order; Status is a PaymentState number.
    /// </summary>
    public class Payment
    {
        public string Reference { get; set; }
        public int OrderId { get; set; }
        public int Status { get; set; }
        public DateTime? Paid { get; set; }
    }

    public class ForecastDay
    {
        public string currentTempretureh { get; set; }
        public string tempretureHigh { get; set; }
        public string tempretureLow { get; set; }
        public string condition { get; set; }
        public string conditionMT { get; set; }
        public string winddirection { get; set; }
        public string windspeed { get; set; }
        public string humidity { get; set; }
        public string day { get; set; }
        public string dayMT { get; set; }
        public int Month { get; set; }
        public int dayOfMonth { get; set; }
    }

    /// <summary>
    /// The data file's shape: the seed of the in-memory state.
    /// </summary>
    public class Seed
    {
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Item> Items { get; set; } = new List<Item>();
        public List<ForecastDay> Forecast { get; set; } = new List<ForecastDay>();
    }
}
