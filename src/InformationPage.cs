/*
 * Builds a fixed information page, all in the constructor: a coloured heading row, a padded stack
 * with two pickup addresses, opening hours and an email button, and a map with one pin for each
 * address. The heading, the pickup label and the button text switch language on bEnglish, which
 * BasePage supplies. On iOS only, tapping a pin opens an Apple Maps web link for that pin's
 * coordinates. The back button returns to the dashboard through the App instance and reports the
 * press as handled.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace AgricultureApp
{
    public class InformationPage : BasePage
    {

        public InformationPage()
        {
            Title = App.Title;

            // The 25-unit top row and 10-unit bottom row pad the heading vertically, and the
            // 5-unit first column indents it. The title goes in the Auto row and the star column.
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

            
            var title = new CustomLabel { Text = bEnglish ? "INFORMATION" : "INFORMAZZJONI", FontSize = App.HeadingSize, TextColor = Color.White };
            // Grid.Children.Add takes column then row, so (1, 1) puts the title in the star-width
            // column and the Auto-height row.
            header.Children.Add(title, 1, 1);

            header.BackgroundColor = App.headerColor;



            var pickup = new CustomLabel { Text = bEnglish ? "PICK UP POINT OF STOCK : " : "POST TAL-ĠBIR : ",FontAttributes= FontAttributes.Bold };
            var addre = new CustomLabel { Text = "North Pickup Point, 12 Sample Street, Springfield",LineBreakMode = LineBreakMode.WordWrap };
            var addre1 = new CustomLabel { Text = "South Pickup Point, 34 Example Lane, Rivertown", LineBreakMode = LineBreakMode.WordWrap };
            var openingH = new CustomLabel { Text = AppResources.OpeningHours, LineBreakMode = LineBreakMode.WordWrap };

            var phoneB = new CustomButton { Text = bEnglish ? "CONTACT BY EMAIL" : "IKKUNTATTJA BL-IMEJL" };
            // The map is centred on the first pair with a 2-mile radius. The second pair sets only
            // the second pin's position and plays no part in the initial span.
            var lat1 = 36.044374;
            var lng1 = 14.235219;
            var lat2 = 36.036813;
            var lng2 = 14.259242;
            var map = new Map(MapSpan.FromCenterAndRadius(new Position(lat1, lng1), Distance.FromMiles(2.0)))
            {
                IsShowingUser= false,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            map.HeightRequest = 256;


            var position = new Position(lat1, lng1); // Latitude, Longitude
            var pin = new Pin
            {
                Type = PinType.Place,
                Position = position,
                Label = "North Pickup Point",
            };

            // The tap handler is attached only when RuntimePlatform equals "iOS". On other
            // platforms, tapping a pin gets no action from this page.
            if (Device.RuntimePlatform.Equals("iOS"))
                pin.Clicked += (sender, e) => {

                    // InvariantCulture keeps a dot as the decimal separator, so 36.044374 is
                    // written as "36.044374" even under a comma-decimal culture, and the "lat,lng"
                    // query stays split at the single comma.
                    Device.OpenUri(new Uri("http://maps.apple.com/?q=" + (lat1).ToString(CultureInfo.InvariantCulture) + "," + (lng1).ToString(CultureInfo.InvariantCulture)));
                    
                };

            var position1 = new Position(lat2, lng2); // Latitude, Longitude
            var pin1 = new Pin
            {
                Type = PinType.Place,
                Position = position1,
                Label = "South Pickup Point",

            };
            if (Device.RuntimePlatform.Equals("iOS"))
                pin1.Clicked += (sender, e) => {

                    // Same link format as the first pin, built from the second coordinate pair.
                    Device.OpenUri(new Uri("http://maps.apple.com/?q=" + (lat2).ToString(CultureInfo.InvariantCulture) + "," + (lng2).ToString(CultureInfo.InvariantCulture)));
                    
                };

            phoneB.Clicked += (sender, e) => {
                // Opens a new email to the fixed address, with an empty subject and body.
                Plugin.Messaging.CrossMessaging.Current.EmailMessenger.SendEmail("contact@agri-office.example", "", "");

            };

            map.Pins.Add(pin);
            map.Pins.Add(pin1);


            // iOS gets 30 units of top padding, and other platforms get 20. Spacing of 15
            // separates each label and the button.
            StackLayout stackBody = new StackLayout
            {
                Padding = new Thickness(12, (IsIOS() ? 30 : 20), 12, 10),
                Spacing = 15,
                Children = {
                    pickup,
                    addre,
                    addre1,
                    openingH,
                    phoneB
                }
            };



            // The map is added last, so it sits under the text. Its HeightRequest of 256 sets the
            // height it asks for.
            Content = new StackLayout
            {
                Children =
                {
                    header,
                    stackBody,
                    map
                }
            };


        }
        protected override bool OnBackButtonPressed()
        {
            ((App)Application.Current).ShowMainPage(PageType.Dashboard);
            // Returning true marks the back press as handled, so the default pop does not run and
            // the dashboard is shown instead.
            return true;
        }
    }
}
