/*
 * Shows the user's unpaid orders in a paged list that reloads from page 1 every time the page
 * appears. UpdateData clears lstEntry, resets page and the content, signs in with the stored email
 * and App.secret, then fetches the first 20 unpaid orders. The scroll handler fetches page + 1
 * when the current last row appears. Both paths build orderUI, totalUI and dateUI text for each
 * order before adding it to lstEntry, the ListView's source. While either load has loadingView's
 * IsRunning set, the scroll handler starts no fetch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace AgricultureApp
{
    public class UnpaidItemsPage : BasePage
    {
        /// <summary>
        /// The ListView's ItemsSource. UpdateData clears it before each reload, and both load paths
        /// add to it.
        /// </summary>
        ObservableCollection<AgriOrderTO> lstEntry = new ObservableCollection<AgriOrderTO>();

        ListView list;
        ActivityIndicator loadingView;
        AbsoluteLayout overlay;
        /// <summary>
        /// Last page number loaded; UpdateData resets it to 1 with each reload.
        /// </summary>
        int page = 1;
        /// <summary>
        /// The same size is used for the first page and for every page fetched on scroll.
        /// </summary>
        int pagesize = 20;
        public UnpaidItemsPage()
        {
            Title = App.Title;

            // RecycleElement reuses cells. HasUnevenRows lets each OrderEntryCell size its own
            // height.
            list = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemsSource = lstEntry,
                ItemTemplate = new DataTemplate(typeof(OrderEntryCell))
                ,
                HasUnevenRows = true
            };
            list.ItemTapped += async (sender, e) =>
            {
                // false is passed for unpaid orders, where the paid list passes true. No image
                // cache is cleared before this push.
                await this.Navigation.PushAsync(new OrderDetailsPage((AgriOrderTO)e.Item,false), false);
              
            };

            // Only the current last row starts a fetch of the next page when it appears, and only
            // when no load is running.
            list.ItemAppearing += async (sender, e) =>
            {
                var lst = (sender as ListView).ItemsSource as System.Collections.IList;
                if (lst != null && e.Item == lst[lst.Count - 1] && !loadingView.IsRunning)
                {
                    // Set before the first await, so rows appearing during this fetch cannot start
                    // a second one.
                    loadingView.IsRunning = true;
                    try
                    {
                        var response = await new UserServices().Auth(new AuthTO
                        {
                            email = App.UserInfo.Email,
                            password = App.secret                            
                        });

                        if (response.error == Error.Success)
                        {
                            AuthResponseTO to = (AuthResponseTO)response.payload;

                            // After a reload page is 1, so the first scroll fetch asks for page 2,
                            // then page 3 once page 2 has returned rows.
                            response = await new OrderServices().GetUnPaidOrders(to.Token, page + 1, pagesize);
                            if (response.error == Error.Success)
                            {
                                var orders = (List<AgriOrderTO>)response.payload;

                                foreach (var l in orders)
                                {
                                    // Labels here use " : " with spaces. An order with Id 57 gets
                                    // the Order text + " : 57".
                                    l.orderUI = AppResources.Order+" : " + l.Id;
                                    l.totalUI = AppResources.Total+ " : " + HelperPrice.FormatInEuro(l.total);
                                    // The ordered date is read directly and written unpadded as
                                    // day/month/year. Day 5 of month 3 gives "5/3/" followed by
                                    // the year.
                                    l.dateUI = AppResources.OrderDate+ " : " + l.orderedDate.Day + "/" + l.orderedDate.Month + "/" + l.orderedDate.Year;
                                    this.lstEntry.Add(l);
                                }
                                // page advances only on a non-empty result, so an empty page is
                                // asked for again the next time the end is reached.
                                if (orders.Count > 0)
                                    page++;
                            }
                            else if (response.error == Error.CommError)
                            {
                                // Sign-in failure and CommError show ErrorInternet. Other fetch
                                // errors show nothing.
                                await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
                            }
                        }
                        else
                        {
                            await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
                        }
                    }
                    catch
                    {
                        // An exception shows FailedRetreive instead of ErrorInternet. Rows already
                        // added in this pass stay.
                        await DisplayAlert(AppResources.Error, AppResources.FailedRetreive, "OK");
                    }


                    // Cleared after the try/catch, so a later last-row appearance can fetch again.
                    loadingView.IsRunning = false;
                }
            };

            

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

            
            // Heading text switches on bEnglish. The title goes in the star column of the Auto
            // row.
            var title = new CustomLabel { Text = bEnglish ? "UNPAID ITEMS" : "OĠĠETTI MHUX IMĦALLASA", FontSize = App.HeadingSize, TextColor = Color.White };
            header.Children.Add(title, 1, 1);

            header.BackgroundColor = App.headerColor;

            var body = new StackLayout
            {
                Padding = new Thickness(10, (IsIOS() ? 30 : 20), 10, 10),
                Children = {
                        list

                }
            };

            // Here the stack holds the padded body around the list, so the list gets 10-unit sides
            // and 30 or 20 units on top.
            var stack = new StackLayout
            {
                Children =
                    {
                        header,
                        body
                    }
            };

            // loadingView is added after the stack so it draws over the list and stays centred
            // while loads run.
            overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // These bounds and flags make the stack fill the whole overlay.
            overlay.Children.Add(stack, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            overlay.Children.Add(loadingView);

            Content = overlay;




        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, including a return from the details page, so the list
            // always reflects a fresh first page.
            UpdateData();
        }

        /// <summary>
        /// Full reload. It signs in, asks for page 1, then fills the list or swaps in a no-items
        /// message.
        /// </summary>
        async void UpdateData()
        {
            // Cleared first so a reload does not add duplicate rows, and the list is shown again
            // in place of an earlier "no items" message.
            this.lstEntry.Clear();
            page = 1;
            Content = overlay;

            // Also stops the scroll handler from fetching while this reload is running.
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


                // Requests page 1 directly with the fresh token.
                response = await new OrderServices().GetUnPaidOrders(authTO.Token, 1, pagesize);
            }
            else
            {
                // Shown once for a failed sign-in. The check below skips its own alert in that
                // case.
                await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
            }


            loadingView.IsRunning = false;

            // After a failed sign-in, response still holds that error, so no rows are added and
            // the alert above is not shown again.
            if (response.error == Error.Success)
            {
                foreach (var l in (List<AgriOrderTO>)response.payload)
                {
                    l.totalUI = AppResources.Total + " : " + HelperPrice.FormatInEuro(l.total);
                    l.dateUI = AppResources.OrderDate + " : " + l.orderedDate.Day + "/" + l.orderedDate.Month + "/" + l.orderedDate.Year;
                    l.orderUI = AppResources.Order + " : " + l.Id;
                    this.lstEntry.Add(l);
                }

                // With no orders, the content and spinner are replaced by a centred message until
                // the next reload.
                if (this.lstEntry.Count == 0)
                {
                    // Chosen by bEnglish from fixed strings rather than from AppResources.
                    string msg = "No Items";
                    if (!bEnglish)
                    {
                        msg = "M'hemmx oġġetti artikoli";
                    }
                    Content = new StackLayout
                    {
                        Padding = new Thickness(20, 0, 20, 0),
                        Children =
                        {
                            new CustomLabel
                            {
                                HorizontalTextAlignment = TextAlignment.Center,
                                Text = msg,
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
                await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
            }


        }

        protected override bool OnBackButtonPressed()
        {
            ((App)Application.Current).ShowMainPage(PageType.Dashboard);
            // Shows the dashboard. Returning true stops the default back navigation.
            return true;
        }
    }
}
