/*
 * Shows a multi-day weather forecast one day at a time, with English or non-English text chosen by
 * the bEnglish flag. The constructor puts up only a loading indicator. The first OnAppearing calls
 * UpdateData, which fetches the forecast. On success, InitPage builds the full layout and
 * UpdateControls fills it. The previous and next arrow images move nCurrentIdx through
 * forecasts.forcast, and each move reruns UpdateControls. That method shows the
 * current-temperature block or the high/low block, picks a weather image from the English
 * condition, and formats humidity and wind force.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using System.Collections.Generic;
namespace AgricultureApp
{
    public class WeatherPage : BasePage
    {

        /// <summary>
        /// Set before the fetch's first await, so an appearance while loading does not start a
        /// second fetch. It is never reset, so a failed fetch is not retried when the page
        /// reappears.
        /// </summary>
        bool bInit = false;
        /// <summary>
        /// File name last given to weatherImg. Starting empty means the first UpdateControls call
        /// always sets the image source.
        /// </summary>
        string currentImage = "";
        /// <summary>
        /// Lower-cases the input and matches it against the twelve English month names, returning
        /// the matching non-English name. An unmatched input comes back unchanged, in its original
        /// casing.
        /// </summary>
        public string TransalteMonth(string englishMonth)
        {
            switch (englishMonth.ToLower())
            {
                case "january":
                    return "Jannar";
                case "february":
                    return "Frar";
                case "march":
                    return "Marzu";
                case "april":
                    return "April";
                case "may":
                    return "Mejju";
                case "june":
                    return "Ġunju";
                case "july":
                    return "Lulju";
                case "august":
                    return "Awwissu";
                case "september":
                    return "Settembru";
                case "october":
                    return "Ottubru";
                case "november":
                    return "Novembru";
                case "december":
                    return "Diċembru";

            }
            return englishMonth;
        }
        /// <summary>
        /// Builds only the title and a centred activity indicator. The real controls are created
        /// later by InitPage, once data has arrived.
        /// </summary>
        public WeatherPage()
        {


            Title = bEnglish ? "WEATHER FORCAST" : "TBASSIR TAT-TEMP";
            loadingView = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = false,
                Color = Color.Black

            };

            overlay = new AbsoluteLayout();
            // With AbsoluteLayoutFlags.All, the 0.5, 0.5 position is proportional, which centres
            // the indicator in the overlay.
            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            overlay.Children.Add(loadingView);
            Content = overlay;

        }

        ActivityIndicator loadingView;
        AbsoluteLayout overlay;
        CustomLabel dayWeekLabel, shortDateLabel, weatherLabel;
        /// <summary>
        /// Stays null until a fetch succeeds. UpdateControls and the tap handlers index into its
        /// forcast list, so they must not run before UpdateData assigns it.
        /// </summary>
        ForcastTO forecasts;
        /// <summary>
        /// Index into forecasts.forcast of the day on display. Index 0 is the only one that shows
        /// the current temperature.
        /// </summary>
        int nCurrentIdx = 0;
        Image prevImg, nextImg, weatherImg;
        CustomLabel tempHighLabel, tempLowLabel, currenttemp, humidity, winddirection;
        StackLayout title, stackCurrenttemp, stackFuturetemp;
        /// <summary>
        /// Creates every display control and replaces Content with a new overlay that holds the
        /// layout and the existing loadingView. UpdateData calls it before setting forecasts, and
        /// UpdateControls then fills it.
        /// </summary>
        public void InitPage()
        {
            nextImg = new Image { Aspect = Aspect.AspectFit };
            nextImg.Source = ImageSource.FromFile("wnext");
            nextImg.HorizontalOptions = LayoutOptions.Center;
            // Both arrows start hidden; UpdateControls sets their visibility for the current
            // index.
            nextImg.IsVisible = false;
            prevImg = new Image { Aspect = Aspect.AspectFit };
            prevImg.Source = ImageSource.FromFile("wprev");
            prevImg.HorizontalOptions = LayoutOptions.Center;
            prevImg.IsVisible = false;

            TapGestureRecognizer NextTap = new TapGestureRecognizer();
            NextTap.NumberOfTapsRequired = 1;
            NextTap.Tapped += (s, e) =>
            {
                // Stops at the last entry. With five forecasts, a tap at index 4 does nothing.
                if (nCurrentIdx == forecasts.forcast.Count - 1)
                    return;
                nCurrentIdx++;
                UpdateControls();

            };

            TapGestureRecognizer PreviousTap = new TapGestureRecognizer();
            PreviousTap.NumberOfTapsRequired = 1;
            PreviousTap.Tapped += (s, e) =>
            {
                // Stops at the first entry, so the index never goes negative.
                if (nCurrentIdx == 0)
                    return;
                nCurrentIdx--;
                UpdateControls();

            };
            prevImg.GestureRecognizers.Add(PreviousTap);
            nextImg.GestureRecognizers.Add(NextTap);


            dayWeekLabel = new CustomLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            shortDateLabel = new CustomLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            weatherLabel = new CustomLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            weatherImg = new Image { Aspect = Aspect.AspectFit };
            weatherImg.HorizontalOptions = LayoutOptions.Center;

            var tempratureImg = new Image { Aspect = Aspect.AspectFit };
            tempratureImg.Source = ImageSource.FromFile("tempreture");
            tempratureImg.HorizontalOptions = LayoutOptions.Center;

            // One 200-unit row with 50-unit arrow columns on each side. The star column between
            // them gives the weather image the remaining width.
            var layout2 = new Grid
            {
                RowDefinitions =
              {
              new RowDefinition { Height = new GridLength(200)  },

                
            },
                ColumnDefinitions =
            {
            new ColumnDefinition{ Width = new GridLength (50) },
                new ColumnDefinition{ Width = GridLength.Star },
                new ColumnDefinition{ Width = new GridLength (50) },
            }
            };
            layout2.Children.Add(prevImg, 0, 0);
            layout2.Children.Add(weatherImg, 1, 0);
            layout2.Children.Add(nextImg, 2, 0);

            var highTempLabel = new CustomLabel
            {
                Text = bEnglish ? "HIGH" : "L-OGĦLA",

                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            var lowTempLabel = new CustomLabel
            {
                Text = bEnglish ? "LOW" : "L-INQAS",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            var CurrentTempLabel = new CustomLabel
            {
                Text = bEnglish ? "CURRENT TEMPERATURE" : "TEMPERATURA KURRENTI",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            winddirection = new CustomLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center

            };
            humidity = new CustomLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center

            };
            tempHighLabel = new CustomLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            tempLowLabel = new CustomLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            currenttemp = new CustomLabel
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            var stackHighTemp = new StackLayout
            {
                Children =
                {
                    highTempLabel,
                    tempHighLabel
                }
            };
            var stackLowTemp = new StackLayout
            {
                Children =
                {
                    lowTempLabel,
                    tempLowLabel
                }
            };
            // This stack and stackFuturetemp are not placed in title here. UpdateControls adds one
            // and removes the other depending on the index.
            stackCurrenttemp = new StackLayout
            {
                Padding = new Thickness(0, IsIOS() ? 30 : 20, 0, 00),
                Children =
                {
                    CurrentTempLabel,
                    currenttemp,
                }
            };
            stackFuturetemp = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, IsIOS() ? 30 : 20, 0, 00),
                Children =
                {
                    stackHighTemp,
                    tempratureImg,
                    stackLowTemp
                }
            };
            stackFuturetemp.HorizontalOptions = LayoutOptions.Center;
            // Holds the day, date, image row, condition, humidity and wind. UpdateControls appends
            // the temperature stack at the end.
            title = new StackLayout
            {
                Children =
                {
                    dayWeekLabel,
                    shortDateLabel,
                    layout2,
                    weatherLabel,
                    humidity,
                    winddirection,
            }
            };
            var layout = new StackLayout
            {
                Padding = new Thickness(10, IsIOS() ? 30 : 20, 10, 10),
                Children =
                {
                    title
                }
            };

            // The root page layout
            overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


            // The same loadingView moves into the new overlay. Here only its position is
            // proportional, so it stays centred at its automatic size.
            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // The Add call supplies its own bounds and flags: the layout fills the whole overlay.
            // It is added before loadingView, so the indicator is drawn above it.
            overlay.Children.Add(layout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
                
            overlay.Children.Add(loadingView);
            Content = overlay;



        }

        /// <summary>
        /// Loads data only on the first appearance, so returning to the page keeps the day being
        /// shown.
        /// </summary>
        protected override void OnAppearing()
        {
            if (!bInit)
            {
                bInit = true;
                UpdateData();
            }
        }
        /// <summary>
        /// Index 0 shows the next arrow and the current-temperature stack. Middle indices show both
        /// arrows and the high/low stack. The last index shows only the previous arrow and leaves
        /// the stacks as the previous index left them. Removing a stack that is not a child has no
        /// effect. With five days, indices 1 to 4 end up showing high/low.
        /// </summary>
        private void UpdateControls()
        {
            if (nCurrentIdx == 0)
            {
                nextImg.IsVisible = true;
                prevImg.IsVisible = false;
                title.Children.Add(stackCurrenttemp);
                title.Children.Remove(stackFuturetemp);
            }
            else if (nCurrentIdx == forecasts.forcast.Count - 1)
            {

                nextImg.IsVisible = false;
                prevImg.IsVisible = true;
            }
            else
            {
                nextImg.IsVisible = true;
                prevImg.IsVisible = true;
                title.Children.Remove(stackCurrenttemp);
                title.Children.Add(stackFuturetemp);
            }
            tempHighLabel.Text = forecasts.forcast[nCurrentIdx].tempretureHigh + "°C";
            tempLowLabel.Text = forecasts.forcast[nCurrentIdx].tempretureLow + "°C";
            currenttemp.Text = forecasts.forcast[nCurrentIdx].currentTempretureh + "°C";
            if (bEnglish)
            {

                dayWeekLabel.Text = forecasts.forcast[nCurrentIdx].day.ToUpper();
            }
            else
            {
                dayWeekLabel.Text = forecasts.forcast[nCurrentIdx].dayMT.ToUpper();
            }
            if (bEnglish)
            {
                // The DateTime is built only to get the month name. Invariant culture yields the
                // English name whatever the device culture, and a Month outside 1 to 12 throws.
                shortDateLabel.Text = forecasts.forcast[nCurrentIdx].dayOfMonth.ToString() + " " + new DateTime(2010, forecasts.forcast[nCurrentIdx].Month, 1).ToString("MMMM", CultureInfo.InvariantCulture).ToUpper();
            }
            else
            {
                // The English month name, whatever the device culture, is lower-cased before
                // translation. A name that does not match an English key is returned untranslated.
                shortDateLabel.Text = forecasts.forcast[nCurrentIdx].dayOfMonth.ToString() + " " + TransalteMonth(new DateTime(2010, forecasts.forcast[nCurrentIdx].Month, 1).ToString("MMMM", CultureInfo.InvariantCulture).ToLower()).ToUpper();
            }
            if (bEnglish)
            {
                weatherLabel.Text = forecasts.forcast[nCurrentIdx].condition.ToUpper();
            }
            else
            {
                weatherLabel.Text = forecasts.forcast[nCurrentIdx].conditionMT.ToUpper();
            }
            // The image is always chosen from the English condition, even when the non-English
            // text is displayed.
            var weatherVal = GetWeather(forecasts.forcast[nCurrentIdx].condition);
            // Skips reloading the image source when consecutive days map to the same picture.
            if (currentImage != weatherVal)
            {
                weatherImg.Source = ImageSource.FromFile(weatherVal);
            }
            humidity.Text = AppResources.HUMIDITY+" " + Updatehumiduty(forecasts.forcast[nCurrentIdx].humidity);
            // Wind speed is shown as a whole-number force from GetForce rather than as the raw
            // value.
            winddirection.Text = AppResources.WIND +" "+ forecasts.forcast[nCurrentIdx].winddirection +" "+ AppResources.FORCE + " " + GetForce( forecasts.forcast[nCurrentIdx].windspeed).ToString();

            // Recorded after the comparison above, so the next call compares against the image now
            // shown.
            currentImage = weatherVal;
        }
        /// <summary>
        /// Appends a percent sign only when the value has none: "65" becomes "65%", and "65%" is
        /// unchanged.
        /// </summary>
        private string Updatehumiduty(string humidityVal)
        {
            var strVal = humidityVal;

            if (!strVal.Contains("%"))
                strVal += "%";

            return strVal;

        }
        /// <summary>
        /// Parses with the current culture and gives 0 on failure. The result is truncated toward
        /// zero, so "12.9" becomes 12 and force 2. Negative speeds fall under the first test and
        /// give 0. A speed of 62 returns 7, because the earlier range matches first. Every int
        /// falls in one of the ranges above the final return.
        /// </summary>
        private int GetForce(string windspeed)
        {
            var speed = Decimal.Zero;
            Decimal.TryParse(windspeed, out speed);
            var wholeSpeed = (int)speed;
            if (wholeSpeed < 2)
                return 0;
            if (wholeSpeed >= 2 && wholeSpeed <= 6)
                return 1;
            if (wholeSpeed >= 7 && wholeSpeed <= 12)
                return 2;
            if (wholeSpeed >= 13 && wholeSpeed <= 19)
                return 3;
            if (wholeSpeed >= 20 && wholeSpeed <= 30)
                return 4;
            if (wholeSpeed >= 31 && wholeSpeed <= 40)
                return 5;
            if (wholeSpeed >= 41 && wholeSpeed <= 51)
                return 6;
            if (wholeSpeed >= 52 && wholeSpeed <= 62)
                return 7;
            if (wholeSpeed >= 62 && wholeSpeed <= 75)
                return 8;
            if (wholeSpeed >= 76 && wholeSpeed <= 87)
                return 9;
            if (wholeSpeed >= 88 && wholeSpeed <= 103)
                return 10;
            if (wholeSpeed >= 104 && wholeSpeed <= 117)
                return 11;
            if (wholeSpeed >= 118)
                return 12;

            return 0;
        }
        /// <summary>
        /// The indicator runs only while the service call is awaited. After a Success, the page is
        /// built, the payload is cast to ForcastTO, and day 0 is shown. A CommError shows a
        /// connectivity alert in the page's language. Any other error leaves only the indicator's
        /// overlay on screen.
        /// </summary>
        private async void UpdateData()
        {
            loadingView.IsRunning = true;
            var result = await new WeatherServices().Get5DayForcast();

            loadingView.IsRunning = false;
            if (result.error == Error.Success)
            {
                // Must run before UpdateControls, because the labels and images it writes to are
                // created here. It also replaces Content with the full layout.
                InitPage();
                forecasts = (ForcastTO)result.payload;
                UpdateControls();
            }
            else if (result.error == Error.CommError)
            {
                if (bEnglish)
                {
                    await DisplayAlert("Alert", "Internet connectivity is required to perform operation", "OK");
                }
                else
                {
                    await DisplayAlert("Nota", "Konnettivita ta' l-internet meħtieġ biex titwettaq l-operazzjoni", "OK");
                }
            }


        }
        /// <summary>
        /// Conditions are matched exactly, except any condition containing "Thunderstorm", which
        /// becomes "storm" (for example, "Chance of Thunderstorm"). Anything unmatched falls back
        /// to "sunny".
        /// </summary>
        private string GetWeather(string condition)
        {
            var conditionImage = "";
            if (condition == "Clear")
            {
                conditionImage = "sunny";

            }
            else if (condition.Contains("Thunderstorm"))
            {
                conditionImage = "storm";
            }
            else if (condition == "Partly Cloudy")
            {
                conditionImage = "cloudy";
            }
            else if (condition == "Partly Clear")
            {
                conditionImage = "partlycloudy";
            }
            else if (condition == "Chance of Rain")
            {
                conditionImage = "rain";
            }
            else if (condition == "Mostly Clear")
            {
                conditionImage = "sunny";
            }
            else if (condition == "Mostly Cloudy")
            {
                conditionImage = "cloudy";
            }
            else if (condition == "Cloudy")
            {
                conditionImage = "verycloudy";
            }
            else if (condition == "Rain")
            {
                conditionImage = "rain";
            }
            else
            {
                conditionImage = "sunny";
            }
            return conditionImage;
        }

        /// <summary>
        /// Returning true consumes the back press, so the default back navigation does not run
        /// after the dashboard is shown.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((App)App.Current).ShowMainPage(PageType.Dashboard);
            return true;
        }
    }
}
