/*
 * List cell for one order. It shows a fixed payment icon in a 110-unit left column and, to its
 * right, three word-wrapped labels bound to the item's orderUI, dateUI and totalUI, top to bottom.
 */
using Xamarin.Forms;
using AgricultureApp.Controls;

namespace AgricultureApp
{
	public class OrderEntryCell : ViewCell
	{
		public OrderEntryCell ()
		{
			var lblTotal = new CustomLabel ();
			// The source is a named image resource, the same for every row.
			var image = new Image {WidthRequest = 80, HeightRequest = 80, Aspect = Aspect.AspectFit, Source = "payment"};
			// Binding is by property name, so a bound item without totalUI leaves this label
			// empty.
			lblTotal.SetBinding (Label.TextProperty, "totalUI");
			lblTotal.LineBreakMode = LineBreakMode.WordWrap;


			var lblDate = new CustomLabel ();
			lblDate.SetBinding (Label.TextProperty, "dateUI");
			lblDate.LineBreakMode = LineBreakMode.WordWrap;
			var lblOrder = new CustomLabel ();
			lblOrder.SetBinding (Label.TextProperty, "orderUI");
			lblOrder.LineBreakMode = LineBreakMode.WordWrap;
			var descriptionCell = new StackLayout {
				Padding = new Thickness (5, 10, 5, 10),

				HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand,
				Children = {
					lblOrder,lblDate, lblTotal
				}
			};


			var grd = new Grid ();
            grd.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grd.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (110) });
			grd.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) });
			grd.Children.Add (image, 0, 0);
			grd.Children.Add (descriptionCell, 1, 0);

			grd.HorizontalOptions = LayoutOptions.FillAndExpand;

			grd.VerticalOptions = LayoutOptions.FillAndExpand;
			// The outer stack adds 10 units above and below the grid, separating neighbouring
			// rows.
			View = new StackLayout {
				Padding = new Thickness (0, 10, 0, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { grd}
			};
		}
	}



}
