using Xamarin.Forms;

namespace AgricultureApp
{
	/// <summary>
	/// Entry with an optional length limit; MaxLength 0 means no limit.
	/// </summary>
	public class CustomEntry: Entry
	{
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(Entry), Color.White, BindingMode.OneWay);

        public Color BorderColor
		{
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}

        public CustomEntry(){
            TextChanged += EnforceMaxLength;
            MaxLength = 0;
            HeightRequest = 40;
            TextColor = App.TextColor;
            BackgroundColor = Color.FromRgb (232, 235, 237);
        }

        public int MaxLength
        {
            get;
            set;
        }

        public void EnforceMaxLength(object sender, TextChangedEventArgs args)
        {
            if (MaxLength == 0)
                return;
            var entry = sender as Entry;
            var val = entry.Text; //The Text the Entry will have after this change is applied.

            // Drops only the last character, so a paste that goes several characters over the
            // limit is cut by one per TextChanged; each Text assignment raises the event again,
            // and this repeats until the text fits.
            if (val != null && val.Length > MaxLength)
            {
                val = val.Remove(val.Length - 1); //Remove Last character
                entry.Text = val;  //Set the Text without the last character
            }
        }
    }
}
