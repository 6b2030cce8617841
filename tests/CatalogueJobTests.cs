/*
 * Checks the catalogue screens through the console app: language switching, category listings,
 * search and the item page. Some tests change the backend Store's items before the app starts.
 */
using System.Linq;
using AgricultureApp.Backend;
using Xunit;

namespace AgricultureApp.Tests
{
    /// <summary>
    /// Language, browsing, search and item details.
    /// </summary>
    public class CatalogueJobTests : AppTest
    {
        [Fact]
        public void LanguageSwitchesTheAppToMalteseAndBack()
        {
            var output = Run("menu", "tap LANGUAGE", "tap mt", "menu");

            var maltese = Last(output);
            Assert.Contains("<BHEJJEM>", maltese);
            Assert.Contains("<SIĠAR U PJANTI>", maltese);
            Assert.Contains("  * DĦUL\n", maltese);
            Assert.Contains("  * INFORMAZZJONI FUQ L-POST TAL-ĠBIR\n", maltese);
            Assert.Contains("  * IT-TEMP\n", maltese);
            Assert.Equal("mt", AppDatabase().GetSettings().Language);

            // This run reuses the same data folder, so the app starts in Maltese and the menu
            // entry reads LINGWA.
            output = Run("menu", "tap LINGWA", "tap en");
            Assert.Contains("<LIVESTOCK>", Last(output));
            Assert.Equal("en", AppDatabase().GetSettings().Language);
        }

        [Fact]
        public void CategoryListsItsItemsPageByPageAndAnEmptyOneShowsTheNotice()
        {
            // Ten items, ids 101 to 110, join category 1, and every item of category 2 is removed,
            // which empties LIVESTOCK.
            for (int i = 1; i <= 10; i++)
                Store.Items.Add(new Item { Id = 100 + i, Categoryid = 1, Title = "Seedling " + i, TitleMt = "Xitla " + i, Available = true, AmountLeft = 5, Price = 1, ShowPrices = true });
            Store.Items.RemoveAll(i => i.Categoryid == 2);

            var output = Run("tap TREES & PLANTS", "back", "tap LIVESTOCK");

            // Piece 0 is the start-up output, so piece 1 is the answer to tap TREES & PLANTS.
            var trees = output.Split("\n> ")[1];
            Assert.Contains("- Lemon tree | Price: 12.5 € | Amount available: 25", trees);
            Assert.Contains("- Seedling 10 |", trees);
            // 24 counts every listed item line, the ten added ones included, so all pages end up
            // printed.
            Assert.Equal(24, trees.Split('\n').Count(l => l.StartsWith("- ")));
            Assert.DoesNotContain("Laying hen", trees);
            Assert.Contains("offered according to seasons", Last(output));
        }

        [Fact]
        public void SearchFromTheDashboardAndOnTheListThenClear()
        {
            var output = Run("search olive", "search hen", "tap CLEAR SEARCH");

            var steps = output.Split("\n> ");
            Assert.Contains("- Olive tree |", steps[1]);
            Assert.Single(steps[1].Split('\n'), l => l.StartsWith("- "));
            Assert.Contains("- Laying hen |", steps[2]);
            Assert.Single(steps[2].Split('\n'), l => l.StartsWith("- "));
            // Clearing the search brings back the full listing of 22 items.
            Assert.Equal(22, steps[3].Split('\n').Count(l => l.StartsWith("- ")));
        }

        [Fact]
        public void ItemDetailsShowPriceDepositAndAmountOrOutOfStock()
        {
            var output = Run("tap LIVESTOCK", "tap Beehive", "tap GO BACK", "back", "tap TREES & PLANTS", "tap Almond tree");

            // Piece 2 answers tap Beehive, after tap LIVESTOCK in piece 1.
            var beehive = output.Split("\n> ")[2];
            Assert.Contains("TITLE\nBeehive\nDESCRIPTION\nBeehive with a young colony", beehive);
            Assert.Contains("Price\n90 €\nDEPOSIT\n40 €\nAmount available\n4\n[ORDER]", beehive);
            var almond = Last(output);
            Assert.Contains("Amount available\nOut of stock", almond);
            // An item with nothing left shows Out of stock and no ORDER button.
            Assert.DoesNotContain("[ORDER]", almond);
        }
    }
}
