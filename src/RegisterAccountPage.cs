/*
 * Creates a new account. The create button validates name, surname, email and password, checks
 * that the network is reachable, and sends the details to the registration service. On success the
 * local user record is added or overwritten, the credentials are saved in the platform store, and
 * App.UserInfo and App.secret are set. The main page then switches to the dashboard or, when
 * App.tmpOrderDetails is set, to the order-item page. Server rejections show the server's message
 * and details, other failures show a connection alert, and Cancel returns to the login page.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace AgricultureApp
{
	class RegisterAccountPage : BasePage
	{
		ActivityIndicator loadingView;
		CustomEntry entryName;
		CustomEntry entrySurname;
		CustomEntry entryEmail;
		CustomEntry entryPassword;
		CustomButton registerButton;
		CustomButton btnCancel;
		/// <summary>
		/// Platform credential store from DependencyService; it is given the email and password
		/// after a successful registration.
		/// </summary>
		ICredentialsService storeService;
		public RegisterAccountPage ()
		{
			Title = App.Title;

			var image = new Image
			{
				Aspect = Aspect.AspectFit
			};
			image.Source=ImageSource.FromFile("splashicon");

			storeService = DependencyService.Get<ICredentialsService>(); ;

			var cLabel = new CustomLabel
			{
				Text = bEnglish? "REGISTRATION DETAILS":"DETTALJI TA' REĠISTRAZZJONI",
				FontSize=App.HeadingSize,
				HorizontalTextAlignment = TextAlignment.Center,
			};

			registerButton = new CustomButton()
			{
				Text = bEnglish? "CREATE ACCOUNT":"OĦLOQ KONT",
			};

			// The handler reads entryName and the other fields, which are only created further
			// down in this constructor. This works because the handler runs on a click, after
			// construction has finished.
			registerButton.Clicked += async (sender, e) => {
				// Each failing check shows a bilingual alert, focuses its field and stops, so only
				// the first problem is reported.
				if (string.IsNullOrEmpty(entryName.Text))
				{
					if(bEnglish)
						await DisplayAlert("Alert", "Name cannot be empty", "OK");
					else
						await DisplayAlert("Nota", "Ipprovdi Isem", "OK");
					entryName.Focus();
					return;
				}

				if (string.IsNullOrEmpty(entrySurname.Text))
				{
					if(bEnglish)
						await DisplayAlert("Alert", "Surname cannot be empty", "OK");
					else
						await DisplayAlert("Nota", "Ipprovdi Kuljom", "OK");
					entrySurname.Focus();
					return;
				}

				if (string.IsNullOrEmpty(entryEmail.Text))
				{
					if(bEnglish)
						await DisplayAlert("Alert", "Email cannot be empty", "OK");
					else
						await DisplayAlert("Nota", "Ipprovdi Imejl", "OK");
					entryEmail.Focus();
					return;
				}

				if (entryPassword.Text.Length < 6) 
				{
					if(bEnglish)
						await DisplayAlert("Alert", "Password minimum length is six characters", "OK");
					else
						await DisplayAlert("Nota", "Il-Password trid tkun minimu ta'sitt karattri", "OK");
					entryPassword.Focus();
					return;
				}

				if (string.IsNullOrEmpty(entryPassword.Text))
				{
					if(bEnglish)
						await DisplayAlert("Alert", "Password cannot be empty", "OK");
					else
						await DisplayAlert("Nota", "Ipprovdi Password", "OK");
					entryPassword.Focus();
					return;
				}
				
				var r = Regex.Match(entryEmail.Text, @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
				if (!r.Success)
				{
					if(bEnglish)
						await DisplayAlert("Alert", "Email address is invalid", "OK");
					else
						await DisplayAlert("Nota", " Imejl mhux validu", "OK");
					entryEmail.Focus();
					return;
				}

				// The reachability check comes before the controls are disabled, so an offline
				// device just gets an alert and the form stays usable.
				if(DependencyService.Get<INetwork>().InternetConnectionStatus() == NetworkStatus.NotReachable)
				{
					if(bEnglish)
						await DisplayAlert("Connection Error", "Please make sure device is connected to the internet", "OK");
						else
						await DisplayAlert("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
					return;
				}

				EnableControls(false);
				loadingView.IsRunning = true;

				var input = new RegisterTO ();
				input.email = entryEmail.Text;
				input.password = entryPassword.Text;
				input.name = entryName.Text;
				input.surname = entrySurname.Text;

				var request = await new UserServices().Register(input);
				// The spinner stops as soon as the server answers, before the local record is
				// written.
				loadingView.IsRunning = false;

				if (request.error == Error.Success) {
                    bool bError = false;
                    try {
                        // Reuses the record GetUser returns when one exists, overwriting its name
                        // and email, and adds a new record otherwise. In both cases KeepLoggedOut
                        // is cleared and the credentials are saved.
                        User user=App.Db.GetUser();

                        if (user == null) {
							user=new User();
							user.Email = entryEmail.Text;
							user.Name = entryName.Text;
							user.Surname = entrySurname.Text;
                            user.KeepLoggedOut=false;
                            App.Db.AddUser(user);
							storeService.SaveCredentials(user.Email,  entryPassword.Text);
						} else {
							user.Email = entryEmail.Text;
							user.Name = entryName.Text;
							user.Surname = entrySurname.Text;
                            user.KeepLoggedOut=false;
                            App.Db.UpdateUser(user);
							storeService.SaveCredentials(user.Email,  entryPassword.Text);
						}

						App.UserInfo = user;
						// App.secret keeps the password in memory for later re-authentication,
						// such as the login ChangePasswordPage performs before changing the
						// password.
						App.secret=entryPassword.Text;

						var app = (App)App.Current;
                        // A pending order in App.tmpOrderDetails sends the user on to the
                        // order-item page instead of the dashboard.
                        if(App.tmpOrderDetails==null)
						    app.ShowMainPage(PageType.Dashboard);
                        else
                            app.ShowMainPage(PageType.OrderItem);
						
                    } catch {
                        // Any exception while saving locally or switching pages is only flagged
                        // here; the alert is awaited after the try block.
                        bError=true;
                    }

                    if(bError) {
                        if(bEnglish)
                            await DisplayAlert("Alert", "Failed to add user", "OK");
                        else
                            await DisplayAlert("Nota", "Kont mhux ikkrejat", "OK");
                    }
				} else {
					// Error.Failed carries a FailedResponseTO from the server, and its Msg and
					// Details become the alert's title and text. Any other error is treated as a
					// connection problem.
					if (request.error == Error.Failed) {
						var response=(FailedResponseTO)request.payload;
						await DisplayAlert(response.Msg, response.Details, "OK");
					} else {
						if(bEnglish)
							await DisplayAlert("Connection Error","Failed to connect to server","OK");
						else
							await DisplayAlert("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
					}
				}

				// Runs after success, server rejection and connection failure alike, so the form
				// becomes usable again, even after navigation.
				EnableControls(true);
			};

			btnCancel = new CustomButton()
			{
				Text = bEnglish? "CANCEL":"IKKANĊELLA",
			};
			btnCancel.VerticalOptions = LayoutOptions.FillAndExpand;

			// Goes to the login page by replacing the main page rather than popping this one.
			btnCancel.Clicked += (sender, e) => {
				((App)App.Current).ShowMainPage(PageType.Login);
			};

			entryName=new CustomEntry()
			{
				Placeholder = bEnglish? "Name":"Isem",
				Text = "",
				MaxLength = 255,
			};

			entrySurname=new CustomEntry()
			{
				Placeholder = bEnglish? "Surname":"Kuljom",
				Text = "",
				MaxLength = 255,
			};
			
			entryEmail=new CustomEntry()
			{
				Placeholder = bEnglish? "Email":"Imejl",
				Text = "",
				MaxLength = 255,
				Keyboard= Keyboard.Email,
			};

			entryPassword=new CustomEntry()
			{
				Placeholder = "Password",
				Text = "",
				MaxLength = 15,
				IsPassword=true,
			};

			loadingView = new ActivityIndicator {
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				IsRunning = false,
			};

			var topStack=new StackLayout()
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children =
				{
					image,
					cLabel 
				}
			};

			var btnStack=new StackLayout()
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children =
				{
					registerButton,
					btnCancel
				}
			};

			var entryStack = new StackLayout()
			{		
				Children =
				{
					topStack,
					entryName,
					entrySurname,
					entryEmail,
					entryPassword,
					btnStack
				}
			};

			image.Source=ImageSource.FromFile("splashicon");

			var bodyLayout=new AbsoluteLayout()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};

			AbsoluteLayout.SetLayoutFlags (loadingView, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds (loadingView, new Rectangle (0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			bodyLayout.Children.Add (entryStack, new Rectangle (0, 0, 1, 1), AbsoluteLayoutFlags.All);
			bodyLayout.Children.Add (loadingView);

			// The scroll view holds the whole form, and its top padding is 30 on iOS and 20
			// elsewhere.
			Content = new ScrollView {
				Padding = new Thickness(10, IsIOS()?30:20, 10, 10),
				Content = bodyLayout
			};
		}

		/// <summary>
		/// Toggles all four entries and both buttons together, so nothing can be edited or pressed
		/// while the request is in flight.
		/// </summary>
		public void EnableControls(bool bEnable)
		{
			btnCancel.IsEnabled = bEnable;
			registerButton.IsEnabled = bEnable;
			entryName.IsEnabled = bEnable;
			entrySurname.IsEnabled = bEnable;
			entryEmail.IsEnabled = bEnable;
			entryPassword.IsEnabled = bEnable;
		}
	}
}
