/*
 * Signs a user in, either by e-mail and password or through the Facebook OAuth provider, then
 * records the result locally and moves the app on. Both paths end the same way: the single local
 * User row is added or updated, credentials go to the platform credentials service, and
 * App.UserInfo and App.secret are set. ShowMainPage then opens either the pending order item or
 * the dashboard. The e-mail path checks input and network before calling UserServices.Auth and
 * disables the form while it waits.
 */
using Xamarin.Forms;
using System.Text.RegularExpressions;
using System;
using AgricultureApp.Services;

using Xamarin.Forms.OAuth;

namespace AgricultureApp
{
    public class LoginPage : BasePage
    {
        CustomEntry username, password;
        ActivityIndicator loadingView;

        StackLayout content;
        AbsoluteLayout overlay;

        CustomButton loginBtn, registerBtn;

        ICredentialsService storeService;
        Button facebookLoginBtn;
        public LoginPage()
        {

            Title = App.Title;
            Image logo = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("splashicon")
            };

            loginBtn = new CustomButton { Text = bEnglish ? "LOGIN" : "ILLOGJA" };
            storeService = DependencyService.Get<ICredentialsService>();

            CustomLabel lblDescription = new CustomLabel { Text = AppResources.LoginDetails, HorizontalTextAlignment = TextAlignment.Center, FontSize = App.HeadingSize };

            loginBtn.Clicked += async (sender, e) =>
            {

                // The checks run in order: empty fields, address format, then connectivity, so no
                // request is sent until all three pass.
                if (string.IsNullOrEmpty(username.Text) || string.IsNullOrEmpty(password.Text))
                {
                    await DisplayAlert(AppResources.Error, AppResources.EmailRequired, "OK");
                    return;
                }

                if (!Regex.Match(username.Text, @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$").Success)
                {
                    await DisplayAlert(AppResources.Error, AppResources.EmailNotValid, "OK");
                    username.Focus();
                    return;
                }

                var network = DependencyService.Get<INetwork>();
                if (network.InternetConnectionStatus() == NetworkStatus.NotReachable)
                {
                    await DisplayAlert(AppResources.Error, "Please make sure device is connected to the internet", "OK");
                    return;
                }

                // The controls stay disabled during the request so the button cannot start a
                // second login; they are enabled again only on the failure paths below.
                EnableControls(false);
                loadingView.IsRunning = true;

                var task = new UserServices().Auth(new AuthTO()
                {
                    email = username.Text,
                    password = password.Text
                });

                var obj = await task;

                loadingView.IsRunning = false;
                if (obj.error == Error.Success)
                {
					
					// Awaiting the finished task again returns the same result, so this check sees
					// the same error as the one above.
					obj = await task;

					if (obj.error == Error.Success)
					{
						// Only one User row is kept: the stored one is updated, or a new one is
						// added on first login.
						User login = App.Db.GetUser();

						if (login == null)
						{
							login = new User();
							login.Email = username.Text;
							login.KeepLoggedOut = false;
							App.Db.AddUser(login);
							storeService.SaveCredentials(login.Email, password.Text);
						}
						else
						{
							login.Email = username.Text;
							login.KeepLoggedOut = false;
							App.Db.UpdateUser(login);
							storeService.SaveCredentials(login.Email, password.Text);
						}

						App.UserInfo = login;
						App.secret = password.Text;
						App current = (App)App.Current;
                        // If an order item is pending, the app opens it instead of the dashboard,
                        // and ShowMainPage then clears it.
                        if (App.tmpOrderDetails == null)
                        {
                            current.ShowMainPage(PageType.Dashboard);
                        }
                        else
                        {
                            current.ShowMainPage(PageType.OrderItem);
                        }
                        // Returns without enabling the controls again, because MainPage has
                        // already been replaced.
                        return;
					}
					else
					{
						await DisplayAlert(AppResources.Error, AppResources.LoginDetailsNotValid, "OK");
					}
	
                }
                else
                {
                    await DisplayAlert(AppResources.Error, AppResources.LoginDetailsNotValid, "OK");
                }
                EnableControls(true);

            };

            registerBtn = new CustomButton
            {
                Text = bEnglish ? "CREATE ACCOUNT": "OĦLOQ KONT"
            };
            registerBtn.VerticalOptions = LayoutOptions.FillAndExpand;
            // Replaces the whole main page rather than pushing onto this page's navigation stack.
            registerBtn.Clicked += (sender, e) =>
            {

                App current = (App)App.Current;
                current.ShowMainPage(PageType.Register);

            };

            facebookLoginBtn = new Button
            {
                Text = bEnglish ? "Social Media Login" : "Illogja bis-Social Media"
            };
            facebookLoginBtn.TextColor = Color.White;
            facebookLoginBtn.BackgroundColor = Color.FromRgb(58, 89, 152);

            username = new CustomEntry
            {
                Placeholder = bEnglish ? "Email" : "Imejl",
                Text = "",
                Keyboard = Keyboard.Email
            };

            password = new CustomEntry
            {
                Placeholder = "Password",
                Text = "",
                Keyboard = Keyboard.Default,
                IsPassword = true,
            };

            // Centered over the form at proportional position 0.5, 0.5 with automatic size; it
            // draws on top because it is added to the overlay after the content.
            loadingView = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, IsRunning = false };

            overlay = new AbsoluteLayout();

            StackLayout stackHeader = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(10, 10, 20, 10),
                Children = { logo, lblDescription }
            };

            content = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(20, 10, 20, 10),
                Children =
                {
                    stackHeader,
                    new Label{Text = ""},
                    username,
                    new Label{Text = ""},
                    password,
                    loginBtn,
                    registerBtn,
                    facebookLoginBtn
                }
            };

            facebookLoginBtn.Clicked += async (sender, e) => 
            {
				HandleResult(await OAuthAuthenticator.Authenticate(null));
            };

            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            overlay.HorizontalOptions = LayoutOptions.FillAndExpand;
            // The All flag makes the 0,0,1,1 rectangle proportional, so the form fills the whole
            // overlay.
            overlay.Children.Add(content, new Rectangle(0d, 0d, 1d, 1d), AbsoluteLayoutFlags.All);
            overlay.Children.Add(loadingView);

            ScrollView sv = new ScrollView
            {
                Content = overlay
            };

            Content = sv;
        }

        /// <summary>
        /// Does its work through Device.BeginInvokeOnMainThread so that alerts and page changes
        /// happen on the UI thread. On success, the provider's account id and access token go to
        /// UserServices.SocialAuth, and the secret in the reply, not a password, is stored and kept
        /// as App.secret. Every failure shows an alert and returns to the dashboard.
        /// </summary>
        private void HandleResult(AuthenticatonResult result)
        {
            if (result.Success)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var obj = await new UserServices().SocialAuth(new SocialAuthTO()
                    {
                        id = result.Account.Id,
                        authtoken = result.Account.AccessToken.Token
                    });

                    if (obj.error == Error.Success)
                    {
                        // The payload is cast to AuthResponseTO; its Email and Secret fill the
                        // local user and the stored credentials.
                        var login = (AuthResponseTO)obj.payload;
                        var user = App.Db.GetUser() ?? new User();
                        user.Email = login.Email;
                        // Keeps one local User row, as the e-mail login does: a stored one is
                        // updated, else one is added.
                        if (user.Id == 0)
                            App.Db.AddUser(user);
                        else
                            App.Db.UpdateUser(user);
                        storeService.SaveCredentials(user.Email, login.Secret);
                        App.secret = login.Secret;
                        App.UserInfo = user;
                        
						App current = (App)App.Current;
                        if (App.tmpOrderDetails == null)
                        {
                            current.ShowMainPage(PageType.Dashboard);
                        }
                        else
                        {
                            current.ShowMainPage(PageType.OrderItem);
                        }
						

                    }
                    else
                    {
                        await DisplayAlert(AppResources.Error, "Failed to authenticate, Please make sure you have a master email bound to the facebook account", "OK");

						App current = (App)App.Current;
						current.ShowMainPage(PageType.Dashboard);
                    }

                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(AppResources.Error, "Failed to authenticate", "OK");
					App current = (App)App.Current;
					current.ShowMainPage(PageType.Dashboard);
                });
            }
        }


        /// <summary>
        /// Switches all five inputs on or off together; the spinner is controlled separately.
        /// </summary>
        void EnableControls(bool bEnable) {
            loginBtn.IsEnabled = bEnable;
            registerBtn.IsEnabled = bEnable;
            username.IsEnabled = bEnable;
            password.IsEnabled = bEnable;
            facebookLoginBtn.IsEnabled = bEnable;
        }
    }
}
