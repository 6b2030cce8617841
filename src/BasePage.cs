/*
 * Base class for the app's content pages. It hides the back-button text, aligns the title, and
 * reads the Settings row once to choose English or "mt" text through bEnglish. It also supplies a
 * per-platform font declaration for HTML and bindable title and subtitle values.
 */
using Xamarin.Forms;

namespace AgricultureApp
{
    public class BasePage : ContentPage
    {
		protected bool bEnglish = true;
		public BasePage()
		{
			NavigationPage.SetBackButtonTitle(this, "");
            
            // Only the exact value "mt" turns English off; a missing Settings row or any other
            // value keeps English.
            Settings s = App.Db.GetSettings();
            if (s == null) {
                s = new Settings();
                s.Language = "en";
            }
            if (s.Language == "mt") {
                bEnglish = false;
            }

            CustomNavigationPage.SetTitlePosition(this, CustomNavigationPage.TitleAlignment.End);
        }

        public string Langauge {
            get {
                if (!bEnglish) {
                    return "MT";
                }
                return "EN";
            }
        }

        /// <summary>
        /// Returns a CSS font-family declaration for embedding in HTML: Roboto on other platforms
        /// and the system font stack on iOS.
        /// </summary>
        public string GetHTMLFont() {

			if (!IsIOS())
			{
				return "font-family: Roboto";
			}

			return "font-family: -apple-system, BlinkMacSystemFont,'San Francisco',sans-serif";
        }

        public bool IsIOS() {
			if (Device.RuntimePlatform == Device.iOS)
			{
				return true;
			}
            return false;
        }

        /// <summary>
        /// These are bindable so that bindings and renderers see changes; all three default to
        /// null.
        /// </summary>
        public static readonly BindableProperty FormattedTitleProperty =
            BindableProperty.Create("FormattedTitle", typeof(FormattedString), typeof(BasePage), null);

        public static readonly BindableProperty FormattedSubtitleProperty =
            BindableProperty.Create("FormattedSubtitle", typeof(FormattedString), typeof(BasePage), null);

        public static readonly BindableProperty SubtitleProperty =
            BindableProperty.Create("Subtitle", typeof(string), typeof(BasePage), null);

        public FormattedString FormattedTitle
        {
            get { return (FormattedString)GetValue(FormattedTitleProperty); }
            set { SetValue(FormattedTitleProperty, value); }
        }

        public FormattedString FormattedSubtitle
        {
            get { return (FormattedString)GetValue(FormattedSubtitleProperty); }
            set { SetValue(FormattedSubtitleProperty, value); }
        }

        public string Subtitle
        {
            get { return (string)GetValue(SubtitleProperty); }
            set { SetValue(SubtitleProperty, value); }
        }
    }
}
