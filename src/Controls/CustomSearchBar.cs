using Xamarin.Forms;

namespace AgricultureApp.Controls
{
    /// <summary>
    /// Search bar in the app's text colour; the platform renderer draws its frame.
    /// </summary>
    public class CustomSearchBar : SearchBar
    {
        public CustomSearchBar()
        {
            TextColor = App.TextColor;
        }
    }
}
