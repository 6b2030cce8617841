/*
 * Label that uses the shared text color and body size from App.
 */
using Xamarin.Forms;

namespace AgricultureApp
{
	public class CustomLabel: Label
	{
		public CustomLabel ()
		{
			TextColor = App.TextColor;
			FontSize = App.BodySize;
		}
	}
}
