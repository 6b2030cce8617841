/*
 * Builds a read-only detail screen for one ItemTO. The screen shows an image, the title, the
 * description, the price and deposit when enabled, the stock, and order and back buttons, all
 * under a coloured header inside a ScrollView. bEnglish picks between each entry's plain and
 * Mt-suffixed text. Ordering either pushes AmountPage or, when no user is logged in, keeps the
 * entry in App.tmpOrderDetails and switches to the login page.
 */
using System;

using Xamarin.Forms;
using FFImageLoading.Forms;
using AgricultureApp.Controls;

namespace AgricultureApp
{
	public class ItemDetailPage:BasePage
	{
		/// <summary>
		/// fullqualified means entry.Photo already holds an absolute address; otherwise it is
		/// appended to App.BACKENDADDR. fromLogin changes only what the back button does.
		/// </summary>
		public ItemDetailPage (ItemTO entry, bool fullqualified = false, bool fromLogin = false)
		{

			// Two image views get the same source, but only one is added to the layout, chosen by
			// platform further down. The cached one keeps downloads for an hour, retries twice 250
			// ms apart and scales the bitmap to the 200-unit view.
			var image = new CachedImage {
				HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HeightRequest = 200,
			CacheDuration = System.TimeSpan.FromHours(1),
			DownsampleToViewSize = true,
			RetryCount = 2,
			RetryDelay = 250,
			BitmapOptimizations = true

			};
			var iosImage = new Image {HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HeightRequest = 200};

			// new Uri throws unless the final string is an absolute URI, so a relative Photo
			// passed with fullqualified set fails here, before the page has any content.
			if (fullqualified)
			{
				image.Source = ImageSource.FromUri (new Uri (entry.Photo));
				iosImage.Source = ImageSource.FromUri (new Uri (entry.Photo));
			}
			else
			{
				image.Source = ImageSource.FromUri (new Uri (App.BACKENDADDR + entry.Photo));
				iosImage.Source = ImageSource.FromUri (new Uri (App.BACKENDADDR + entry.Photo));
			}
			Title = App.Title;

			var titlelbl = new CustomLabel {
				Text =bEnglish? "TITLE":"TITOLU",
				FontAttributes = FontAttributes.Bold
			};

			var titlevalue = new CustomLabel {
				LineBreakMode = LineBreakMode.WordWrap,
				Text = bEnglish ? entry.Title : entry.TitleMt
			};

			var desclbl = new CustomLabel {
				Text =bEnglish? "DESCRIPTION":"DESKRIZZJONI",
				FontAttributes = FontAttributes.Bold
			};

			var descvalue = new CustomLabel {
				LineBreakMode = LineBreakMode.WordWrap,
				Text = bEnglish ? entry.Descrption : entry.DescriptionMt
			};

			var pricelbl = new CustomLabel {
				Text = AppResources.Price,
				FontAttributes = FontAttributes.Bold

			};
			// Amounts use the current culture's ToString followed by a euro suffix, e.g. a Price
			// of 2.5 becomes "2.5 €" where the decimal separator is a dot.
			var pricevalue = new CustomLabel {
				LineBreakMode = LineBreakMode.WordWrap,
				Text = entry.Price.ToString () +" €"
			};

			var Depositlbl = new CustomLabel {
				Text = AppResources.DepositTitle,
				FontAttributes = FontAttributes.Bold

			};
			var Depositvalue = new CustomLabel {
				LineBreakMode = LineBreakMode.WordWrap,
				Text = entry.Deposit.ToString () +" €"
			};

			var amountlelbl = new CustomLabel {
				Text = AppResources.AmountAvailable  ,
				FontAttributes = FontAttributes.Bold

			};
			// Zero stock shows the out-of-stock text in red instead of the number. The order
			// button below needs AmountLeft > 0 to be visible, so it is hidden in the same case.
			var amountvalue = new CustomLabel {
				LineBreakMode = LineBreakMode.WordWrap,
                TextColor = entry.AmountLeft == 0 ? Color.Red : App.TextColor,
				Text = entry.AmountLeft == 0 ? AppResources.OutOfStock : entry.AmountLeft.ToString ()
			};

            var placeorder = new CustomButton
            {
                Text = bEnglish ? "ORDER" : "ORDNA",IsVisible = entry.AmountLeft > 0
			};

			var btnback = new CustomButton {Text = AppResources.GoBack.ToUpper()};

			// With no App.UserInfo the user is asked to register. Yes stores the entry in
			// App.tmpOrderDetails before the main page is swapped for login; No leaves this page
			// as it is.
			placeorder.Clicked += async (object sender, EventArgs e) => 
			{
				if (App.UserInfo == null)
				{
					if (await DisplayAlert (AppResources.Information, AppResources.RegistrationRequired, AppResources.Yes, AppResources.No))
					{
						App.tmpOrderDetails = entry;
						((App)Application.Current).ShowMainPage (PageType.Login);
					}
				}
				else
					await Navigation.PushAsync (new AmountPage (entry), false);
			};
			// When fromLogin is set, back replaces the main page with the dashboard instead of
			// popping this page off the navigation stack.
			btnback.Clicked += async (object sender, EventArgs e) => 
			{
				
                if (fromLogin)
                {
                    ((App)Application.Current).ShowMainPage(PageType.Dashboard);
                }
                else
                {
                    await Navigation.PopAsync();
                }
			};

			var stack = new StackLayout {Padding = new Thickness (15,20,15,10), Spacing = 5};


            // iOS gets the plain Image, and every other platform gets the cached one.
            if (Xamarin.Forms.Device.RuntimePlatform.Equals("iOS"))
				stack.Children.Add (iosImage);
			else
				stack.Children.Add (image);

			stack.Children.Add (titlelbl);
			stack.Children.Add (titlevalue);
			stack.Children.Add (desclbl);
			stack.Children.Add (descvalue);
			// Deposit rows appear only when prices are shown and Deposit is above zero.
			if (entry.ShowPrices)
			{
				stack.Children.Add (pricelbl);
				stack.Children.Add (pricevalue);
				if (entry.Deposit > 0)
				{
					stack.Children.Add (Depositlbl);
					stack.Children.Add (Depositvalue);
				}
			}
			stack.Children.Add (amountlelbl);
			stack.Children.Add (amountvalue);
			stack.Children.Add (new BoxView{ HeightRequest = 5});
			stack.Children.Add (placeorder);

			stack.Children.Add (btnback);

			// Header grid: the 10-unit rows above and below and the 10-unit left column act as
			// margins around the title in cell (1,1). The star row and column take the remaining
			// space.
			Grid headergrd = new Grid();
			headergrd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
			headergrd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			headergrd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
			headergrd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
			headergrd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			Label lblheader = new Label { Text = bEnglish ? "ITEM DETAILS" : "DETTALJI TAL-OĠĠETT", FontSize = App.HeadingSize, TextColor = Color.White };
			headergrd.Children.Add(lblheader, 1, 1);
			headergrd.BackgroundColor = App.headerColor;
            
            StackLayout headerstack=new StackLayout();
			headerstack.Children.Add(headergrd);
			headerstack.Children.Add(stack);


            // Header and body scroll together, so a long description pushes the buttons further
            // down the page.
            ScrollView sv = new ScrollView
            {
                Content = headerstack
            };


            Content = sv;





		}
    }
}
