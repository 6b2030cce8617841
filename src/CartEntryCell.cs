/*
 * Builds one row of the shopping-cart list. The row has a 110-wide thumbnail column, a column of
 * title, price and amount labels, and a 40-wide column holding a fixed image. Every changing value
 * comes from bindings on the row's item (ThumbnailUrl, Title, PriceUI, AmountUI, AmountTextColor),
 * which ShoppingCartPage fills in before adding items to its list. A platform check picks one of
 * two thumbnail views, and only that one is bound and placed in the row.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace AgricultureApp {
	public class CartEntryCell : ViewCell {
		public CartEntryCell() {

			Image iosImage = new Image {
				WidthRequest = 110,
				HeightRequest = 110,
				Aspect = Aspect.AspectFill
			};

			// Used on every platform except iOS. It decodes the picture at 70 device-independent
			// units high while showing it at 110, and retries a failed load twice, 250 ms apart.
			CachedImage uiCachedImage = new CachedImage
			{
				WidthRequest = 110,
				HeightRequest = 110,
				DownsampleHeight = 70,
				DownsampleUseDipUnits = true,
				BitmapOptimizations = true,
				Aspect = Aspect.AspectFill,
				RetryDelay = 250,
				RetryCount = 2,
			};

			Image crossImage = new Image
			{
				Aspect = Aspect.AspectFit,
				Source = "addedit",
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};

			// Both image views are created, but only the one matching the platform gets a Source
			// binding. The same check below decides which one goes into the grid, so the two
			// checks must stay in agreement.
			if (Device.RuntimePlatform.Equals("iOS"))
			{
				iosImage.SetBinding(Image.SourceProperty, "ThumbnailUrl");
			}
			else
			{
				uiCachedImage.SetBinding(CachedImage.SourceProperty, "ThumbnailUrl");
			}


			CustomLabel priceLabel = new CustomLabel { VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.FillAndExpand, FontSize = 14 };
			CustomLabel amountLabel = new CustomLabel { VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.FillAndExpand, FontSize = 14 };
			CustomLabel titleLabel = new CustomLabel { VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.FillAndExpand, FontSize = 14 };

			priceLabel.SetBinding(Label.TextProperty, "PriceUI");
			amountLabel.SetBinding(Label.TextProperty, "AmountUI");
			amountLabel.SetBinding(Label.TextColorProperty, "AmountTextColor");


			titleLabel.SetBinding(Label.TextProperty, "Title");
			titleLabel.LineBreakMode = LineBreakMode.WordWrap;

			titleLabel.FontAttributes = FontAttributes.Bold;
			

			StackLayout textLayout = new StackLayout {
				Children = { titleLabel,priceLabel,amountLabel},
				Padding = new Thickness(0,10,0,10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			Grid infoGrid = new Grid();


			infoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });


			// The first column is 110 wide, matching the thumbnail's size request. The middle
			// column takes all remaining width, and the last is 40 wide for the fixed image.
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

			if (Device.RuntimePlatform.Equals("iOS"))
			{
				infoGrid.Children.Add(iosImage, 0, 0);
            }
            else
			{
				infoGrid.Children.Add(uiCachedImage, 0, 0);
            }

			infoGrid.Children.Add(textLayout, 1, 0);

			infoGrid.Children.Add(crossImage, 2, 0);



			infoGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
			infoGrid.VerticalOptions = LayoutOptions.FillAndExpand;




			// A 110-high image with 10 of padding above and 10 below makes a row 130 high, which
			// is the RowHeight ShoppingCartPage sets on its list.
			StackLayout itemEntryLayout = new StackLayout {
				Children = { infoGrid },
				Padding = new Thickness(0,10,0,10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			View = itemEntryLayout;
		}
	}
}
