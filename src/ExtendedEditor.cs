/*
 * Editor with the app's light grey background and shared text color, plus a one-way bindable
 * BorderColor that defaults to white.
 */
using Xamarin.Forms;

namespace AgricultureApp
{
	public class ExtendedEditor: Editor
	{
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(Entry), Color.White, BindingMode.OneWay);

		public Color BorderColor
		{
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}

        public ExtendedEditor() {
            BackgroundColor = Color.FromRgb(232, 235, 237);
            TextColor = App.TextColor;
        }
    }
}
