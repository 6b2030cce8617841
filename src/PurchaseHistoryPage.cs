/*
 * Shows the signed-in user's paid orders in a list that loads in pages of 20. The first page loads
 * on the first Appearing event of each page instance. Each later page is fetched when the current
 * last row scrolls into view. Every fetch first calls Auth with the stored email and App.secret to
 * get a token, then asks OrderServices for paid orders. It fills each order's totalUI, orderUI and
 * dateUI text before adding the order to lstEntry, which the ListView shows directly. The page
 * field and the activity indicator's IsRunning flag coordinate the two load paths, and tapping a
 * row opens that order's details page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace AgricultureApp
{
    public class PurchaseHistoryPage : BasePage
    {
        /// <summary>
        /// The ListView's ItemsSource. Orders added here show up as rows because
        /// ObservableCollection raises change notifications.
        /// </summary>
        ObservableCollection<AgriOrderTO> lstEntry = new ObservableCollection<AgriOrderTO>();
        

        ListView list;
        /// <summary>
        /// Set by the first Page_Appearing run so that later appearances do not load the first page
        /// again.
        /// </summary>
        bool bInit;
        ActivityIndicator loadingView;
        AbsoluteLayout overlay;
        /// <summary>
        /// The number of the last page loaded. It starts at 1 because Page_Appearing fetches page 1
        /// without changing it, and the scroll handler always asks for page + 1.
        /// </summary>
        int page = 1;
        int pagesize = 20;
        public PurchaseHistoryPage()
        {
            Title = App.Title;

            // RecycleElement reuses cells as rows scroll. HasUnevenRows lets each OrderEntryCell
            // take its own height.
            list = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemsSource = lstEntry,
                ItemTemplate = new DataTemplate(typeof(OrderEntryCell)),
                HasUnevenRows = true
            };
            list.ItemTapped += async (sender, e) =>
            {
                // Waits for every FFImageLoading cache type to be cleared before the details page
                // is pushed.
                await FFImageLoading.ImageService.Instance.InvalidateCacheAsync(FFImageLoading.Cache.CacheType.All);

                // true is passed for this paid list, while UnpaidItemsPage passes false. The push
                // is not animated.
                await this.Navigation.PushAsync(new OrderDetailsPage((AgriOrderTO)e.Item,true), false);
              
            };


            // Fires for every row that appears, but only the current last row starts a fetch, and
            // only when no load is running, so scrolling to the end loads one more page.
            list.ItemAppearing += async (sender, e) =>
            {
                var lst = (sender as ListView).ItemsSource as System.Collections.IList;
                if (lst != null && e.Item == lst[lst.Count - 1] && !loadingView.IsRunning)
                {
                    // Set before the first await, so rows that appear while this fetch runs fail
                    // the IsRunning test and cannot start a second fetch.
                    loadingView.IsRunning = true;
                    try
                    {
                        // Each page fetch signs in again and uses the fresh token only for this
                        // request.
                        var response = await new UserServices().Auth(new AuthTO
                        {
                            email = App.UserInfo.Email,
                            password = App.secret                            
                        });

                        if (response.error == Error.Success)
                        {
                            AuthResponseTO to = (AuthResponseTO)response.payload;

                            // After the first load page is 1, so this asks for page 2. If rows
                            // come back page becomes 2, and the next end-of-list asks for page 3.
                            response = await new OrderServices().GetPaidOrders(to.Token, page+1, pagesize);
                            if (response.error == Error.Success)
                            {
                                var orders = (List<AgriOrderTO>)response.payload;
                                foreach (var l in orders)
                                {
                                    // Appends " ( Deposit text ) " only when Deposit is true.
                                    // Otherwise the total text ends after the euro amount.
                                    l.totalUI = AppResources.Total + ": " + HelperPrice.FormatInEuro(l.total) +(l.Deposit ? " ( "+AppResources.Deposit+" ) ":"");

                                    l.orderUI = AppResources.Order + ": " + l.Id;
                                    if (l.paidDate.HasValue)
                                    {
                                        var x = l.paidDate.Value;
                                        // The date is unpadded and follows PaymentDate with no
                                        // separator. Day 5 of month 3 gives PaymentDate + "5/3/"
                                        // followed by the year.
                                        l.dateUI = AppResources.PaymentDate + x.Day + "/" + x.Month + "/" + x.Year;
                                    }
                                    this.lstEntry.Add(l);
                                }

                                // page advances only when rows came back. An empty result leaves
                                // page unchanged, so reaching the end again requests the same
                                // page.
                                if (orders.Count > 0)
                                    page++;
                            }
                            else if (response.error == Error.CommError)
                            {
                                // Only CommError shows an alert. Any other non-success result from
                                // GetPaidOrders adds nothing and shows nothing.
                                await DisplayAlert(AppResources.Error, AppResources.FailedRetreive, "OK");
                            }
                        }
                        else
                        {
                            await DisplayAlert(AppResources.Error, AppResources.FailedRetreive, "OK");
                        }
                    }
                    catch 
                    {

                        // Any exception in the sign-in, fetch, casts or row building ends here
                        // with the same alert. Rows already added stay in the list.
                        await DisplayAlert(AppResources.Error, AppResources.FailedRetreive, "OK");
                    }


                    // Cleared after the try/catch, so the next appearance of the last row can
                    // fetch again.
                    loadingView.IsRunning = false;
                }
            };

            

            // Created after the handlers are attached. The handlers read this field only when they
            // run, by which time it is set.
            loadingView = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = false
            };


            var header = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(25, GridUnitType.Absolute)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(10, GridUnitType.Absolute)}
                },
                ColumnDefinitions = 
                {
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)}
                },

            };

            
            // Heading text switches on bEnglish. The title goes in column 1, row 1 of the header
            // grid.
            var title = new CustomLabel { Text = bEnglish ? "PURCHASE HISTORY" : "L-ISTORJA TAX-XIRI", FontSize = App.HeadingSize, TextColor = Color.White };
            header.Children.Add(title, 1, 1);

            header.BackgroundColor = App.headerColor;

            var body = new StackLayout
            {
                Padding = new Thickness(10, (IsIOS() ? 30 : 20), 10, 10),
                Children = {
                        list

                }
            };

            var stack = new StackLayout
            {
                Children =
                    {
                        header,
                        list
                    }
            };
            // loadingView goes on top of the list so it can spin over the list while a load runs.
            overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // These bounds and flags make the stack fill the whole overlay. loadingView, added
            // after, draws over it and is centred by the proportional .5, .5 position set above.
            overlay.Children.Add(stack, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            overlay.Children.Add(loadingView);

            Content = overlay;




        }

        protected override void OnAppearing()
        {
            // Keeps one subscription however often the page appears; bInit keeps the load to a
            // single run.
            Appearing -= Page_Appearing;
            Appearing += Page_Appearing;
            
        }

        /// <summary>
        /// Runs the first-page load: sign in, request page 1 with the token, then either fill the
        /// list or replace the content with a message.
        /// </summary>
        private async void Page_Appearing(object sender, EventArgs e)
        {
            // The first page loads only once per page instance.
            if (bInit == true)
                return;
            bInit = true;

            // Besides showing the spinner, this blocks the scroll handler from fetching while the
            // first page is loading.
            loadingView.IsRunning = true;

            AuthResponseTO authTO = null;

            var response = await new UserServices().Auth(new AuthTO
            {
                email = App.UserInfo.Email,
                password = App.secret                
            });
            if (response.error == Error.Success)
            {

                authTO = (AuthResponseTO)response.payload;


                // Requests page 1 directly. The page field stays 1, so the first scroll fetch asks
                // for page 2.
                response = await new OrderServices().GetPaidOrders(authTO.Token, 1, pagesize);
            }
            else 
            {
                await DisplayAlert(AppResources.Error, AppResources.FailedRetreive, "OK");
            }


            loadingView.IsRunning = false;

            // When sign-in fails, response still holds the auth error, so no rows are added and
            // the alert above is not shown again.
            if (response.error == Error.Success)
            {
                foreach (var l in (List<AgriOrderTO>)response.payload)
                {
                    // Same row text as the scroll path: euro total plus the deposit note, the
                    // order Id, and the unpadded day/month/year payment date when one is set.
                    l.totalUI = AppResources.Total + ": " + HelperPrice.FormatInEuro(l.total) + (l.Deposit ? " ( " + AppResources.Deposit + " ) " : ""); ;
                    l.orderUI = AppResources.Order + ": " + l.Id;
                    if (l.paidDate.HasValue)
                    {
                        var x = l.paidDate.Value;
                        l.dateUI = AppResources.PaymentDate + x.Day + "/" + x.Month + "/" + x.Year;
                    }
                    this.lstEntry.Add(l);
                }
                // If the first load returns no rows, Content is replaced by a centred message,
                // which removes the list and spinner. Because bInit stays true, this instance
                // never loads again.
                if (this.lstEntry.Count == 0)
                {
                    Content = new StackLayout
                    {
                        Padding = new Thickness(20, 0, 20, 0),
                        Children =
                        {
                            new CustomLabel
                            {
                                HorizontalTextAlignment = TextAlignment.Center,
                                Text = AppResources.NoItems,
                                LineBreakMode = LineBreakMode.WordWrap

                            }
                        },
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.Center
                    };
                }
            }
            else if (response.error == Error.CommError && authTO != null)
            {
                await DisplayAlert(AppResources.Error, AppResources.FailedRetreive, "OK");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            ((App)Application.Current).ShowMainPage(PageType.Dashboard);
            // Handles back by showing the dashboard. Returning true stops the default pop.
            return true;
        }
    }
}
