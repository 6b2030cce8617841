/*
 * Builds the slide-out navigation menu and routes taps on its rows to pages. MenuPage fills a
 * single table section with MenuCell rows, choosing a logged-out or logged-in set by whether
 * App.UserInfo is null, and each cell holds a back reference to the page in Host. A tap sends the
 * cell's visible label text to Selected, which matches it against English or Maltese upper-case
 * captions. Selected then either swaps the detail page of the MasterDetailPage passed to the
 * constructor, rebuilds the whole main page, or changes login state. The caption text is therefore
 * the routing key, so a resource string must equal its case label exactly.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using AgricultureApp.Controls;
using Plugin.Messaging;

namespace AgricultureApp
{
    /// <summary>
    /// Table row showing an icon and a right-aligned caption; the caption doubles as the identifier
    /// handed to the host menu when the row is tapped.
    /// </summary>
    public class MenuCell : ViewCell
    {

        public CustomLabel label;
        public Image image;

        /// <summary>
        /// Reads and writes the label directly, so the value set here is exactly the string
        /// Selected later compares against.
        /// </summary>
        public String Text
        {
            get
            {
                return label.Text;
            }
            set
            {
                label.Text = value;
            }
        }

        /// <summary>
        /// Must be set before the row can be tapped, because OnTapped calls Selected on it without
        /// checking for null.
        /// </summary>
        public MenuPage Host { set; get; }

        /// <summary>
        /// Write-only; the string is treated as a file name and loaded through
        /// ImageSource.FromFile, for example "home" for the first row.
        /// </summary>
        public String Image
        {

            set
            {
                image.Source = ImageSource.FromFile(value);
            }
        }


        public MenuCell()
        {

            label = new CustomLabel { HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.End, FontSize = 14,  VerticalTextAlignment = TextAlignment.Center };
            image = new Image { Aspect = Aspect.AspectFit };
            // Icon first, then the label filling the remaining width, with 10 units of padding on
            // the left and right.
            var textStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,

                Padding = new Thickness(10, 0, 10, 0),
                Children = { image, label },

            };
            View = textStack;
        }


        protected override void OnTapped()
        {
            base.OnTapped();
            
            // Routes by the label's current text, not by any separate key, so changing a caption
            // changes which case it hits.
            Host.Selected(label.Text);
        }



    }
    /// <summary>
    /// TableView subclass with an empty constructor; the menu page builds a
    /// Controls.ColoredTableView instead.
    /// </summary>
    public class MenuTableView : TableView {



		public MenuTableView(){

		}


	}
    public class MenuPage : ContentPage
    {

        /// <summary>
        /// The MasterDetailPage whose Detail most menu choices replace and whose IsPresented closes
        /// the drawer after each choice.
        /// </summary>
        MasterDetailPage master;
        Controls.ColoredTableView tableView;

        /// <summary>
        /// Starts true and turns false only when the stored language setting is "mt".
        /// </summary>
        Boolean bEnglish = true;

        public MenuPage(MasterDetailPage m)
        {

            master = m;

            Title = App.Title;

            Icon = "slideout.png";
            


            // Reads the persisted settings once, at construction; the captions themselves come
            // from AppResources.
            if(App.Db.GetSettings().Language == "mt")
            {

                bEnglish = false;

            }



            TableSection menuSection;

            


            // With no signed-in user the menu gets ten rows, including Login and Reset Password;
            // with a user it gets twelve, adding Purchase History, Unpaid Items, Logout and Change
            // Password instead. The choice is made once here, so the menu only reflects a login
            // change when a new MenuPage is built.
            if(App.UserInfo == null)
            {

                // The Login and ReportIssue captions are not upper-cased, so their resource text
                // must already read "LOGIN"/"ILLOGJA" and "REPORT ISSUE"/"IRRAPORTA PROBLEMA" for
                // Selected to match them.
                menuSection = new TableSection
                {

                    new MenuCell { Text = AppResources.Home.ToUpper(), Host = this, Image = "home" },
                        new MenuCell { Text = AppResources.ExtentionService.ToUpper(), Host = this, Image = "photo" },
                        new MenuCell { Text = AppResources.PickupInformation.ToUpper(), Host = this , Image = "about"},
                        new MenuCell { Text = AppResources.Weather.ToUpper(), Host = this , Image = "weather"},
                        new MenuCell { Text = AppResources.Language.ToUpper(), Host = this , Image = "language"},
                        new MenuCell { Text = AppResources.ContactDetails.ToUpper(), Host = this , Image = "contact"},
                        new MenuCell { Text = AppResources.Login, Host = this , Image = "login"},
                        new MenuCell { Text = AppResources.ResetPassword.ToUpper(), Host = this , Image = "login"},

                    new MenuCell { Text = AppResources.ReportIssue, Host = this , Image = "issue"},
                        new MenuCell { Text = AppResources.TermsofUse.ToUpper(), Host = this , Image = "terms" },



                };

            }
            else
            {


                menuSection = new TableSection
                {

                    new MenuCell { Text = AppResources.Home.ToUpper(), Host = this, Image = "home" },
                        new MenuCell { Text = AppResources.ExtentionService.ToUpper(), Host = this , Image = "photo"},
                        new MenuCell { Text = AppResources.PurchaseHistory.ToUpper(), Host = this , Image = "news"},
                        new MenuCell { Text = AppResources.UnpaidItems.ToUpper(), Host = this , Image = "payment"},
                        new MenuCell { Text = AppResources.PickupInformation.ToUpper(), Host = this , Image = "about"},
                        new MenuCell { Text = AppResources.Weather.ToUpper(), Host = this , Image = "weather"},
                        new MenuCell { Text = AppResources.Language.ToUpper(), Host = this , Image = "language"},
                        new MenuCell { Text = AppResources.ContactDetails.ToUpper(), Host = this , Image = "contact"},
                        new MenuCell { Text = AppResources.Logout.ToUpper(), Host = this , Image = "logout"},
                            new MenuCell { Text = AppResources.ChangePassword.ToUpper(), Host = this , Image = "login"},
                    new MenuCell { Text = AppResources.ReportIssue, Host = this , Image = "issue"},
                        new MenuCell { Text = AppResources.TermsofUse.ToUpper(), Host = this , Image = "terms" },


                };

            }



            var root = new TableRoot{
            menuSection
        };

            // Menu intent with the single section; the coloured table is the only child of the
            // page's stack and fills it vertically.
            tableView = new Controls.ColoredTableView{

                Root = root,
                    Intent = TableIntent.Menu,

            };








            Content = new StackLayout
            {

                VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = {
                        tableView
                    }

            };



        }

        /// <summary>
        /// Compares the tapped caption against paired English and Maltese labels. A null item or
        /// unmatched text changes no page but still closes the drawer at the end.
        /// </summary>
        public void Selected(String item)
        {


            if (item != null)
            {


                switch (item)
                {

                    // Home rebuilds the whole MasterDetailPage with a new MenuPage instead of
                    // swapping Detail, so the menu is recreated against the current login and
                    // language state; the dashboard gets false here.
                    case "HOME":
                    case "DĦUL":
                        MasterDetailPage masterPage = new MasterDetailPage();

                        masterPage.Master = new MenuPage(masterPage);

                        masterPage.IsGestureEnabled = true;

                        masterPage.Detail = NavigationPageFactory.GetNavigationPage(new Dashboard(false));
                        ((App)Application.Current).MainPage = masterPage;
                        break;

                    case "LANGUAGE":
                    case "LINGWA":
                        // Each plain page choice wraps a new page instance through
                        // NavigationPageFactory and replaces only the detail area, keeping this
                        // menu.
                        master.Detail = NavigationPageFactory.GetNavigationPage(new LanguagePage());
                        break;

                    case "WEATHER":
                    case "IT-TEMP":
                        master.Detail = NavigationPageFactory.GetNavigationPage(new WeatherPage());
                        break;

                    case "PICKUP INFORMATION":
                    case "INFORMAZZJONI FUQ L-POST TAL-ĠBIR":
                        master.Detail = NavigationPageFactory.GetNavigationPage(new InformationPage());
                        break;

                    case "ORDER HISTORY":
                    case "L-ISTORJA TAL-ORDNIJIET":
                        master.Detail = NavigationPageFactory.GetNavigationPage(new PurchaseHistoryPage());
                        break;

                    case "UNPAID ITEMS":
                    case "OĠĠETTI MHUX IMĦALLASA":
                        master.Detail = NavigationPageFactory.GetNavigationPage(new UnpaidItemsPage());
                        break;

                    // One spelling serves both languages: the Maltese row keeps the English text,
                    // as the dashboard does.
                    case "EXTENSION SERVICE":
                        master.Detail = NavigationPageFactory.GetNavigationPage(new AddPhotoPage());
                        break;

                    case "TERMS OF USE":
                    case "TERMINI TAL-UŻU":
                        master.Detail = NavigationPageFactory.GetNavigationPage(new TermsAndConditionsPage());
                        break;

                    case "LOGOUT":
                    case "OĦROĠ":

                        // Order matters: the cart is purged and the stored user deleted using
                        // App.UserInfo before that reference is cleared, then the login screen is
                        // shown.
                        App.Db.PurgeCart();
                        App.Db.DeleteUser(App.UserInfo);
                        App.UserInfo = null;



                        ((App)Application.Current).ShowMainPage(PageType.Login);

                        break;

                    case "LOGIN":
                    case "ILLOGJA":

                        // Login clears the cart but, unlike logout, touches no user record before
                        // showing the login screen.
                        App.Db.PurgeCart();

                        ((App)Application.Current).ShowMainPage(PageType.Login);
                        break;

                    case "CONTACT US":
                    case "IKKUNTATJANA":
                        master.Detail = NavigationPageFactory.GetNavigationPage(new ContactPage());
                        break;


                    case "CHANGE PASSWORD":
                    case "BIDDEL IL-PASSWORD":
                        master.Detail = NavigationPageFactory.GetNavigationPage(new ChangePasswordPage());
                        break;

                    case "RESET PASSWORD":
                    case "IRRISETTJA L-PASSWORD":
                        master.Detail = NavigationPageFactory.GetNavigationPage(new ResetPasswordPage());
                        break;
                    case "REPORT ISSUE":
                    case "IRRAPORTA PROBLEMA":

                        // if we can send emails then drop through otherwise add a email button
                        bool canEmail = CrossMessaging.Current.EmailMessenger.CanSendEmail;

                        // When a mail client is available a compose window opens with the
                        // ReportProblem subject and an empty body. Either way the dashboard is
                        // shown next, and its flag is true only when email cannot be sent.
                        if (canEmail)
                        {
                            CrossMessaging.Current.EmailMessenger.SendEmail("support@agriculture.example", AppResources.ReportProblem, "");
                        }

                        master.Detail = NavigationPageFactory.GetNavigationPage(new Dashboard((!canEmail)));

                        break;

                  
                }

            }

            // Runs after every call, matched or not, so the slide-out panel closes once a choice
            // is made.
            master.IsPresented = false;
        }
    }
}
