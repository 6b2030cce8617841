using Xamarin.Forms;

namespace AgricultureApp
{
    /// <summary>
    /// Navigation page whose pages say where their title sits in the bar; the platform renderer
    /// reads TitlePosition.
    /// </summary>
    public class CustomNavigationPage : NavigationPage
    {
        public enum TitleAlignment
        {
            Start,
            Center,
            End
        }

        public static readonly BindableProperty TitlePositionProperty =
            BindableProperty.CreateAttached("TitlePosition", typeof(TitleAlignment), typeof(CustomNavigationPage), TitleAlignment.Center);

        public CustomNavigationPage(Page root) : base(root)
        {
        }

        public static void SetTitlePosition(BindableObject page, TitleAlignment alignment)
        {
            page.SetValue(TitlePositionProperty, alignment);
        }
    }
}
