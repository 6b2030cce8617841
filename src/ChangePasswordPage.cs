/*
 * Changes the signed-in user's password. On the button click two masked entries are validated. The
 * app then authenticates again with the stored email and App.secret to get a token, and sends the
 * new password with that token. On success the stored credentials, App.secret and App.UserInfo are
 * refreshed and the dashboard is shown; on failure an alert is shown and the button is re-enabled.
 * Texts switch between English and Maltese through bEnglish, and the hardware back button leads to
 * the dashboard.
 */
using System;
using Xamarin.Forms;

namespace AgricultureApp
{
	public class ChangePasswordPage: BasePage
	{
		ActivityIndicator loadingView;
		CustomEntry entryPassword;
		CustomEntry entryConfirmPassword;
		CustomButton changeButton;
		/// <summary>
		/// Platform credential store resolved through DependencyService; it receives the new
		/// email/password pair after a successful change.
		/// </summary>
		ICredentialsService storeService;
		public ChangePasswordPage()
		{
			Title = App.Title;

			storeService = DependencyService.Get<ICredentialsService>(); ;

			changeButton = new CustomButton()
			{
				Text = bEnglish? "CHANGE PASSWORD":"BIDDEL IL-PASSWORD",
			};

			entryConfirmPassword=new CustomEntry()
			{
				Placeholder = bEnglish? "Confirm Password":"Erga' daħħal l-Password",
				Text = "",
				MaxLength = 15,
				IsPassword=true,
			};

			entryPassword=new CustomEntry()
			{
				Placeholder = "Password",
				Text = "",
				MaxLength = 15,
				IsPassword=true,
			};

			changeButton.Clicked += async (sender, e) => {
				// Checks run in this order: length, empty, empty confirmation, mismatch. The first
				// failing check shows its alert, focuses the offending entry and stops the
				// handler.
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

				if (string.IsNullOrEmpty(entryConfirmPassword.Text))
				{
					if(bEnglish)
						await DisplayAlert("Alert", "Password confirmation cannot be empty", "OK");
					else
						await DisplayAlert("Nota", "Ipprovdi Password", "OK");
					entryConfirmPassword.Focus();
					return;
				}

				if (entryConfirmPassword.Text != entryPassword.Text)
				{
					if(bEnglish)
						await DisplayAlert("Alert", "Passwords do not match", "OK");
					else
						await DisplayAlert("Nota", "L-Passwords ma jaqblux", "OK");
					entryConfirmPassword.Focus();
					return;
				}

				// Only the button is disabled while the requests run, which prevents a second
				// submission; the entries stay editable.
				EnableControls(false);
				loadingView.IsRunning = true;

				var input = new UpdatePasswordTO ();
				input.password = entryPassword.Text;

				// The change call needs a token, so a login with the current stored password comes
				// first.
				var request=await new UserServices().Auth(new AuthTO 
				{
					email = App.UserInfo.Email, 
					password = App.secret
				});
				AuthResponseTO auth=null;
				
				// If the login fails, request still holds that failure, so the check below goes to
				// the error alert without calling ChangePassword.
				if(request.error == Error.Success)
				{
					auth=(AuthResponseTO)request.payload;
					request = await new UserServices().ChangePassword(auth.Token, input);
				}

				if (request.error ==Error.Success) {
					User user = App.Db.GetUser ();
					// Old credentials are deleted before the new pair is saved. App.secret is
					// updated so the next re-authentication uses the new password.
					storeService.DeleteCredentials();
					storeService.SaveCredentials (user.Email, entryPassword.Text);
					App.secret=entryPassword.Text;

					App.Db.UpdateUser (user);
					App.UserInfo = user;

					if (bEnglish)
						await DisplayAlert ("Information", "Password changed", "OK");
					else
						await DisplayAlert ("Informazzjoni", "Il-password inbidlet", "OK");

					var app = (App)App.Current;
					app.ShowMainPage(PageType.Dashboard);
				} else {
					if (bEnglish)
						await DisplayAlert ("Connection Error", "Failed to change password.", "OK");
					else
						await DisplayAlert ("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
				}

				// Reached on both branches, so the spinner stops and the button comes back even
				// after the switch to the dashboard.
				loadingView.IsRunning = false;
				EnableControls(true);
			};

			var entryStack = new StackLayout()
			{		
				Padding = new Thickness(10, IsIOS()?30:20, 10, 10),
				Children =
				{
					entryPassword,
					entryConfirmPassword,
					changeButton
				}
			};

			loadingView = new ActivityIndicator {
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				IsRunning = false,
			};

			// Header band. It has a 25-unit top row, an auto-height row holding the title and a
			// 10-unit bottom row. A 10-unit left column serves as an indent, and the title goes in
			// column 1, row 1.
			var labelRow=new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(25) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
					new RowDefinition { Height = new GridLength(10) }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(10) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
				}
			};

			var headerLabel=new CustomLabel
			{
				Text=bEnglish? "CHANGE PASSWORD":"BIDDEL IL-PASSWORD",
				FontSize=Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor=Color.White
			};

			labelRow.Children.Add(headerLabel, 1, 1);

			labelRow.BackgroundColor=App.headerColor;

			var topStack=new StackLayout()
			{
				Children =
				{
					labelRow,
					entryStack
				}
			};

			var bodyLayout=new AbsoluteLayout()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};

			AbsoluteLayout.SetLayoutFlags (loadingView, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds (loadingView, new Rectangle (0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// The form fills the whole absolute layout, and the spinner is centred over it.
			bodyLayout.Children.Add (topStack, new Rectangle (0, 0, 1, 1), AbsoluteLayoutFlags.All);
			bodyLayout.Children.Add(loadingView);

			Content = bodyLayout;
		}

		public void EnableControls(bool bEnable)
		{
			changeButton.IsEnabled = bEnable;
		}

		/// <summary>
		/// Returning true consumes the back press, so instead of popping the page the main page is
		/// replaced with the dashboard.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			var app = (App)App.Current;
			app.ShowMainPage(PageType.Dashboard);
			return true;
		}
	}
}
