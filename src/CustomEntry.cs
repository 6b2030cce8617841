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

            // Text added at the end is cut to the limit; a change elsewhere is undone, so the
            // characters already entered are kept.
            if (val != null && val.Length > MaxLength)
            {
                var old = args.OldTextValue ?? "";
                entry.Text = val.StartsWith(old) || old.Length > MaxLength ? val.Substring(0, MaxLength) : old;
            }
        }
    }
}
