/*
 * Builds a language picker with a Maltese and an English logo under a coloured heading. Tapping a
 * logo saves the choice through App.Db, copies it to App.settings, switches the resource culture
 * and opens the dashboard. The back button opens the dashboard without saving anything.
 */
using Xamarin.Forms;

namespace AgricultureApp
{
	public class LanguagePage : BasePage
	{
		Settings settings;

		public LanguagePage()
		{
			Title = App.Title;
			settings = App.Db.GetSettings();
			// With no stored settings, a new English record is used, so the tap handler always has
			// an object to update and save.
			if (settings == null)
			{
				settings = new Settings();
				settings.Language = "en";
			}

			var grid = new Grid();
			// Header grid: a 25-unit top spacer row, a star-sized title row and a 10-unit bottom
			// spacer, with a 10-unit column indenting the title placed at column 1, row 1.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });

			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var label = new CustomLabel
            {
                Text = AppResources.SelectLanguage,
				FontSize = App.HeadingSize, 
                TextColor = Color.White
				};
			grid.Children.Add(label, 1, 1);
			grid.BackgroundColor = App.headerColor;

			var mtLogo = new Image { Aspect = Aspect.AspectFit };
            mtLogo.Source = ImageSource.FromFile("mt");
			var enLogo = new Image { Aspect = Aspect.AspectFit};
            enLogo.Source = ImageSource.FromFile("en");

			var stackLayout1 = new StackLayout { Padding = new Thickness(10, IsIOS() ? 30 : 20, 10, 10) };
			stackLayout1.Children.Add(mtLogo);
            stackLayout1.Children.Add(new CustomLabel { Text = AppResources.LabelMaltese, HorizontalTextAlignment = TextAlignment.Center, FontSize = 16 });
			stackLayout1.Children.Add(new BoxView { HeightRequest = 20 });

			stackLayout1.Children.Add(enLogo);
			stackLayout1.Children.Add(new CustomLabel { Text = AppResources.LabelEnglish, HorizontalTextAlignment = TextAlignment.Center, FontSize = 16 });

            // Nesting in a second padded stack doubles the inset: 20 on the left and right, and 60
            // at the top on iOS or 40 elsewhere.
            var stackLayout1b = new StackLayout { Padding = new Thickness(10, IsIOS() ? 30 : 20, 10, 10) };
                stackLayout1b.Children.Add(stackLayout1);
	
			var stackLayout = new StackLayout();
			stackLayout.Children.Add(grid);
			stackLayout.Children.Add(stackLayout1b);
			// Both logos share one recognizer, so the sender decides the language; any sender
			// other than the Maltese logo means English.
			var tapGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tapGestureRecognizer.Tapped += (s, e) => {
                if (s == mtLogo)
				{
                    settings.Language = "mt";
				}
				else
				{
					settings.Language = "en";
				}
				App.Db.UpdateSettings(settings);
				App.settings = settings;
				// The culture is set before ShowMainPage, so resource strings read while the
				// dashboard is built use the new language.
				if (settings.Language == "en")
				{
                    AppResources.Culture = new System.Globalization.CultureInfo("en");
				}
				else
				{
                    AppResources.Culture = new System.Globalization.CultureInfo("mt");
				}
				((App)Application.Current).ShowMainPage(PageType.Dashboard);
			};
            mtLogo.GestureRecognizers.Add(tapGestureRecognizer);
			enLogo.GestureRecognizers.Add(tapGestureRecognizer);

			Content = stackLayout;
		}

		protected override bool OnBackButtonPressed()
		{
			((App)Application.Current).ShowMainPage(PageType.Dashboard);
			// Returning true stops the default back handling once the dashboard is shown; the
			// language is left as it was.
			return true;
		}
	}
}
