/*
 * Builds a Xamarin.Forms home page with a search bar over a grid of tappable coloured rows, and
 * provides a static helper that fills a bilingual submission email template. The constructor
 * creates the search bar and loading indicator and then calls PopulateGrid, which rebuilds every
 * row, gesture and layout and replaces the page Content. PopulateGrid runs again on each Appearing
 * event and on each "Resume" message, both through UpdateData. The shopping cart row and its extra
 * grid row appear only while App.Db.ListShoppingItems() returns a non-empty list. Every row tap
 * returns early while loadingView.IsRunning is true. EmailTemplate.GetEmail reads a TemplateValues
 * object and replaces bracketed placeholders in an English or Maltese template.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using AgricultureApp.Controls;



namespace AgricultureApp
{
    public class Dashboard : BasePage
    {
        /// <summary>
        /// Created once in the constructor and placed into each freshly built stack, so the same
        /// search bar survives every rebuild. The tap handlers clear its text after navigation.
        /// </summary>
        CustomSearchBar searchbar;
        /// <summary>
        /// Shared across rebuilds. Every tap handler checks IsRunning first and ignores the tap
        /// while it is true.
        /// </summary>
        ActivityIndicator loadingView;
        Grid grid;
        /// <summary>
        /// Comes from the constructor argument and is cleared the first time OnAppearing sees it
        /// set.
        /// </summary>
        bool emailerror;
        /// <summary>
        /// The cart row views and the disclaimer label are fields because PopulateGrid recreates
        /// and reassigns them on every call.
        /// </summary>
        Image cartImg;
        CustomLabel labelCart;
        Image rightImg5;
        BoxView view5;
        CustomLabel label;

        /// <summary>
        /// Passing true makes the first appearance of the page show the email-failure alert once.
        /// </summary>
        public Dashboard(bool emailerror = false)
        {
            Title = App.Title;
            this.emailerror = emailerror;

            // bEnglish comes from BasePage and picks the English or Maltese placeholder.
            searchbar = new CustomSearchBar() { Placeholder = bEnglish ? "Search" : "Fittex"};
            searchbar.SearchButtonPressed += async (sender, e) =>
            {

                // Searches pass -1 and the typed text, while the trees and livestock rows pass 1
                // and 2 with empty text. The text is cleared only after PushAsync completes.
                await Navigation.PushAsync(new ItemSearchPage(-1, searchbar.Text), false);
                searchbar.Text = "";
            };

         
            // Created stopped, so tap handlers are not blocked until something sets IsRunning.
            loadingView = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = false
            };

            // Must run after searchbar and loadingView exist, because PopulateGrid places both
            // into the layout and its handlers read them.
            PopulateGrid();

            // Each "Resume" message sent with an App sender triggers OnResume, which rebuilds the
            // page.
            MessagingCenter.Subscribe<App>(this, "Resume", OnResume);
        }


        /// <summary>
        /// The flag is cleared before DisplayAlert, so the alert shows only on the first
        /// appearance. DisplayAlert is not awaited, so the method carries on at once.
        /// </summary>
        protected override void OnAppearing()
        {
      
            if (emailerror)
            {
                emailerror = false;
                DisplayAlert(App.Title, AppResources.FailedToSendEmail, "OK");

            }

            // Removing before adding keeps exactly one Page_Appearing subscription however often
            // OnAppearing runs. Without the removal, each appearance would add another handler and
            // rebuild the grid once per handler.
            this.Appearing -= Page_Appearing;
            this.Appearing += Page_Appearing;

        }

        /// <summary>
        /// Rebuilds the whole page through UpdateData whenever the page appears.
        /// </summary>
        private async void Page_Appearing(object sender, EventArgs e)
        {
            await UpdateData();
        }

        private async void OnResume(object sender)
        {
            // refresh list

            await UpdateData();

        }

        /// <summary>
        /// Rebuilds the page from scratch on every call. Rows 0–2 are fixed at 80 units, row 3 is
        /// an 80-unit cart row only when the shopping list is non-empty, and a final star row holds
        /// the disclaimer. For example, an empty cart gives four rows with the label in row 3, and
        /// one item gives five rows with the cart in row 3 and the label in row 4. The list is
        /// queried separately at each decision, so all four checks must agree.
        /// </summary>
        public void PopulateGrid()
        {

            // Left icons and right arrows for the three fixed rows are locals, because only the
            // cart row views are kept in fields.
            Image leftImg1 = new Image() , leftImg2 = new Image() , leftImg3 = new Image(),
              rightImg1 = new Image() , rightImg2 = new Image() , rightImg3 = new Image();


            leftImg1.Aspect = Aspect.AspectFit;
            leftImg1.Source = ImageSource.FromFile("livestock");
            leftImg1.HorizontalOptions = LayoutOptions.Center;
         
            leftImg2.Aspect = Aspect.AspectFit;
            leftImg2.Source = ImageSource.FromFile("extensionservices");
            leftImg2.HorizontalOptions = LayoutOptions.Center;
      

            leftImg3.Aspect = Aspect.AspectFit;
            leftImg3.Source = ImageSource.FromFile("trees");
            leftImg3.HorizontalOptions = LayoutOptions.Center;
        
            // Assigned to the field, so each rebuild replaces the previous cart image.
            cartImg = new Image();
            cartImg.Aspect = Aspect.AspectFit;
            cartImg.Source = ImageSource.FromFile("cart");
            cartImg.HorizontalOptions = LayoutOptions.Center;
        
            // right
            rightImg1.Source = ImageSource.FromFile("next");
            // The arrow images keep the default Aspect; only the left icons set AspectFit.
            rightImg1.HorizontalOptions = LayoutOptions.Center;
          
            // right
            rightImg2.Source = ImageSource.FromFile("next");
            rightImg2.HorizontalOptions = LayoutOptions.Center;
       
            // right
            rightImg3.Source = ImageSource.FromFile("next");
            rightImg3.HorizontalOptions = LayoutOptions.Center;
            
            // right
            rightImg5 = new Image();
            rightImg5.Source = ImageSource.FromFile("next");
            rightImg5.HorizontalOptions = LayoutOptions.Center;
          
        

            // Labels
            CustomLabel name1 = new CustomLabel() {
                Text = bEnglish ? "LIVESTOCK" : "BHEJJEM",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };


            // Both language branches use the same text.
            CustomLabel name2 = new CustomLabel() {
                Text = bEnglish ? "EXTENSION SERVICES" : "EXTENSION SERVICES",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            CustomLabel name3 = new CustomLabel() {
                Text = bEnglish ? "TREES & PLANTS" : "SIĠAR U PJANTI",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            // Takes its text from AppResources rather than the bEnglish choice used by the other
            // row labels.
            labelCart = new CustomLabel()
            {
                Text = AppResources.ShoppingCart,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            // Box views 
            BoxView view1 = new BoxView();
            // Each row has a full-width green BoxView behind its icon, label and arrow, which
            // gives every row a single tappable coloured band.
            view1.BackgroundColor = Color.FromHex("#86BC40");
            BoxView view2 = new BoxView();
            view2.BackgroundColor = Color.FromHex("#86BC40");
            BoxView view3 = new BoxView();
            view3.BackgroundColor = Color.FromHex("#86BC40");
            view5 = new BoxView();
            view5.BackgroundColor = Color.FromHex("#86BC40");

            grid = new Grid
            {
                RowSpacing = 10,
                ColumnSpacing = 10

            }
            ;

     

            // Three fixed 80-unit rows for livestock, extension services and trees.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80), });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80), });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80)});
            if (App.Db.ListShoppingItems().Count != 0)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });

            }
            // The last row takes the remaining height and holds the disclaimer label, whichever
            // index it ends up at.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });




            // The columns split the width 1:3:1. For example, 500 units minus two 10-unit gaps
            // leaves 480, giving 96, 288 and 96.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });



            // BoxViews are added before the icons and labels in the same cells, so those later
            // children draw on top of the green band.
            grid.Children.Add(view1, 0, 0);
            Grid.SetColumnSpan(view1, 3);
            grid.Children.Add(view2, 0, 1);
            Grid.SetColumnSpan(view2, 3);
            grid.Children.Add(view3, 0, 2);
            Grid.SetColumnSpan(view3, 3);
            // Uses the same non-empty check as the row definition above, so view5 only goes into
            // row 3 when that row exists.
            if (App.Db.ListShoppingItems().Count != 0)
            {
                grid.Children.Add(view5, 0, 3);
                Grid.SetColumnSpan(view5, 3);

                   
            }

            label = new CustomLabel();
            // The disclaimer is built from spans: "does not" or "ma jinkludux" is bold at
            // App.BodySize, and "location" or "post" is blue. The remaining paragraphs use
            // App.TextColor.
            FormattedString fr = new FormattedString();
            if (bEnglish)
            {
                fr.Spans.Add(new Span()
                {
                    Text = "Pricing "
                });
                fr.Spans.Add(new Span()
                {
                    Text = "does not ",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = App.BodySize
                });
                fr.Spans.Add(new Span()
                {
                    Text = "include delivery. Pickup needs to be done from the following "
                });


                fr.Spans.Add(new Span()
                {
                    Text = "location",
                    ForegroundColor = Color.Blue
                });
                fr.Spans.Add(new Span()
                {
                    Text = "."
                });
                fr.Spans.Add(new Span()
                {
                    Text = "\n\nTrees and Plants online shop is only available in Gozo. No Trees and Plants are currently being sold in Malta.",
                    ForegroundColor =App.TextColor
                });

                fr.Spans.Add(new Span()
                {
                    Text = "\n\nOpening Hours: Monday to Friday from 08:00 till 12:00.",
                    ForegroundColor = App.TextColor
                });
            }
            else
            {
                fr.Spans.Add(new Span()
                {
                    Text = "Il-prezzijiet "
                });
                fr.Spans.Add(new Span()
                {
                    Text = "ma jinkludux",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = App.BodySize
                });
                fr.Spans.Add(new Span()
                {
                    Text = " il-konsenja. Il-ġbir isir minn dan il-"
                });


                fr.Spans.Add(new Span()
                {
                    Text = "post",
                    ForegroundColor = Color.Blue
                });
                fr.Spans.Add(new Span()
                {
                    Text = "."
                });
                fr.Spans.Add(new Span()
                {
                    Text = "\n\nIl- bejh tas- Siġar u l- Pjanti huwa disponibbli biss f'Għawdex. Bħalissa mhu qed isir l-ebda bejħ ta’ Siġar u Pjanti f'Malta.",
                    ForegroundColor = App.TextColor
                });

                fr.Spans.Add(new Span()
                {
                    Text = "\n\nĦinijiet tal-ftuħ: Mit-Tnejn sal-Ġimgħa 08:00 sa 12:00.",
                    ForegroundColor = App.TextColor
                });
            }
            label.FormattedText = fr;
               
            label.HorizontalOptions = LayoutOptions.StartAndExpand;
            // The label's row index follows the cart row: index 4 when the cart row exists,
            // otherwise 3.
            if (App.Db.ListShoppingItems().Count != 0)
            {
                grid.Children.Add(label, 0, 4);
                Grid.SetColumnSpan(label, 3);
            }
            else
            {
                grid.Children.Add(label, 0, 3);
                Grid.SetColumnSpan(label, 3);
            }

            // The recognizer sits on the whole label, so tapping any part of the disclaimer, not
            // only the blue word, opens InformationPage.
            var informationGesture = new TapGestureRecognizer();
                informationGesture.NumberOfTapsRequired = 1;
            informationGesture.Tapped += async (s, e) =>
            {

                if (loadingView.IsRunning) { return; }
                await Navigation.PushAsync(new InformationPage(), false);
           
            };
            label.GestureRecognizers.Add(informationGesture);

            // Each fixed row puts its icon in column 0, its label in column 1 and its arrow in
            // column 2, on top of that row's BoxView.
            grid.Children.Add(leftImg1, 0, 0);
            grid.Children.Add(name1, 1, 0);
            grid.Children.Add(rightImg1, 2, 0);
          

     
            grid.Children.Add(leftImg2, 0, 1);
            grid.Children.Add(name2, 1, 1);
            grid.Children.Add(rightImg2, 2, 1);
          

           
            grid.Children.Add(leftImg3, 0, 2);
            grid.Children.Add(name3, 1, 2);
            grid.Children.Add(rightImg3, 2, 2);

            // The cart row is filled only under the same condition that added its row definition
            // and BoxView.
            if (App.Db.ListShoppingItems().Count != 0)
            {
                grid.Children.Add(cartImg, 0, 3);
                grid.Children.Add(labelCart, 1, 3);
                grid.Children.Add(rightImg5, 2, 3);
            }

            // Extension services

            var photoGesture = new TapGestureRecognizer();
            photoGesture.NumberOfTapsRequired = 1;
            // Opens AddPhotoPage for the extension services row. The search text is cleared once
            // the push has completed.
            photoGesture.Tapped += async (s, e) =>
            {
            
                if (loadingView.IsRunning) { return; }
                await Navigation.PushAsync(new AddPhotoPage(), false);

                searchbar.Text = "";

            };

            // Trees and Plants

            var treesGesture = new TapGestureRecognizer();
            treesGesture.NumberOfTapsRequired = 1;
            // The trees row opens ItemSearchPage with 1 and empty search text.
            treesGesture.Tapped += async (s, e) =>
            {

                if (loadingView.IsRunning) { return; }
                await Navigation.PushAsync(new ItemSearchPage(1, ""), false);
             
                searchbar.Text = "";

            };

            var livestockGesture = new TapGestureRecognizer();
            livestockGesture.NumberOfTapsRequired = 1;
            // The livestock row opens ItemSearchPage with 2 and empty search text.
            livestockGesture.Tapped += async (s, e) =>
            {

                if (loadingView.IsRunning) { return; }
                await Navigation.PushAsync(new ItemSearchPage(2, ""), false);
               
                searchbar.Text = "";

            };

            var unPaidGesture = new TapGestureRecognizer();
            unPaidGesture.NumberOfTapsRequired = 1;
            unPaidGesture.Tapped += async (s, e) =>
            {

                if (loadingView.IsRunning) { return; }
                 await Navigation.PushAsync(new UnpaidItemsPage(), false);
         
                searchbar.Text = "";

            };

            var cartGesture = new TapGestureRecognizer();
            cartGesture.NumberOfTapsRequired = 1;
            // Opens ShoppingCartPage from any view in the cart row.
            cartGesture.Tapped += async (s, e) =>
            {

                if (loadingView.IsRunning) { return; }
                await Navigation.PushAsync(new ShoppingCartPage(), false);
                searchbar.Text = "";
            };

            // The same recognizer is attached to the band, icon, label and arrow, so a tap
            // anywhere in the row behaves the same.
            view1.GestureRecognizers.Add(livestockGesture);
            leftImg1.GestureRecognizers.Add(livestockGesture);
            name1.GestureRecognizers.Add(livestockGesture);
            rightImg1.GestureRecognizers.Add(livestockGesture);

            view2.GestureRecognizers.Add(photoGesture);
            leftImg2.GestureRecognizers.Add(photoGesture);
            name2.GestureRecognizers.Add(photoGesture);
            rightImg2.GestureRecognizers.Add(photoGesture);

            view3.GestureRecognizers.Add(treesGesture);
            leftImg3.GestureRecognizers.Add(treesGesture);
            name3.GestureRecognizers.Add(treesGesture);
            rightImg3.GestureRecognizers.Add(treesGesture);

            // The cart views get their recognizer even when the cart row was not added to the
            // grid.
            view5.GestureRecognizers.Add(cartGesture);
            cartImg.GestureRecognizers.Add(cartGesture);
            labelCart.GestureRecognizers.Add(cartGesture);
            rightImg5.GestureRecognizers.Add(cartGesture);



            // Top padding is 30 on iOS and 20 elsewhere; IsIOS comes from BasePage.
            var stack = new StackLayout
            {
                Padding = new Thickness(10, IsIOS() ? 30 : 20, 10, 10),
                Children =
                        {  searchbar,
                            grid
                        },
            };

       
            // The AbsoluteLayout stacks loadingView over the page content so the indicator can sit
            // in the centre above the rows.
            AbsoluteLayout absLayout = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(
                0f,
                0f,
                AbsoluteLayout.AutoSize,
                AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            // Proportional position 0.5, 0.5 with auto size centres the indicator in the layout.
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // With AbsoluteLayoutFlags.All, the rectangle 0, 0, 1, 1 makes the stack fill the
            // layout's full width and height.
            absLayout.Children.Add(stack, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            absLayout.Children.Add(loadingView);

            // Setting Content discards the previous view tree, which is why the cart rows and
            // label are rebuilt rather than updated. The ScrollView lets the page scroll when the
            // rows and disclaimer exceed the screen height.
            this.Content = new ScrollView()
            {
                Content = absLayout
            };


       

        }


        /// <summary>
        /// Contains no await, so the rebuild runs synchronously on the caller's thread and the
        /// returned task is already complete with true.
        /// </summary>
        async Task<bool> UpdateData()
        {

            PopulateGrid();


            return true;
        }


    }






    /// <summary>
    /// Plain data that GetEmail reads. The name and telephone may be null or empty, and the
    /// coordinates default to 0.
    /// </summary>
    public class TemplateValues
    {
        public string namesurname;
        public string telephoneno;

        public string description;

        public double latitiude;
        public double longitude;



    }

    /// <summary>
    /// Holds no state; all of its work is done in the static GetEmail.
    /// </summary>
    public class EmailTemplate
    {



        public EmailTemplate()
        {

        }


        /// <summary>
        /// Chooses the English or Maltese template from the English flag, then replaces each
        /// bracketed placeholder in turn. For example, the name "A B" with an empty telephone
        /// yields "Name &amp; Surname : A B" and "Telephone No: ".
        /// </summary>
        public static string GetEmail(TemplateValues values, bool English)
        {

            string email = "";

            if (English)
            {
                email = "Submission Form [DATE]\n\n" +
                 "Name & Surname : [NAMESURNAME]\n\n"
               + "Telephone No: [TELEPHONENO]\n\n"
               + "Latitude: [LATITUDE]\n\n"
               + "Longitude:[LONGITUDE]\n\n"
               + "Description :\n\n" +
               "[DESCRIPTION]";
            }
            else
            {
                email = "Formola [DATE]\n\n" +
                  "Isem u kunjom : [NAMESURNAME]\n\n"
                + "Numru tat-telefon: [TELEPHONENO]\n\n"
                + "Latitudni: [LATITUDE]\n\n"
                + "Lonġitudni:[LONGITUDE]\n\n"
                + "Deskrizzjoni :\n\n" +
                "[DESCRIPTION]";
            }
            
            DateTime date = DateTime.Now;
            // The date has no zero padding: day 5 and month 3 give "5/3/" followed by the
            // four-digit year, using local time from DateTime.Now.
            email = email.Replace("[DATE]", date.Day.ToString() + "/" + date.Month.ToString() + "/" + date.Year.ToString());


            // A null or empty name is replaced with "", so the placeholder never stays in the
            // text.
            if (!string.IsNullOrEmpty(values.namesurname))
            {
                email = email.Replace("[NAMESURNAME]", values.namesurname);
            }
            else
            {
                email = email.Replace("[NAMESURNAME]", "");
            }

            if (!string.IsNullOrEmpty(values.telephoneno))
            {
                email = email.Replace("[TELEPHONENO]", values.telephoneno);

            }
            else
            {
                email = email.Replace("[TELEPHONENO]", "");

            }

            // String.Replace removes the placeholder when the new value is null, so a missing
            // description leaves an empty section.
            email = email.Replace("[DESCRIPTION]", values.description);

            // double.ToString uses the current culture, so under a comma-decimal culture 36.04
            // becomes "36,04".
            email = email.Replace("[LATITUDE]", values.latitiude.ToString());
            email = email.Replace("[LONGITUDE]", values.longitude.ToString());

            return email;
        }




    }


}
