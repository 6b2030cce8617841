/*
 * Builds one list row for an item, with a 110-wide thumbnail on the left and the name, price and
 * amount stacked on the right. Every value arrives through bindings to ItemTO property names,
 * resolved against the cell's BindingContext at runtime. On iOS the thumbnail is a plain
 * Xamarin.Forms Image. On every other platform it is an FFImageLoading CachedImage that caches for
 * one hour, downsamples to its view size and retries failed loads.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using ModernHttpClient;

namespace AgricultureApp
{
    public class ItemEntryCell : ViewCell
    {

        public ItemEntryCell()
        {

            // Created on every platform, but it is bound and added to the grid only when the
            // platform is not iOS.
            CachedImage itemImage = new CachedImage
            {
                WidthRequest = 110,
                HeightRequest = 110,
                CacheDuration = TimeSpan.FromHours(1),
                DownsampleToViewSize = true,
                RetryCount = 2,
                RetryDelay = 250,
                BitmapOptimizations = true
            };

            Xamarin.Forms.Image itemImageCardIos = new Xamarin.Forms.Image
			{
				WidthRequest = 110,
				HeightRequest = 110,
				Aspect = Aspect.AspectFill,
			};
            
			// This check must match the one before the grid is filled; otherwise the image that
			// gets the ThumbnailUrl binding would not be the one added to the row.
			if (Device.RuntimePlatform.Equals("iOS"))
			{
				itemImageCardIos.SetBinding(Xamarin.Forms.Image.SourceProperty, "ThumbnailUrl");
			}
			else
			{
				itemImage.SetBinding(CachedImage.SourceProperty, "ThumbnailUrl");
			}


            // FillAndExpand together with centered text keeps each label's text vertically
            // centered within its share of the stack's height.
            CustomLabel nameLabel = new CustomLabel
                {
                    
                    VerticalTextAlignment=TextAlignment.Center, 
                    FontSize =14,
                    VerticalOptions = LayoutOptions.FillAndExpand
                
                };

            CustomLabel priceLabel = new CustomLabel
                {
                    
                    VerticalTextAlignment=TextAlignment.Center,
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.FillAndExpand
                
                };

            CustomLabel amountLabel = new CustomLabel
            {

                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 14,
				VerticalOptions = LayoutOptions.FillAndExpand
            
            };

            // Binding paths are plain strings, so a misspelt or renamed property leaves the label
            // blank instead of failing to build.
            priceLabel.SetBinding(CustomLabel.TextProperty, "PriceUI");
            amountLabel.SetBinding(CustomLabel.TextProperty, "AmountUI");
            amountLabel.SetBinding(CustomLabel.TextColorProperty, "AmountTextColor");

            nameLabel.SetBinding(CustomLabel.TextProperty, "TitleList");
            // Long titles wrap onto further lines instead of running past the right-hand column.
            nameLabel.LineBreakMode = LineBreakMode.WordWrap;
            nameLabel.FontAttributes = FontAttributes.Bold;

            StackLayout stackLayout = new StackLayout
            {
                Children = { nameLabel, priceLabel, amountLabel },
                Padding = new Thickness(0, 10, 0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand

            };
			
			// The fixed 110 column matches the image's WidthRequest, and the star column gives the
			// text all the width that remains.
			Grid cellGrid = new Grid()
			{
				RowDefinitions =
				{ 
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(110)},
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
					
					
				},
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			
			if (Device.RuntimePlatform.Equals("iOS"))
			{
				cellGrid.Children.Add(itemImageCardIos, 0, 0);
			}
			else 
			{
				cellGrid.Children.Add(itemImage, 0, 0);
			}
					
            
			// Column 1, row 0 places the text stack to the right of the image in the grid's single
			// row.
			cellGrid.Children.Add(stackLayout, 1, 0);
          

            // The outer padding adds to the inner stack's padding: text starts 20 below the cell's
            // top edge (10 + 10), the image only 10.
            StackLayout mainStackLayout = new StackLayout
            {
                Children = { cellGrid },
                Padding = new Thickness(0, 10, 0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            View = mainStackLayout;

        }



    }
}
