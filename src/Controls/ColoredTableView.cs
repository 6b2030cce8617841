using Xamarin.Forms;

namespace AgricultureApp.Controls
{
    /// <summary>
    /// Table view for the slide-out menu; the platform renderer draws its separators in
    /// App.SepColor.
    /// </summary>
    public class ColoredTableView : TableView
    {
        public ColoredTableView()
        {
            BackgroundColor = Color.White;
        }
    }
}
