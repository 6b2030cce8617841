/*
 * Button with the app's green background, white text and square corners; Value carries any object
 * a click handler needs.
 */
using Xamarin.Forms;

namespace AgricultureApp
{
	public class CustomButton: Button
	{
        public object Value { get; set; }

        public CustomButton ()
		{
            BackgroundColor = Color.FromHex ("#86BC40");
			TextColor = Color.White;
			BorderRadius = 0;
		}
	}
}
