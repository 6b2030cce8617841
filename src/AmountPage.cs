/*
 * Lets the user pick a quantity of one item and either add it to the shopping cart or, when opened
 * from the cart, update or delete the existing cart entry. The quantity sits in a read-only
 * numeric entry driven by a stepper. A TextChanged handler keeps that text between 1 and
 * item.AmountLeft. Each button handler parses the text and writes through App.Db, then pops the
 * page or switches the main page to the dashboard.
 */
using System;
using Xamarin.Forms;

namespace AgricultureApp
{
	public class AmountPage : BasePage
	{
		ActivityIndicator loadingView;

		public AmountPage (ItemTO item, bool bFromCart = false)
		{
			Title = AppResources.Addtoshoppingbusket;

			var entry=new CustomEntry();
			// Typing is blocked, so the text changes only from the initial value and the stepper.
			entry.InputTransparent=true;
			entry.Keyboard = Keyboard.Numeric;
			if (bFromCart) 
				entry.Text = item.Amount.ToString ();
			else
				entry.Text = "1";

			loadingView = new ActivityIndicator {
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				IsRunning = false,
			};

			// Clamps the text. Unparsable or non-positive text becomes "1", and anything above
			// AmountLeft is cut down to it: with AmountLeft 5, the text "7" becomes "5". Setting
			// Text here raises this handler again, but the new value is already in range, so it
			// stops there.
			entry.TextChanged += (sender, e) => {
				int value=0;
				int.TryParse(e.NewTextValue, out value);

				if(value<=0)
				{
					entry.Text = "1";
					return;
				}

				if(value>item.AmountLeft)
					entry.Text = item.AmountLeft.ToString();
			};

			var btnAdd=new CustomButton()
			{
				Text = AppResources.Addtoshoppingbusket.ToUpper(),
			};

			var btnModify=new CustomButton()
			{
				Text = AppResources.Update.ToUpper(),
			};

			var btnDelete=new CustomButton()
			{
				Text = AppResources.DeleteOrder.ToUpper(),
			};

			var btnCancel=new CustomButton()
			{
				Text = AppResources.GoBack.ToUpper(),
			};

			btnCancel.Clicked += (sender, e) => {
                Navigation.PopAsync();
			};

			btnModify.Clicked += (sender, e) => {
				int value=0;
				int.TryParse(entry.Text, out value);

				item.Amount=value;

				// Looks up the cart row by the item's id and stores the new amount there as well
				// as on the passed item.
				ShoppingChartItem cart=App.Db.GetShoppingItems(item.Id);
				cart.Amount=value;

				App.Db.UpdateShoppingItem(cart);
                Navigation.PopAsync();
			};

			btnDelete.Clicked += (sender, e) => {
				ShoppingChartItem cart=App.Db.GetShoppingItems(item.Id);
				App.Db.DeleteShoppingItem(cart);

				// When the deletion empties the cart, the dashboard replaces the main page and the
				// pop below is skipped.
				if(App.Db.ListShoppingItems().Count==0)
				{
					var app = (App)App.Current;
					app.ShowMainPage(PageType.Dashboard);
					return;
				}

                Navigation.PopAsync();
			};

			btnAdd.Clicked += (sender, e) => {
				int value=0;
				int.TryParse(entry.Text, out value);

				// Copies the item's display, price and deposit fields into a new cart row, so the
				// cart can be shown from that row alone.
				App.Db.AddShoppingItem(new ShoppingChartItem 
					{ 
						ItemID = item.Id,
						Amount = value, AmountLeft = item.AmountLeft,
						Description = item.Descrption, DescriptionMT=item.DescriptionMt,
						Item = item.Title, ItemMT=item.TitleMt,
						Thumbnail = item.Thumbnail, 
						Price = item.Price,
						Photo = item.Photo,
						DepositRequired=item.Depositrequired,
						Deposit=item.Deposit
					});

				var app = (App)App.Current;
				app.ShowMainPage(PageType.Dashboard);
			};


			var lblAmount=new CustomLabel
			{
				Text=AppResources.ProvideAmount,
			};

			var layout=new StackLayout()
			{
				Padding= new Thickness(20, 10, 20, 10),
				VerticalOptions=LayoutOptions.Center,
				Children=
				{
					lblAmount,
					entry
				
				}
			};

			// With exactly one unit left there is nothing to choose, so no stepper is shown and
			// the entry is disabled at its value. The stepper's range of 1 to AmountLeft matches
			// the clamping above.
			if (item.AmountLeft != 1) {
				var stepper = new Stepper {
					Value = item.Amount == 0 ? 1 : item.Amount,
					Minimum = 1,
					Maximum = item.AmountLeft,
					Increment = 1,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.CenterAndExpand
			
				};

				layout.Children.Add (stepper);

				stepper.ValueChanged += (sender, e) => {
					// Stepper values are doubles, and the cast truncates them; an Increment of 1
					// keeps them whole.
					entry.Text = ((int)e.NewValue).ToString ();
				};
			} else {
				entry.IsEnabled = false;
			}

			if (bFromCart) {
				layout.Children.Add (btnModify);
				layout.Children.Add (btnCancel);
				layout.Children.Add (btnDelete);
			}else
				layout.Children.Add (btnAdd);

			var bodyLayout=new AbsoluteLayout()
			{
			};

			AbsoluteLayout.SetLayoutFlags (layout, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds (layout, new Rectangle (0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			AbsoluteLayout.SetLayoutFlags (loadingView, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds (loadingView, new Rectangle (0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// The form fills the whole absolute layout, while the activity indicator is centred
			// over it at proportional position 0.5, 0.5.
			bodyLayout.Children.Add (layout, new Rectangle (0, 0, 1, 1), AbsoluteLayoutFlags.All);
			bodyLayout.Children.Add (loadingView);

			Content = bodyLayout;
		}
	}
}
