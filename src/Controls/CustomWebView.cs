using Xamarin.Forms;

namespace AgricultureApp.Controls
{
    /// <summary>
    /// Web view for the app's own HTML texts; the platform renderer keeps it transparent.
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
