/*
 * Holds one forecast day as plain settable properties. Temperatures, condition, wind, humidity and
 * day text are kept as strings, while the month and the day of the month are ints.
 */
namespace AgricultureApp
{
    public class ForcastDayTO
    {
        public string currentTempretureh { get; set; }
        public string tempretureHigh { get; set; }
        public string tempretureLow { get; set; }

        public string condition { get; set; }
        public string conditionMT { get; set; }
        public string winddirection{ get; set;}
        public string windspeed { get; set; }
        public string humidity { get; set; }

        public string day { get; set; }
        public string dayMT { get; set; }

        public int Month
        { get; set; }
        public int dayOfMonth
        { get; set; }
    }
}
