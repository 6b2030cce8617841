/*
 * Collects an email address, checks it locally and asks the server to send password-reset
 * instructions. The reset button's handler runs the whole flow. It first runs an empty check and a
 * pattern check, each with an alert. It then disables the button, spins the indicator and calls
 * ResetPassword with the address and a language code. Success shows an information alert and moves
 * to the login page; failure shows an error alert and stays. Texts, alerts and the language code
 * all follow bEnglish.
 */
using System;
using Plugin.Connectivity;
using Xamarin.Forms;
using AgricultureApp.Services;

namespace AgricultureApp
{

    public class ResetPasswordPage : BasePage
    {
        private ActivityIndicator loadingView;
        private CustomEntry entryEmail;
        private CustomButton resetButton;

        public ResetPasswordPage()
        {
            this.Title = App.Title;


    
            resetButton = new CustomButton
            {
                Text = bEnglish ? "RESET" : "IRRESETJA",

            };


            entryEmail = new CustomEntry
            {
                Placeholder = bEnglish ? "Email" : "Imejl",
                Text = "",
                MaxLength = 255,
                Keyboard = Keyboard.Email,

            };

            resetButton.Clicked += async (sender, e) =>
            {
               


                // The empty check comes first so the regex never sees a null text. On failure,
                // focus returns to the field and no request is sent.
                if (string.IsNullOrEmpty(entryEmail.Text))
                {
                    if (bEnglish)
                        await DisplayAlert("Alert", "Email cannot be empty", "OK");
                    else
                        await DisplayAlert("Nota", "Ipprovdi Imejl", "OK");

                    entryEmail.Focus();
                    return;
                }

                var match = System.Text.RegularExpressions.Regex.Match(entryEmail.Text, @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
                if (!match.Success)
                {
                    if (bEnglish)
                        await DisplayAlert("Alert", "Email address is invalid", "OK");
                    else
                        await DisplayAlert("Nota", " Imejl mhux validu", "OK");
                    entryEmail.Focus();
                    return;
                }

                // Disabling the button during the await stops a second tap from sending another
                // request.
                EnableControls(false);
                this.loadingView.IsRunning = true;

                ResetPasswordTO to = new ResetPasswordTO();
                to.email = entryEmail.Text;
                // The server receives en or mt, matching the language of the texts on this page.
                to.lang = bEnglish ? "en" : "mt";
                Request req = await new UserServices().ResetPassword(to);
                if (req.error == Error.Success)
                {
                    if (bEnglish)
                        await DisplayAlert("Information", "You will receive an email with the instructions to change the password", "OK");
                    else
                        await DisplayAlert("Informazzjoni", "Inti ser tirċievi email bl-istruzzjonijiet biex tibdel il-password", "OK");
                    ((App)Application.Current).ShowMainPage(PageType.Login);

                }
                else
                {
                    if (bEnglish)
                        await DisplayAlert("Connection Error", "Failed to request password.", "OK");
                    else

                        await DisplayAlert("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
                }

                // Reached after both outcomes, so the button is re-enabled even after a success
                // has already switched to the login page.
                this.loadingView.IsRunning = false;
                EnableControls(true);

            };


            StackLayout fieldsStackLayout = new StackLayout()
            {
                Padding = new Thickness(10, IsIOS() ? 30 : 20, 10, 10),
                Children =
                {
                    entryEmail,
                    resetButton
                }
            };

            loadingView = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, IsRunning = false };

            // A 25-unit top row and a 10-unit left column act as margins. The title sits in the
            // star-sized cell at column 1, row 1, above a 10-unit bottom row.
            var grid = new Grid
            {
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength (25) },
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength (10) },
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength (10) },
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
                },
            };
            grid.Children.Add(new CustomLabel
            {
                Text = bEnglish ? "RESET PASSWORD" : "IRRESETJA IL-PASSWORD",
                FontSize = App.HeadingSize,
                TextColor = Color.White
            }, 1, 1);
          
            grid.BackgroundColor = App.headerColor;

            StackLayout mainLayout = new StackLayout()
            {
                Children =
                {
                     grid,
                    fieldsStackLayout
                }
            };


            AbsoluteLayout overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(this.loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(this.loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


            overlay.HorizontalOptions = LayoutOptions.FillAndExpand;
            overlay.Children.Add(mainLayout, new Rectangle(0f, 0f, 1, 1), AbsoluteLayoutFlags.All);
            overlay.Children.Add(loadingView);
            this.Content = overlay;

        }

        /// <summary>
        /// Toggles only the reset button; the email entry stays editable during a request.
        /// </summary>
        public void EnableControls(Boolean bEnable)
        {
           
            resetButton.IsEnabled = bEnable;
        
        }



      
        /// <summary>
        /// Returning true consumes the hardware back press, so the default pop does not happen and
        /// the dashboard is shown instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((App)Application.Current).ShowMainPage(PageType.Dashboard);
            return true;
        }

    }
}
