/*
 * Collects a name, phone number and description for the photo in the given record, optionally adds
 * a GPS position, and hands an email with the photo attached to the device's mail client. The
 * submit handler works in a fixed order. It ignores taps while busy, requires a description,
 * settles the location switch, and looks up the position. It then builds the body through
 * EmailTemplate, returns to the dashboard and sends. The activity indicator also serves as a busy
 * flag, so submit and cancel both ignore taps while it runs. Latitude and longitude stay 0
 * whenever no position is obtained.
 */
using System;
using System.Linq;

using Xamarin.Forms;

using System.IO;

using System.Net.Http;
using System.Net.Http.Headers;

using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Messaging;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace AgricultureApp
{
	public class RecordDetails : BasePage
	{

		/// <summary>
		/// Record passed in from the photo page; its media file path becomes the email attachment.
		/// </summary>
		FFRecord record;
		CustomButton submitButton;
		CustomButton exitButton;
        ExtendedEditor description;
        CustomEntry entryNameSurname, entryTelNo;
		/// <summary>
		/// Shown centred over the form during the position lookup; its IsRunning value is also the
		/// busy flag checked by both buttons.
		/// </summary>
		ActivityIndicator loadingView;

		public RecordDetails(FFRecord record)
		{
			Title = App.Title;
			this.record = record;

			description = new ExtendedEditor()
			{
				HeightRequest = 250,
			};

            entryNameSurname = new CustomEntry()
            {
                Text = "",
            };

            entryTelNo = new CustomEntry()
            {
                Text = "",
                Keyboard = Keyboard.Telephone

            };

            // Starts switched on, so by default a position is looked up and sent.
            CustomSwitch switcher = new CustomSwitch()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            switcher.IsToggled = true;

            submitButton = new CustomButton()
            {
                Text = bEnglish ? "SUBMIT DESCRIPTION BY EMAIL" : "ISSOTTOMETTI DESKRIZZJONI BL-IMEJL"
            };

            loadingView = new ActivityIndicator()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = false,
                Color = Color.Black
            };



            submitButton.Clicked += async (sender, e) =>
            {
				// Ignores repeated taps while a position lookup is in progress.
				if(loadingView.IsRunning)
					return;
                
				// These zeros are what gets sent when the switch stays off or every lookup fails.
				double lat = 0, lng = 0;

                // A null or empty description stops the submit before any location work begins.
                if (String.IsNullOrEmpty(description.Text))
                {
                    if (bEnglish)
                        await DisplayAlert("Alert", "Please provide a description", "OK");
                    else
                        await DisplayAlert("Nota", "Jekk jogħġbok ipprovdi deskrizzjoni", "OK"); 

                    return;
                }

				try
			    {

					// If the switch is on but geolocation is disabled, the submit stops. The hint
					// to enable GPS appears only when location permission is already granted;
					// otherwise the handler returns silently.
					if (switcher.IsToggled && !CrossGeolocator.Current.IsGeolocationEnabled)
					{
						if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location) == PermissionStatus.Granted)
						{
							if (bEnglish)
								await DisplayAlert("Info", "GPS location is disabled. Please enable GPS in the mobile settings.", "OK");
							else
								await DisplayAlert("Informazzjoni", "Lokazzjoni GPS mitfija. Jekk jogħġbok ixgħel il-GPS mis-settings tal-mobajl", "OK");
						}


						return;
					}

					// With the switch off, the user is asked once. Yes turns it on so the lookup
					// below runs; No leaves both coordinates at zero.
					if (!switcher.IsToggled)
					{
						if (bEnglish)
						{
							bool isSure = await DisplayAlert("Info", "Providing us with the GPS location will help us to categorize the specimen. Do you wish to send the GPS location?", "Yes", "No");

							if (isSure)
							{
								switcher.IsToggled = true;
							}
						}
						else
						{
							bool isSure = await DisplayAlert("Informazzjoni", "Jekk tagħtina il-lokazzjoni tal-GPS se tgħinna biex  jigi kkategorizzat l-ispeci. Tixtieq li tibgħat il-lokazzjoni tal-GPS?", "Yes", "No");

							if (isSure)
							{
								switcher.IsToggled = true;
							}

						}
					}

					if (switcher.IsToggled)
					{
                        // Location permission is requested only when it is not yet granted.
                        var locationStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

                        if ( locationStatus != PermissionStatus.Granted)
                        {
                            var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });

                            locationStatus = results[Permission.Location];
                        }


						loadingView.IsRunning = true;

						// Makes up to two attempts with a 10 second timeout each, so the wait is
						// at most about 20 seconds. A success breaks out of the loop, and a
						// failure is swallowed so the next attempt runs.
						for (int nCnt = 0; nCnt < 2; nCnt++)
						{
							try
							{
								var locator = CrossGeolocator.Current;
								locator.DesiredAccuracy = 1000;

								Position position = await locator.GetPositionAsync(new TimeSpan(0, 0, 10));

								lat = position.Latitude;
								lng = position.Longitude;

								break;
							}
							catch
							{

							}
						}

						// Turned off after the loop whether or not a position was found, which
						// re-enables both buttons.
						loadingView.IsRunning = false;
					}
                }
				catch
				{
					// Any failure outside the retry loop, such as from a permission call, falls
					// back to zero coordinates and the email is still sent.
					lat = 0;
					lng = 0;

				}

                // Copies the form fields and coordinates into the template input; with no
                // position, both coordinates are 0.
                TemplateValues values = new TemplateValues();
                values.namesurname = entryNameSurname.Text;
                values.telephoneno = entryTelNo.Text; 
                values.longitude = lng;
                values.latitiude = lat;
                values.description = description.Text;

                // The body text follows the same language setting as the page.
                string body = EmailTemplate.GetEmail(values, bEnglish);

                // On iOS a hint is shown first, because the mail client is chosen by the user
                // after this point.
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    if (bEnglish)
                        await DisplayAlert("Information", "Please select appropriate mail client to send description", "OK");
                    else
                        await DisplayAlert("Informazzjoni", "Jekk jogħġbok agħżel klijent  tal-imejl xieraq ħa tibgħat deskrizzjoni", "OK"); 
                }


                (Xamarin.Forms.Application.Current as App).ShowMainPage(PageType.Dashboard);

                // The email is composed after the app has returned to the dashboard. The subject
                // stays in English whatever the language setting. Each recipient is given on its own.
                var emailMessage = new EmailMessageBuilder()
                    .To("officer.one@agriculture.example")
                    .To("officer.two@agriculture.example")
                    .Subject("Extention Services Request")
                    .Body(body)
                    .WithAttachment(record.mediaFile.Path, "image/jpeg")
                    .Build();

                // Hands the built message to the platform email messenger after the dashboard is
                // shown.
                CrossMessaging.Current.EmailMessenger.SendEmail(emailMessage);
            };

            exitButton = new CustomButton()
            {
                Text = AppResources.Cancel.ToUpper()
            };

            // Cancel is ignored during a lookup; otherwise it pops back to the photo page without
            // awaiting the pop.
            exitButton.Clicked += (sender, e) =>
            {
                if (loadingView.IsRunning)
                    return;                    
                
                Navigation.PopAsync();
            };

            // The submit handler reads the description field only when it is tapped, so it reads
            // this editor, which is the one placed in the layout.
            description = new ExtendedEditor()
            {
                Text = "",
                HeightRequest = 100
            };

            // The label takes the star column and the switch the auto column, so the switch keeps
            // its natural width.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

            var label = new CustomLabel()
            {
                Text = bEnglish ? "USE CURRENT GPS LOCATION" : "UŻA L-LOKALIŻAZZJONI KURRENTI TAL-GPS",
                VerticalTextAlignment = TextAlignment.Center,
            };

            grid.Children.Add(label, 0, 0);

            grid.Children.Add(switcher, 1, 0);
            
            var stk = new StackLayout()
            {
                Padding = new Thickness(13, (IsIOS()) ? 30 : 20, 13, 10),
                Children = 
                {
                    new CustomLabel{ Text = bEnglish ? "NAME & SURNAME" : "ISEM U KUNJOM" },
                    entryNameSurname,
                    new CustomLabel{ Text = bEnglish ? "TELEPHONE NO." :  "NUMRU TAT-TELEFOWN"},
                    entryTelNo,                    
                    new CustomLabel{ Text = bEnglish ? "DESCRIPTION" : "DESKRIZZJONI" }, 
                    description,
                    grid, 
                    submitButton,
                    exitButton,
                }           
            };

            // Header rows are a 25 unit top gap, a star row holding the title and a 10 unit bottom
            // gap; the first column is a 5 unit left margin.
            var header = new Grid();
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });

            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var headerLabel = new Label()
            {
                Text = bEnglish ? "SUBMIT FORM" : "ISSOTTOMETTI L-FORMOLA",
                FontSize = App.HeadingSize,
                TextColor = Color.White,
            };

            header.Children.Add(headerLabel, 1, 1);

            header.BackgroundColor = App.headerColor;

            var grandStack = new StackLayout()
            {
                Children =
                {
                    header,
                    stk
                }
            };
                
			ScrollView scrollView = new ScrollView()
			{
                Content = grandStack
			};


			// The scroll view fills the page and the indicator is added after it, so the indicator
			// is drawn centred on top of the form.
			AbsoluteLayout masterAbsoluteLayout = new AbsoluteLayout();

			AbsoluteLayout.SetLayoutFlags(scrollView,
				 AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);

			AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			AbsoluteLayout.SetLayoutFlags(loadingView,
				 AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);

			AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// The proportional bounds 0, 0, 1, 1 with all flags make the scroll view take the
			// whole layout.
			masterAbsoluteLayout.Children.Add(scrollView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			masterAbsoluteLayout.Children.Add(loadingView);

			Content = masterAbsoluteLayout;


		}
	}
}
