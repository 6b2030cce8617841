/*
 * Holds app-wide state and startup logic: static SQLite access, shared styling values, the
 * signed-in user with their secret, and a pending order item. The constructor reads or seeds the
 * single Settings row, picks the resource culture from its language, and loads any stored User,
 * reading that user's password from the credentials service. It then builds the main page.
 * SetDatabaseConnection must run before the App is constructed, because the constructor reads Db
 * straight away. ShowMainPage replaces MainPage with a new master-detail page, and pages call it
 * again after login or registration.
 */
using System;

using Xamarin.Forms;
using SQLite;
using Xamarin.Forms.OAuth;
using System.Globalization;
using AgricultureApp.Services;

namespace AgricultureApp
{
    public class App : Application
    {
        static SQLiteConnection conn;
        /// <summary>
        /// Set only by SetDatabaseConnection; Db returns it and is null until that call.
        /// </summary>
        static Database database;

		public static Settings settings;

        /// <summary>
        /// Tablets and iOS get the title on one line; phones on other platforms get it split over
        /// two lines by the newline.
        /// </summary>
        public static string Title {
            get {
                if (Device.Idiom == TargetIdiom.Tablet)
                    return "AGRICULTURE EXTENSION SERVICES";
                else if (Device.RuntimePlatform == Device.iOS)
                    return "AGRICULTURE EXTENSION SERVICES";
                else
                    return "AGRICULTURE EXTENSION\nSERVICES";
            }
        }

        public static int HeadingSize {
            get {
                if (Device.RuntimePlatform == Device.Android) {
                    return 16;
                }
                return 16;
            }
        }

        public static int SubHeading {
            get {
                if (Device.RuntimePlatform == Device.Android) {
                    return 15;
                }
                return 15;
            }
        }
        public static int BodySize {
            get {
                if (Device.RuntimePlatform == Device.Android) {
                    return 14;
                }
                return 14;
            }
        }
        /// <summary>
        /// This is the only size here that differs by platform: 15 on Android and 14 elsewhere.
        /// </summary>
        public static int HtmlSize {
            get {
                if (Device.RuntimePlatform == Device.Android) {
                    return 15;
                }
                return 14;
            }
        }
				
        public static string AppName = "AGRICULTUREDIVERSIFICATIONCOMPETITIVENESS";

        public static string BACKENDURL = "https://backend.example";
		public static string BACKENDADDR = BACKENDURL;


        public static int HttpTimeout = 60;
		public static Color headerColor = Color.FromRgb(165, 205, 112);
		public static Color TextColor = Color.FromRgb(104, 104, 104);
		public static string TextColorRef = "104, 104, 104";
		public static Color SepColor = Color.FromRgb(156, 178, 190);

        /// <summary>
        /// Null while no one is signed in; it is filled from the database at startup and by
        /// LoginPage after a successful login.
        /// </summary>
        public static User UserInfo = null;
        /// <summary>
        /// An item waiting to be ordered; after login, ShowMainPage(PageType.OrderItem) opens it
        /// and then clears this field.
        /// </summary>
        public static ItemTO tmpOrderDetails = null;

        /// <summary>
        /// The signed-in user's password or social-login secret; it stays empty when no User row is
        /// stored.
        /// </summary>
        public static string secret = "";

        public App() {
            OAuthAuthenticator.AddPRovider(OAuthProviders.Facebook("YOUR_FACEBOOK_APP_ID", new string[] { "email", "public_profile" }));

            // On first launch there is no Settings row yet, so one with language "en" is inserted,
            // and later reads find it.
            settings = App.Db.GetSettings();
            if (settings == null)
            {
                settings = new Settings();
                settings.Language = "en";
                Db.AddSettings(settings);
            }

            // Any stored language other than "en" selects the "mt" culture for AppResources.
            if (App.Db.GetSettings().Language == "en")
            {
                AppResources.Culture = new System.Globalization.CultureInfo("en");
            }
            else
            {
                AppResources.Culture = new System.Globalization.CultureInfo("mt");
            }
			    
            App.UserInfo = App.Db.GetUser();

            // Both branches open the dashboard; they differ only in whether secret is read from
            // the credentials service.
            if (App.UserInfo == null)
            {
                secret = "";
                ShowMainPage(PageType.Dashboard);
            }
            else
            {
                ICredentialsService storeService = DependencyService.Get<ICredentialsService>();

                secret = storeService.Password;
                ShowMainPage(PageType.Dashboard);
            }
        }

        /// <summary>
        /// Each call builds a fresh master-detail page with a new menu and swaps it in as MainPage,
        /// which drops the old navigation stack. Login, Register and OrderItem choose their own
        /// pages; any other value, including the default, opens the Dashboard.
        /// </summary>
        public void ShowMainPage(PageType type = PageType.Dashboard)
        {
            MasterDetailPage master = new MasterDetailPage();

            master.Master = new MenuPage(master);
            if (type == PageType.Login) {
                master.Detail = NavigationPageFactory.GetNavigationPage(new LoginPage());
            } else if (type == PageType.Register) {
                master.Detail = NavigationPageFactory.GetNavigationPage(new RegisterAccountPage());
            } else if (type == PageType.OrderItem) {
                master.Detail = NavigationPageFactory.GetNavigationPage(new ItemDetailPage(App.tmpOrderDetails, false, true));
                // Cleared once the detail page holds the item, so the pending order is consumed by
                // a single call.
                tmpOrderDetails = null; 
            } else {
                master.Detail = NavigationPageFactory.GetNavigationPage(new Dashboard(false));
            }

            master.IsGestureEnabled = true;

            MainPage = master;
        }

        protected override void OnStart ()
		{
			
        }

        protected override void OnSleep ()
        {
        }
        /// <summary>
        /// Broadcasts "Resume" with the App as sender so that subscribed pages can react when the
        /// app returns to the foreground.
        /// </summary>
        protected override void OnResume ()
        {
            MessagingCenter.Send(this, "Resume");
        }

        /// <summary>
        /// bUpdate goes to Database: true only creates and empties the ShoppingChartItem table,
        /// while false creates all four tables.
        /// </summary>
        public static void SetDatabaseConnection(string connection, bool bUpdate) {
            conn = new SQLiteConnection(connection, false);
            database = new Database(conn, bUpdate);
        }

        public static Database Db
        {
            get
            {
                return database;
            }
        }

    }

    public class DbVersion {
        [PrimaryKey]
        public int Id { get; set; }
        public int Version { get; set; }
    }

	public class Settings {
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string Language { get; set; }
    }

	public class User {
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string Email { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
		public int userType { get; set; }
		public bool KeepLoggedOut { get; set; }
        public bool Accepted { get; set; }

    }

    public class ShoppingChartItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ItemID { get; set; }
        public string Item { get; set; }
        public string ItemMT { get; set; }
        public string Description { get; set; }
        public string DescriptionMT { get; set; }
        public string Thumbnail { get; set; }
        public string Photo { get; set; }
        public int Amount { get; set; }
        public int AmountLeft { get; set; }
        public bool DepositRequired { get; set; }
        public double Deposit { get; set; }
        public double Price { get; set; }
    }

}
