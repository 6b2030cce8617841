/*
 * Shows a single order passed in by the caller: its items in a list, the order total and, unless
 * opened for history, a submit button that starts payment. The item display strings are filled on
 * each appearance from the order's own fields, with no database or server call. Submitting
 * authenticates with the stored email and secret, asks the server to pay the order, and opens a
 * modal payment page with the returned url. A centered spinner sits above the content in an
 * absolute layout and runs while submission is under way.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using Xamarin.Forms;
using AgricultureApp.Services;

namespace AgricultureApp
{
    public class OrderDetailsPage : BasePage
    {
        ListView list;
        ActivityIndicator loadingView;
        AbsoluteLayout overlay;
        CustomButton checkoutBtn;
        CustomLabel totalLabel;
        /// <summary>
        /// The order supplied to the constructor. Its lstItems feeds the list and its total feeds
        /// the total label.
        /// </summary>
        AgriOrderTO orderDetails;

        /// <summary>
        /// Passing history as true leaves the submit button out of the layout, so the order can
        /// only be viewed.
        /// </summary>
        public OrderDetailsPage(AgriOrderTO orderDetails, bool history = false)
        {
            Title = AppResources.OrderDetails;

            this.orderDetails = orderDetails;

            GenerateContent(history);
        }

        void GenerateContent(bool history)
        {

            checkoutBtn = new CustomButton();
            checkoutBtn.Text = AppResources.SubmitOrder.ToUpper();

            checkoutBtn.Clicked += async (sender, e) =>
            {

                // Orders bound to a deposit need an extra yes from the user. Answering no returns
                // before the spinner starts or any request is sent.
                if (orderDetails.boundToDeposit)
                {

                    bool confirmed = await DisplayAlert(AppResources.Information, AppResources.DepositQuery, AppResources.Yes, AppResources.No);
                    if (!confirmed)
                    {
                        return;
                    }

                }

                loadingView.IsRunning = true;
                Request res = await (new UserServices()).Auth(new AuthTO() { email = App.UserInfo.Email, password = App.secret });
                // credentials is set only when authentication succeeded, and the next branch tests
                // the same condition, so the token is never read from a null value.
                AuthResponseTO credentials = null;
                if (res.error == Error.Success)
                {
                    credentials = (AuthResponseTO)res.payload;
                }
                if (res.error == Error.Success)
                {

                    // On success, payment continues in a modal BuyPage opened with the url
                    // returned by the server, with the spinner left running; failure here shows
                    // an error, stops the spinner and stays on this page.
                    res = await (new OrderServices()).PayOrder(credentials.Token, new PayOrderTO() { orderID = orderDetails.Id, lang = Langauge });
                    if (res.error == Error.Success)
                    {

                        ResponsePayOrderTO payOrder = (ResponsePayOrderTO)res.payload;

                        await Navigation.PushModalAsync(new BuyPage(orderDetails.Id, Langauge, credentials.Token, payOrder.url));
                    }
                    else
                    {
                        await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
                        loadingView.IsRunning = false;
                    }
                }
                else
                {
                    await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
                    ((App)App.Current).ShowMainPage(PageType.Dashboard);
                    loadingView.IsRunning = false;


                }


            };
            // RecycleElement reuses cells as rows scroll, and each item row is 120 high.
            list = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemsSource = orderDetails.lstItems,
                ItemTemplate = new DataTemplate(typeof(ItemEntryCell)),
                RowHeight = 120
            };
            // Two star rows are defined but only row 0 is filled. The caption goes in the fixed
            // 90-wide column and the formatted total in the star column.
            Grid infoGrid = new Grid();
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            infoGrid.RowSpacing = 15;

            CustomLabel totlabel = new CustomLabel { Text = AppResources.Total, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
            totalLabel = new CustomLabel { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };

            infoGrid.Children.Add(totlabel, 0, 0);
            infoGrid.Children.Add(totalLabel, 1, 0);

            // Top padding is 30 on iOS and 20 elsewhere. The button is appended below the list and
            // total only when the view is not a history view.
            StackLayout top_stack = new StackLayout
            {
                Padding = new Thickness(10, IsIOS() ? 30 : 20, 10, 10),
                Children = { list, infoGrid }
            };

            if (!history)
            {
                top_stack.Children.Add(checkoutBtn);
            }

            loadingView = new ActivityIndicator();
            loadingView.VerticalOptions = LayoutOptions.Center;
            loadingView.HorizontalOptions = LayoutOptions.Center;
            loadingView.IsRunning = false;

            overlay = new AbsoluteLayout();

            AbsoluteLayout.SetLayoutFlags(top_stack, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(top_stack, new Rectangle(0f, 0f,
                               AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


            // The bounds and flags passed here take the place of those set on top_stack above, so
            // the content fills the whole overlay. The spinner is added after it, so it is drawn
            // on top and centered.
            overlay.Children.Add(top_stack, new Rectangle(0f, 0f, 1f, 1f),
                             AbsoluteLayoutFlags.All);



            overlay.Children.Add(loadingView);



            Content = overlay;
        }

        void CalculateTotal()
        {
            // The total shown is the order's own total field, not a sum over its items. For
            // example, 12.5 is shown as 12.50 followed by the euro sign.
            totalLabel.Text = HelperPrice.FormatInEuro(orderDetails.total);
        }


        protected override void OnAppearing()
        {
            // Keeps one handler however often the page appears, so each appearance runs the
            // formatting once.
            Appearing -= Page_Appearing;
            Appearing += Page_Appearing;
        }

        /// <summary>
        /// Fills the display properties the item cells bind to. Title and TitleList both take
        /// itemName when bEnglish is true and itemNameMT otherwise. A positive Deposit is shown in
        /// place of the price, so an item with Deposit 2 and Price 5 shows the deposit label with
        /// 2.00. The thumbnail path is prefixed with App.BACKENDADDR. Any exception while filling
        /// these or the total shows the generic error alert and leaves the page open.
        /// </summary>
        async void Page_Appearing(object sender, EventArgs e)
        {

            try
            {

                foreach (var item in orderDetails.lstItems)
                {

                    item.Title = bEnglish ? item.itemName : item.itemNameMT;
                    item.TitleList = bEnglish ? item.itemName : item.itemNameMT;

                    if (item.Deposit > 0)
                    {
                        item.PriceUI = AppResources.Deposit + ": " + HelperPrice.FormatInEuro(item.Deposit);
                    }
                    else
                    {
                        item.PriceUI = AppResources.Price + ": " + HelperPrice.FormatInEuro(item.Price);
                    }


                    item.AmountUI = AppResources.Amount + ": " + item.amount.ToString();
                    item.ThumbnailUrl = App.BACKENDADDR + item.Thumbnail;
                }

                CalculateTotal();
            }
            catch (Exception)
            {
                await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");

            }
        }


    }
}
