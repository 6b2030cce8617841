/*
 * Shows a searchable, paged list of one category's items, fed by OrderServices.SearchItems in
 * pages of pagesize rows. The first page loads once when the page first appears, a submitted
 * search reloads page 1, and reaching the last row fetches the next page and appends it. All three
 * paths decorate each ItemTO with display text, stock colour and thumbnail address before adding
 * it to lstEntry, which the ListView shows directly. page, searchText and searchCount are shared
 * between these paths so that appended pages stay tied to the current search.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using System.Collections;
using System.Threading.Tasks;
using AgricultureApp.Controls;
namespace AgricultureApp
{
	public class ItemSearchPage : BasePage
	{

		/// <summary>
		/// Bound as the ListView's ItemsSource, so adding to or clearing this collection updates
		/// the rows directly.
		/// </summary>
		ObservableCollection<ItemTO> lstEntry = new ObservableCollection <ItemTO>();
		ListView list;

		/// <summary>
		/// Number of the last page fetched; the next fetch asks for page + 1, and Search resets it
		/// to 1.
		/// </summary>
		int page = 1;
		int pagesize = 20;

		/// <summary>
		/// Counts the searches started; a page fetched for an earlier search is not added.
		/// </summary>
		int searchCount = 0;

		CustomSearchBar searchbar;
		ActivityIndicator loadingView;
        CustomButton clearSearch;
		AbsoluteLayout overlay;

		/// <summary>
		/// Category filter passed with every request; -1 is only the field default and is replaced
		/// in the constructor.
		/// </summary>
		int categoryID = -1;
		string searchText = "";
		/// <summary>
		/// searchText seeds both the search bar and the field used by the first load and by paging.
		/// </summary>
		public ItemSearchPage (int id,string searchText)
		{
			Title = AppResources.ProductList;


			categoryID = id;
			this.searchText = searchText;

			clearSearch = new CustomButton ();
			clearSearch.Text = AppResources.ClearSearch.ToUpper ();
			// Ignored while a load is running; otherwise it empties the box and reruns the search,
			// which reloads page 1 with empty text.
			clearSearch.Clicked += (sender, e) =>
			{
				if(!loadingView.IsRunning)
				{
					searchbar.Text = "";
					searchText = "";
					PerformSearch ();
				}
			};

			searchbar = new CustomSearchBar ();
			searchbar.Placeholder = AppResources.Search;
			searchbar.Text = searchText;
			searchbar.SearchButtonPressed += (sender, e) => {
				PerformSearch ();
			};
			searchbar.TextColor = App.TextColor;

			// RecycleElement reuses ItemEntryCell instances as rows scroll, and every row has a
			// fixed height of 120 units.
			list = new ListView (ListViewCachingStrategy.RecycleElement) {
				ItemsSource = lstEntry,
				ItemTemplate = new DataTemplate (typeof(ItemEntryCell)), RowHeight=120

			};



			StackLayout stack = new StackLayout ();
			// The top padding is 30 on iOS and 20 elsewhere.
			stack.Padding = new Thickness (10, IsIOS()? 30:20, 10, 10);

			stack.Children.Add (searchbar);
			stack.Children.Add (list);
            stack.Children.Add(clearSearch);

            loadingView = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = false
            };


            // Items that App.Db already returns as shopping items cannot be opened again; an error
            // is shown instead. A row that is not an ItemTO leaves entry null, and the resulting
            // exception ends in the catch.
            list.ItemTapped += async (object sender, ItemTappedEventArgs e) => {
                try
                {
                    var entry = e.Item as ItemTO;

                    if (App.Db.GetShoppingItems(entry.Id) == null)
                        await Navigation.PushAsync(new ItemDetailPage(entry), false);
                    else
                        await DisplayAlert(AppResources.Error, AppResources.AlreadyinShoppingCart, "OK");
                }
                catch
                {
                    if (bEnglish)
                        await DisplayAlert("Alert", "Failed to retrieve details", "OK");
                    else
                        await DisplayAlert("Nota", "Naqas li jieħu d-dettalji", "OK");
                }

                // Resets the indicator after the tap, whether or not a detail page was pushed.
                loadingView.IsRunning = false;
            };

			// Example: with page at 1 and 20 rows, the appearance of row 20 requests page 2. A
			// non-empty reply adds its rows and sets page to 2. An empty reply leaves page at 1,
			// so the next appearance of the last row asks for page 2 again.
			list.ItemAppearing += async (object sender, ItemVisibilityEventArgs e) => {
				var items = ((ListView)sender).ItemsSource as IList;
				// Fires only when the last row in the collection appears, which triggers loading
				// the next page, unless a load is already running.
				if (items != null && e.Item == items[items.Count - 1] && !loadingView.IsRunning) {

					loadingView.IsRunning = true;
					// Captures the search count before awaiting; if a new search starts meanwhile,
					// the count moves on (e.g. 3 becomes 4) and this reply is dropped.
					int search = searchCount;

					try {
						// Uses the submitted searchText, so edited but unsubmitted search bar text
						// does not affect later pages.
						var request = await new OrderServices ().SearchItems (categoryID, searchText, page + 1, pagesize);

						if (request.error == Error.Success && search == searchCount) {

							// Assumes payload is a List<ItemTO> whenever error is Success; any
							// other type throws and shows the generic alert.
							var lst = (List<ItemTO>)request.payload;

							foreach (var entry in lst) {
								// Title is overwritten first, so TitleList receives the same
								// chosen text in both languages.
								entry.Title = bEnglish ? entry.Title : entry.TitleMt;
								entry.TitleList = bEnglish ? entry.Title : entry.TitleMt;
							    if (entry.ShowPrices)
								    entry.PriceUI = AppResources.Price+" : "+entry.Price.ToString () + " €";
							    else
								    entry.PriceUI = AppResources.Price + " : - €";
                                if (entry.AmountLeft == 0)
                                {
                                    entry.AmountUI = AppResources.OutOfStock;
                                    entry.AmountTextColor = Color.Red;
                                }
                                else
                                {
                                    entry.AmountUI = AppResources.AmountAvailable + ": " + entry.AmountLeft.ToString();
                                    entry.AmountTextColor = App.TextColor;
                                }
                                entry.ThumbnailUrl = App.BACKENDADDR + entry.Thumbnail;
								lstEntry.Add (entry);
							}
							if (lst.Count > 0)
								page++;

						} else if (request.error == Error.CommError) {
							if (bEnglish) {
								await DisplayAlert ("Alert", "Internet connectivity is required to perform operation", "OK");
							} else {
								await DisplayAlert ("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
							}
						}

					} catch {
						if (bEnglish) {
							await DisplayAlert ("Alert", "Failed to retrieve details", "OK");
						} else {
							await DisplayAlert ("Nota", "Naqas li jieħu d-dettalji", "OK");
						}
					}
					loadingView.IsRunning = false;
				}
			};

			// The overlay stretches the stack over the whole page and centres the activity
			// indicator on top of it.
			overlay = new AbsoluteLayout ();
			AbsoluteLayout.SetLayoutFlags (stack, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds (stack, new Rectangle (0f, 0f, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			AbsoluteLayout.SetLayoutFlags (loadingView, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds (loadingView, new Rectangle (0.5f, 0.5f, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			overlay.Children.Add (stack, new Rectangle (0f, 0f, 1f, 1f), AbsoluteLayoutFlags.All);
			overlay.Children.Add (loadingView);

			Content = overlay;



		}

        /// <summary>
        /// Disables the search controls while searching, until the results of Search arrive.
        /// </summary>
        async void PerformSearch()
        {
            searchbar.IsEnabled = false;
            clearSearch.IsEnabled = false;
            loadingView.IsRunning = true;
            // This is async void and nothing awaits it, so failures from Search have to be caught
            // here.
            try
            {
                searchText = searchbar.Text;
                await Search(searchbar.Text);
                
            }
            catch
            {
                if (bEnglish)
                    await DisplayAlert("Alert", "Failed to retrieve details", "OK");
                else
                    await DisplayAlert("Nota", "Naqas li jieħu d-dettalji", "OK");
            }

            // The controls are re-enabled even after a failure, because the catch does not
            // rethrow.
            loadingView.IsRunning = false;
            searchbar.IsEnabled = true;
            clearSearch.IsEnabled = true;
        }

		async Task Search (string text)
		{
            // Resetting page and bumping searchCount before the await makes any page fetch already
            // in flight discard its result.
            page = 1;
            searchCount++;
			try {
				var request = await new OrderServices ().SearchItems (categoryID, text, 1, pagesize);

				// The list is cleared once the reply arrives, whatever the outcome, so an error
				// reply leaves it empty.
				lstEntry.Clear (); 

				if (request.error == Error.Success) {

					// Same decoration as in the paging handler, apart from the spacing in the
					// price text.
					var lst = (List<ItemTO>)request.payload;
					foreach (var entry in lst) {
						entry.Title = bEnglish ? entry.Title : entry.TitleMt;
						entry.TitleList = bEnglish ? entry.Title : entry.TitleMt;
						if (entry.ShowPrices)
							entry.PriceUI = AppResources.Price + ": " + entry.Price.ToString () + " €";
						else
							entry.PriceUI = AppResources.Price + ": - €";
                        if (entry.AmountLeft == 0)
                        {
                            entry.AmountUI = AppResources.OutOfStock;
                            entry.AmountTextColor = Color.Red;
                        }
                        else
                        {
                            entry.AmountUI = AppResources.AmountAvailable + ": " + entry.AmountLeft.ToString();
                            entry.AmountTextColor = App.TextColor;
                        }
                        entry.ThumbnailUrl = App.BACKENDADDR + entry.Thumbnail;
						lstEntry.Add (entry);
					}

				} else if (request.error == Error.CommError) {
					if (bEnglish) {
						await DisplayAlert ("Alert", "Internet connectivity is required to perform operation", "OK");
					} else {
						await DisplayAlert ("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
					}
                    
				}
			} catch (Exception e) {
                if (bEnglish)
                {
                    await DisplayAlert("Alert", "Internet connectivity is required to perform operation", "OK");
                }
                else
                {
                    await DisplayAlert("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
                }
			}
		}
		/// <summary>
		/// Keeps one handler however often the page appears; bInit makes sure the first load runs
		/// only once.
		/// </summary>
		protected override void OnAppearing ()
		{
			base.Appearing -= Page_Appearing;
			base.Appearing += Page_Appearing;
		}

        bool bInit = false;
		/// <summary>
		/// Runs the initial load once. bInit is set before the first await, so an appearance during
		/// the request returns at once.
		/// </summary>
		async void Page_Appearing (object sender, EventArgs e)
		{
            if (bInit)
                return;
            
            bInit = true;

            searchbar.IsEnabled = false;
            loadingView.IsRunning = true;
            try
			{
				var request = await new OrderServices ().SearchItems (categoryID, searchText, 1, pagesize);
				// Cleared before the error check, as in Search.
				lstEntry.Clear (); 
				if (request.error == Error.Success)
				{
					var lst = (List<ItemTO>)request.payload;
					foreach (var entry in lst)
					{
						entry.Title = bEnglish ? entry.Title : entry.TitleMt;
						entry.TitleList = bEnglish ? entry.Title : entry.TitleMt;
						if (entry.ShowPrices)
							entry.PriceUI = AppResources.Price + ": " + entry.Price.ToString () + " €";
						else
							entry.PriceUI = AppResources.Price + ": - €";
                        if (entry.AmountLeft == 0)
                        {
                            entry.AmountUI = AppResources.OutOfStock;
                            entry.AmountTextColor = Color.Red;
                        }
                        else
                        {
                            entry.AmountUI = AppResources.AmountAvailable + ": " + entry.AmountLeft.ToString();
                            entry.AmountTextColor = App.TextColor;
                        }
						entry.ThumbnailUrl = App.BACKENDADDR + entry.Thumbnail;
						lstEntry.Add (entry);

					}

                    // An empty first page replaces the whole Content with a notice, so the search
                    // bar, list and clear button no longer show on this page instance.
                    if (lstEntry.Count == 0)
                    {
                        var text = "The products in this section would be offered according to seasons and actual availability. You will be notified automatically as soon as a new product would be available for sale.Thank you.";
                        if (!bEnglish)
                            text = "Il-prodotti f'din it-taqsima jiġu offruti skont l-istaġuni u d-disponibbiltà attwali. Tkun notifikat awtomatikament malli l-prodott ikun disponibbli għall-bejgħ. Grazzi.";
                        
						var stackend = new StackLayout
						{
							Children = 
							{
								new CustomLabel{ HorizontalTextAlignment = TextAlignment.Center, Text=text, LineBreakMode = LineBreakMode.WordWrap}
							},
                            Padding = new Thickness(20,0,20,0),
                            VerticalOptions = LayoutOptions.CenterAndExpand,HorizontalOptions = LayoutOptions.Center
						};
						Content = stackend;
					}

				}
				else if (request.error == Error.CommError)
				{
					if (bEnglish)
					{
						await DisplayAlert ("Alert", "Internet connectivity is required to perform operation", "OK");
					}
					else
					{
						await DisplayAlert ("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
					}
				}
			}
			catch (Exception ex)
			{
                if (bEnglish)
                {
                    await DisplayAlert("Alert", "Internet connectivity is required to perform operation", "OK");
                }
                else
                {
                    await DisplayAlert("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
                }
			}

			// Only the search bar is re-enabled here, because this path never disables the clear
			// button.
			loadingView.IsRunning = false;
            searchbar.IsEnabled = true;
		}
	}
}
