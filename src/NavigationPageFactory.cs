using Xamarin.Forms;

namespace AgricultureApp
{
    /// <summary>
    /// Wraps a page in the app's navigation page, with the bar in the header colour.
    /// </summary>
    public static class NavigationPageFactory
    {
        public static NavigationPage GetNavigationPage(Page page)
        {
            return new CustomNavigationPage(page)
            {
                BarBackgroundColor = App.headerColor,
                BarTextColor = Color.White
            };
        }
    }
}
