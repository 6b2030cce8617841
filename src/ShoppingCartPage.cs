/*
 * Shows the items stored in the local cart database and submits them as one order. Each appearance
 * clears the bound collection, reads every cart row from App.Db, and converts each row to an
 * ItemTO carrying the display strings CartEntryCell binds to. It then recomputes the total from
 * the database rows. Tapping a row opens AmountPage for that item. Submitting authenticates and
 * sends each item's id and amount, then either empties the cart or, when the server reports a
 * conflict, removes only the rejected items. HelperPrice formats the amounts shown here and in
 * OrderDetailsPage.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using AgricultureApp.Services;

namespace AgricultureApp
{
    public class ShoppingCartPage : BasePage
    { 
        ListView list;
        ActivityIndicator loadingView;
        AbsoluteLayout overlay;
        CustomButton checkoutBtn;
        CustomLabel totalLabel;

        /// <summary>
        /// Bound as the list's ItemsSource, so adds and removes here update the list rows directly.
        /// Its contents are rebuilt from the database on each appearance.
        /// </summary>
        ObservableCollection<ItemTO> lstEntry = new ObservableCollection<ItemTO>();

        public ShoppingCartPage()
        {
            Title = AppResources.ShoppingCartTitle;
            GenerateContent(); 
        }

        void GenerateContent()
        {

            checkoutBtn = new CustomButton();
            checkoutBtn.Text = AppResources.SubmitOrder.ToUpper();

            // Nothing is sent unless the user confirms the order first.
            checkoutBtn.Clicked += async (sender, e) => {

                bool confirmed = await DisplayAlert(AppResources.Information, AppResources.PlaceOrder, AppResources.Yes, AppResources.No);
                if (confirmed)
                {

                    loadingView.IsRunning = true;
                    Request res = await (new UserServices()).Auth(new AuthTO() { email = App.UserInfo.Email, password = App.secret });
                    AuthResponseTO credentials = null;
                    if (res.error == Error.Success)
                    {
                        credentials = (AuthResponseTO)res.payload;

                        // Each order line carries the catalog item id (ItemTO.Id), not the cart
                        // row id kept in CardId.
                        List<OrderItemTO> items = new List<OrderItemTO>();

                        foreach (var item in lstEntry)
                        {
                            items.Add(new OrderItemTO() { amount = item.Amount, itemID = item.Id });
                        }
                        res = await (new OrderServices()).AddOrder(credentials.Token, new PreOrderTO() { lstItems = items, lang = Langauge });
                    }

                    // When authentication failed, res still holds the authentication result.
                    // AddOrder is skipped and that result picks the branch below.
                    if (res.error == Error.Success)
                    {
                        // The local cart rows are deleted only after the server has accepted the
                        // order.
                        App.Db.PurgeCart();
                        await DisplayAlert(AppResources.Information, AppResources.OrderSubmitted, "OK");
                        ((App)App.Current).ShowMainPage(PageType.Dashboard);
                    }
                    else if (res.error == Error.Conflict)
                    {

                        // On conflict only the rejected items are removed from the cart; the
                        // accepted ones stay in the database and on screen.
                        ResponsePayOrderTO response = (ResponsePayOrderTO)res.payload;
                        foreach (var failed in response.failedItems)
                        {
                            // Each rejected id is looked up in the cart database, and ids with no
                            // stored row are skipped.
                            ShoppingChartItem shoppingItem = App.Db.GetShoppingItems(failed.Id);
                            if (shoppingItem != null)
                            {
                                foreach (var item in lstEntry)
                                {
                                    if (item.CardId == shoppingItem.Id)
                                    {
                                        lstEntry.Remove(item);
                                        // Leaving the loop right after Remove is required, because
                                        // changing an ObservableCollection while a foreach
                                        // enumerates it throws InvalidOperationException. It also
                                        // limits removal to at most one list entry per failed
                                        // item.
                                        break;
                                    }
                                }
                                // The database row is deleted even when no list entry matched it.
                                App.Db.DeleteShoppingItem(shoppingItem);
                            }
                           
                        }


                        await DisplayAlert(AppResources.Information, AppResources.ItemsRemoved, "OK");
                        // The user stays on the cart page while any rows remain in the database;
                        // with none left, the page returns to the dashboard.
                        if (App.Db.ListShoppingItems().Count == 0)
                        {
                            ((App)App.Current).ShowMainPage(PageType.Dashboard);
                        }



                    }
                    else
                    {
                        await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
                         loadingView.IsRunning = false;

                         
                    }

                }


            };
            // Rows are 130 high to fit CartEntryCell's 110 image plus its 10 and 10 of padding.
            list = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemsSource = lstEntry,
                ItemTemplate = new DataTemplate(typeof(CartEntryCell)),
                RowHeight = 130
            };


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

            StackLayout top_stack = new StackLayout
            {
                 Padding = new Thickness(10, IsIOS() ? 30 : 20, 10, 10),
                 Children = { list, infoGrid, checkoutBtn }
            };

            loadingView = new ActivityIndicator();
            loadingView.VerticalOptions = LayoutOptions.Center;
            loadingView.HorizontalOptions = LayoutOptions.Center;
            loadingView.IsRunning = false;


            // Pushes AmountPage, without animation, with the tapped item and true. The spinner
            // runs around the push, and a failure shows an alert before the spinner is stopped.
            list.ItemTapped += async (sender, e) => {

                loadingView.IsRunning = true;

                try
                {
                    await Navigation.PushAsync(new AmountPage((ItemTO)e.Item, true), false);
                }
                catch (Exception ex)
                {
                    await DisplayAlert(AppResources.Error, AppResources.FailedRetreive, "OK");

                }

                loadingView.IsRunning = false;

            };




            overlay = new AbsoluteLayout();

            AbsoluteLayout.SetLayoutFlags(top_stack, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(top_stack, new Rectangle(0f, 0f,
                               AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


            // These bounds and flags replace the ones set on top_stack above, so the content fills
            // the overlay. The spinner added next is drawn over it, centered.
            overlay.Children.Add(top_stack, new Rectangle(0f, 0f, 1f, 1f),
                             AbsoluteLayoutFlags.All);



            overlay.Children.Add(loadingView);



            Content = overlay;
        }


        /// <summary>
        /// Sums straight from the database rows, not from lstEntry. For each row, the deposit is
        /// used when it is above zero and the price otherwise, times the amount. For example, a row
        /// with Deposit 2 and Amount 3 plus a row with Deposit 0, Price 1.5 and Amount 2 gives 6 +
        /// 3 = 9, shown as 9.00 with the euro sign.
        /// </summary>
        void CalculateTotal()
        {
            List<ShoppingChartItem> items = App.Db.ListShoppingItems();

            double total = 0;
            foreach (ShoppingChartItem Item in items)
            {

                if (Item.Deposit > 0)
                {
                    total += (Item.Deposit * Item.Amount);
                }
                else
                {
                    total += (Item.Price * Item.Amount);
                }

                

            }


            totalLabel.Text = HelperPrice.FormatInEuro(total);

        }


        protected override void OnAppearing()
        {
            Appearing += Page_Appearing;
        }

        /// <summary>
        /// Clearing lstEntry first keeps rows from being duplicated across appearances. The mapping
        /// keeps the database row id as CardId and the catalog id as Id. Photo is prefixed with
        /// App.BACKENDADDR here, while Thumbnail stays unprefixed and only ThumbnailUrl gets the
        /// prefix later.
        /// </summary>
        async void Page_Appearing(object sender, EventArgs e)
        {

            try
            {
               

                lstEntry.Clear();

                List<ShoppingChartItem> items = App.Db.ListShoppingItems();
                List<ItemTO> entries = new List<ItemTO>();

                foreach (ShoppingChartItem Item in items)
                {
                    entries.Add(new ItemTO
                    {
                        CardId = Item.Id,
                        Id = Item.ItemID,
                        Title = Item.Item,
                        TitleMt = Item.ItemMT,
                        Descrption = Item.Description,
                        DescriptionMt = Item.DescriptionMT,
                        Amount = Item.Amount,
                        Deposit = Item.Deposit,
                        Price = Item.Price,
                        AmountLeft = Item.AmountLeft,
                        Depositrequired = Item.DepositRequired,
                        Photo = App.BACKENDADDR + Item.Photo,
                        Thumbnail = Item.Thumbnail
                    });

                }

               

                foreach (ItemTO entry in entries)
                {

                    // Title keeps its value when bEnglish is true and is replaced with TitleMt
                    // otherwise.
                    entry.Title = bEnglish ? entry.Title : entry.TitleMt;


                    // A positive deposit is shown instead of the price, matching how
                    // CalculateTotal counts the row.
                    if (entry.Deposit > 0)
                    {
                        entry.PriceUI = AppResources.Deposit + ": " + HelperPrice.FormatInEuro(entry.Deposit);
                    }
                    else
                    {
                        entry.PriceUI = AppResources.Price + ": " + HelperPrice.FormatInEuro(entry.Price);
                    }

                    entry.AmountUI = AppResources.Amount + ": " + entry.Amount.ToString();
                    // CartEntryCell binds this to the amount label's text color.
                    entry.AmountTextColor = App.TextColor;
                    entry.ThumbnailUrl = App.BACKENDADDR + entry.Thumbnail;

                    lstEntry.Add(entry);

                }

                CalculateTotal();
            }
            catch (Exception)
            {
                // A failure during loading keeps the entries added before it, then shows the
                // generic error alert.
                await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");

            }
        }
    }


    /// <summary>
    /// Price formatter shared by both pages.
    /// </summary>
    public class HelperPrice
    {

        public static string FormatInEuro(double value)
        {
            // The 0.00 format rounds or pads to two decimals, so 3 becomes 3.00 and 2.5 becomes
            // 2.50. The decimal separator follows the current culture, and a space and the euro
            // sign are appended.
            return value.ToString("0.00") + " €";
        }

    }
}
