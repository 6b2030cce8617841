/*
 * Builds a fixed contact screen in the constructor: a coloured header with the upper-cased title,
 * then a stack of bold upper-cased captions, each followed by its fixed address, e-mail or
 * telephone text. The back button does not pop the page; it asks App to show the dashboard.
 */
using Xamarin.Forms;

namespace AgricultureApp
{
    /// <summary>
    /// Static contact screen: the office addresses, e-mail and telephone under a coloured header
    /// bar, with the same contact data as the pickup information page.
    /// </summary>
    public class ContactPage : BasePage
    {
        public ContactPage()
        {
            Title = App.Title;

            // The rows are a 25-unit gap above, an auto-sized row for the title and a 10-unit gap
            // below. The 5-unit first column indents the title from the left edge.
            var header = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(25, GridUnitType.Absolute)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(10, GridUnitType.Absolute)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)}
                },
            };

            var title = new CustomLabel { Text = AppResources.ContactDetails.ToUpper(), FontSize = App.HeadingSize, TextColor = Color.White };
            // Children.Add takes the column before the row, so the title sits in the star column
            // of the auto-sized row.
            header.Children.Add(title, 1, 1);
            header.BackgroundColor = App.headerColor;

            // The top padding is 30 when IsIOS() is true and 20 otherwise. The sides get 12, the
            // bottom 10, and the labels are 15 apart.
            StackLayout stackBody = new StackLayout
            {
                Padding = new Thickness(12, (IsIOS() ? 30 : 20), 12, 10),
                Spacing = 15,
                Children = {
                    new CustomLabel { Text = AppResources.Address.ToUpper() + " : ", FontAttributes = FontAttributes.Bold },
                    new CustomLabel { Text = "North Pickup Point, 12 Sample Street, Springfield", LineBreakMode = LineBreakMode.WordWrap },
                    new CustomLabel { Text = "South Pickup Point, 34 Example Lane, Rivertown", LineBreakMode = LineBreakMode.WordWrap },
                    new CustomLabel { Text = AppResources.Email.ToUpper() + " : ", FontAttributes = FontAttributes.Bold },
                    new CustomLabel { Text = "contact@agri-office.example" },
                    new CustomLabel { Text = AppResources.Telephones.ToUpper() + " : ", FontAttributes = FontAttributes.Bold },
                    new CustomLabel { Text = "+356 0000 0000" }
                }
            };

            // The header goes first so that it spans the top of the page, with the body stacked
            // under it.
            Content = new StackLayout
            {
                Children =
                {
                    header,
                    stackBody
                }
            };
        }

        /// <summary>
        /// Sends the user to the dashboard through App instead of taking the default back action.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((App)Application.Current).ShowMainPage(PageType.Dashboard);
            // Returning true tells Xamarin.Forms that the press is handled, so the default back
            // navigation does not also run.
            return true;
        }
    }
}
