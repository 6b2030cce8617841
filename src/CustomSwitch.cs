/*
 * Switch that carries labels for its on and off states as two-way bindable strings, which default
 * to "Yes" and "No"; the class adds no other behavior itself.
 */
using Xamarin.Forms;

namespace AgricultureApp
{
    public class CustomSwitch : Switch
    {
        /// <summary>
        /// The lambda only names the property for the generic Create overload.
        /// </summary>
        public static readonly BindableProperty TextOnProperty =
            BindableProperty.Create<CustomSwitch, string>(p => p.TextOn, "Yes", BindingMode.TwoWay);
        public string TextOn
        {
            get { return (string)GetValue(TextOnProperty); }
            set { SetValue(TextOnProperty, value); }
        }
        public static readonly BindableProperty TextOffProperty =
            BindableProperty.Create<CustomSwitch, string>(p => p.TextOff, "No", BindingMode.TwoWay);
        public string TextOff
        {
            get { return (string)GetValue(TextOffProperty); }
            set { SetValue(TextOffProperty, value); }
        }
		public CustomSwitch ()
		{

		}
	}
}
