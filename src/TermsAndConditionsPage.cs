/*
 * Builds a terms-of-use page: a coloured heading row above a web view that renders one HTML
 * document held in string literals. The document is a viewport meta tag, then a per-platform style
 * block carrying App.TextColorRef and App.HtmlSize, then either an English or a Maltese body. The
 * local bEnglish flag picks both that body and the heading text. The back button returns to the
 * dashboard.
 */
using System;
using Xamarin.Forms;

namespace AgricultureApp
{
    public class TermsAndConditionsPage : BasePage
    {
        public TermsAndConditionsPage()
        {
            // The page title is the shared App.Title, the same one the language page uses.
            Title = App.Title;

            // One flag drives both language choices below, the HTML body and the heading label, so
            // the two always agree with each other.
            bool bEnglish = true;

            // FillAndExpand lets the web view take the vertical space left over in its
            // StackLayout.
            var content = new AgricultureApp.Controls.CustomWebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The source is filled further down with whichever body the flag selects.
            var html = new HtmlWebViewSource();
            // Style for platforms other than iOS. The colour is spliced into rgb(...), so
            // App.TextColorRef must hold the component list itself; for example "51,51,51" gives
            // color: rgb(51,51,51). The font size is App.HtmlSize turned into text with ToString
            // and written after font-size: with nothing appended to it.
            var style = "<head><style>"+
                " body, p, h1 {font-family: 'Roboto';color: rgb("+App.TextColorRef+");}" +
                " body { font-size: "+App.HtmlSize.ToString()+"}" +
                "</style></head>";
            // Built by the same rules as the block above and differing only in the font family:
            // San Francisco with a sans-serif fallback, where the other block names Roboto alone.
            var style2 = "<head><style>" +
                " body, p, h1 {font-family: 'San Francisco', sans-serif;color: rgb(" + App.TextColorRef + ");}" +
                " body { font-size: " + App.HtmlSize.ToString() + "}" +
                "</style></head>";
            // Only a RuntimePlatform of exactly "iOS" gets the San Francisco style; Android and
            // every other platform get the Roboto one.
            var styleText = Device.RuntimePlatform.Equals("iOS") ? style2 : style;
            // English body, with each group of clauses in a justified p element. The "\n\n"
            // sequences inside a paragraph are ordinary whitespace in HTML, so they do not break
            // lines when rendered; only the p tags separate blocks. When editing the wording, keep
            // the inner double quotes escaped so the C# literal still compiles.
            var ENHtml = "<html><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">"
                + styleText +
                "<body>" +
                "<p align=\"justify\">" +
                "“MobileApp” means the software application provided by us which enables access to Government services on mobile devices including any other software or documentation which enables the use of the software application and any upgrades thereto made available from time to time. " +
                "\n\nWe hereby grant you a non-exclusive, non-transferable, royalty-free, revocable licence to use the MobileApp for your personal use in accordance with these terms and conditions. We licence use of the MobileApp to you on the basis of these terms and conditions and subject to any rules or policies applied by any appstore provider or operator from whose site the MobileApp has been downloaded (‘Appstore’).</p>" +
                "<p align=\"justify\">" +
                "All trademarks, copyright, database rights and other intellectual property rights of any nature in the MobileApp together with the underlying software code are owned either directly by us or by our licensors. We do not sell the MobileApp to you. We remain the owners of the MobileApp at all times." +
                "\n\n" +
                "The MobileApp  is currently made available to you free of charge for your personal, non-commercial use. We reserve the right to amend or withdraw the MobileApp or charge for the MobileApp or service provided to you, at any time and for any reason.</p>" +
                "<p align=\"justify\">" +
                "You acknowledge that the terms of agreement with your respective mobile network provider (‘Mobile Provider’) will  continue to apply when using the MobileApp. As a result, you may be charged by the Mobile Provider for access to network connection services for the duration of the connection while accessing the MobileApp or any such third party charges as may arise. You accept responsibility for any such charges that arise. " +
                "\n \n" +
                "If you are not the bill payer for the mobile telephone or handheld device being used to access the MobileApp, you will be assumed to have received permission from the bill payer for using the MobileApp." +
                "\n\n" +
                "You will not, nor allow third parties on your behalf to (a) attempt to copy, reproduce, alter, modify, reverse engineer, disassemble, decompile, transfer, exchange or translate the MobileApp; or (b) create derivative works of the MobileApp of any kind whatsoever. </p>" +
                "<p align=\"justify\">" +
                "We shall use all reasonable efforts for the MobileApp to be fully functional and deliver a homogenous user experience where a) this is technically feasible and b) on devices (i) that are considered mainstream; (ii) having a mainstream operating system; (iii) having the software stack configured as supported by the original device vendor; (iv) having the operating system patched with the latest updates." +
                "\n\n"+
                "We do not accept any responsibility whatsoever for unavailability of the MobileApp or any difficulty or inability to download or access content or any other communication system failure which may result in the MobileApp being unavailable. " +
                "\n\n" +
                "You acknowledge the MobileApp may be affected by factors which are beyond our reasonable control including but not limited to the internet and mobile networks which directly impact the quality and availability of the MobileApp. </p>" +
                "<p align=\"justify\">" +
                "From time to time updates to the MobileApp may be issued through the Appstore. Depending on the update, you may not  be able to use the MobileApp until you have downloaded or streamed the latest version of the MobileApp and accepted any new terms." +
                "\n\n"+
                "We will not be responsible for any support or maintenance for the MobileApp. </p>" +
                "<p align=\"justify\">" +
                "The version of the MobileApp may be upgraded from time to time to add support for new functions and services.</p>" +
                "<p align=\"justify\">" +
                "We may terminate use of the MobileApp at any time by giving notice of termination to you. Upon any termination: (a) the rights and licenses granted to you herein shall terminate; (b) you must cease all use of the MobileApp. </p>" +
                "<p align=\"justify\">" +
                "Without prejudice to the other terms on limitation of liability and disclaimer of warranties set out within, we are not liable to you for any damage or alteration to your equipment including but not limited to computer equipment, handheld device or mobile telephones as a result of the installation or use of the MobileApp. </p>" +
                "<p align=\"justify\">" +
                "The downloading of other applications, any technical faults, misuse of your device, battery life, connectivity issues, and any other factors may arise beyond any reasonable control. In this regard, we shall not be held liable in the event of any technical malfunctions of the MobileApp arising from any of the aforementioned factors during the usage.</p>" +
                "</body></html>";
            // Maltese body, built the same way and sharing the style block; its paragraphs hold
            // several clauses each, and the "\n" in the strings again renders as plain whitespace.
            // Letters such as ħ, ġ and ż are written directly in the literals, so the source file
            // encoding has to keep them intact.
            var MTHtml = "<html><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">" +
                styleText +
                "<body>" +
                "<p align=\"justify\"><p align=\"justify\">"+
                "MobileApp tfisser li is-software mgħoti minna tippermetti aċċess għall servizzi tal-Gvern fuq apparat  tal-mobajl li jinkludu kull software jew dokumentazzjoni oħra li tippermetti l-użu tal-applikazzjoni ta' softwer u kull aġġornamenti għalihom disponibbli minn żmien għal żmien.</p>"+
                "<p align=\"justify\">"+
                "Aħna nagħtu liċenzja mhux esklussiva, mhux trasferibbli, ħielsa mir-royalties, liċenzja revokabbli li jużaw il-MobileApp għall-użu personali tiegħek skond dawn it-termini u kundizzjonijiet."+ 
                "\n"+
                "Aħna naghtu liċenzja għall użu tal-MobileApp lilek fuq bażi ta dawn it-termini u l-kondizzjonijiet u suġġett għal kwalunkwe regoli jew proceduri ipprattakati minn kwalunkwe fornitur appstore jew operatur li mis-sit tal-MobileApp kien tniżżel (\"Appstore\"). "+
                "Trademarks, drittijiet tal awtur, id-drittijiet kollha tad-database u drittijiet oħra ta’ kull xorta fuq il-MobileApp flimkien mal-kodiċi ta' softwer sottostanti huma proprjetà jew direttament minna jew minn konċedenti tagħna."+
                "Aħna ma nbiegħux l-MobileApp lilek."+
                "Aħna nibqgħu sidien tal-MobileApp dejjem."+
                "Il - MobileApp bħalissa hija disponibbli għalik mingħajr ħlas jekk tintuża għal raġunijiet personali u mhux kummerċjali."+
                "Nirriżervaw id-dritt li nemendaw jew nneħħu l - MobileApp jew li jintagħlab ħlas għal MobileApp jew servizzi mogħtija lilek fi kwalunkwe ħin u għal kwalunkwe raġuni."+ 
                "Il - ftehim mal - fornitur tan - netwerk mobbli(\" Mobile provider\") rispettiv tiegħek ser ikompli japplika meta tintuża l MobileApp. </p>"+
                "<p align=\"justify\">"+
                "Riżultat ta’ dan, inti tista tiġi mitlub ħlas mill-fornitur mobbli tiegħek għal aċċess għas servizz ta' konnessjoni man-netwerk tul il-konnessjoni filwaqt li taċċessa l-MobileApp jew xi mobile app ta’ terzi persuni li jista jkun hemm bżonn. Int mistenni terfa ir-responsabbilta tiegħek għal kwalunkwe spejjeż li jistgħu jinqalgħu. " +
                "Jekk inti m'intix responsabbli għall ħlas tal - kont tat - telefown ċellulari jew apparat elettroniku ieħor li jintuża biex tiġi aċċessata il - MobileApp inti ser tkun preżunt li rċevejt il - permess ta’ min iħallas il - kont tat - telefown ċellulari."+
                "Int marbut li ma thallix terzi persuni f’ismek li ma jagħmlux (a)tentattiv li jikkopjaw, jirriproduċu, jibdlu, jimmodifikaw, ‘reverse engineer’, jaqsmu f’biċċiet, jiddekompilaw, jitrasferixxu, jibdlu jew jittraduċu l - MobileApp; jew(b) joħolqu xogħlijiet tal - MobileApp ta' kull tip. "+
                "Aħna nintrabtu li nagħmlu kull sforz raġonevoli li il-MobileApp tkun kompletament funzjonali u tagħti esperjenza komuni lil uteni,fejn dan huwa a) teknikament fattibbli u b) fuq mezzi (i) li huma kkunsidrati ġeneriċi; (ii) li jkollha sistema operattiva ewlenija; (iii) li is-software  ikun ikkonfigurat kif mibjugħ oriġinalment mat-tagħmir eletroniku; (iv) is-sistema operattiva għandha tkun aġġornata. Aħna ma naċċettaw l-ebda responsabbiltà għall indisponibbiltà tal-MobileApp jew kwalunkwe diffikultà jew inabbiltà biex jitniżżel xi kontenut  jew aċċess għal mobile app jew kwalunkwe nuqqas ieħor fis-sistema ta' komunikazzjoni li jistgħu jirriżultaw li il-MobileApp ma tkunx disponibbli."+
                "Inti tirrikonoxxi li il-MobileApp tista tiġi affettwata minn fatturi li huma lil hinn min kontroll raġonevoli tagħna inklużi iżda mhux limitati għall internet u l - kwalità u d-disponibbiltà fuq netwerks mobbli li jkollhom impatt direttament tal-MobileApp."+
                "Minn żmien għal żmien aġġornamenti tal - MobileApp jistgħu jinħarġu mill - Appstore."+
                "Skond l - aġġornament, jista jkun li inti ma tkunx tista tuża l - MobileApp sakemm jitniżżel l - aħħar verżjoni tal-MobileApp u jiġi aċċettat kwalunkwe termini ġodda. <p>"+
                "<p align=\"justify\">"+
                "Aħna mhux se nkunu responsabbli għal kwalunkwe sapport jew manutenzjoni għall - MobileApp."+
                "Il - verżjoni tal - MobileApp tista tiġi aġġornata min żmien għal żmien biex jiżdied l-appoġġ għall - funzjonijiet u servizzi ġodda."+
                "Aħna nistgħu ntemmu l-użu tal - MobileApp fi kwalunkwe ħin billi jingħatalek avviż ta’ terminazzjoni."+
                "Ma kull terminazzjoni: (a)id - drittijiet u liċenzji mogħtija lilek jiġu itterminati; (b)trid twaqqaf kull użu tal-MobileApp."+
                "Bla preġudizzju għall termini oħra dwar il-limitazzjoni tar - responsabbiltà u ċaħda ta garanziji stabbiliti, aħna mahniex responsabbli ghal kwalunkwe ħsara jew modifika fit - tagħmir tiegħek li jinkludi iżda mhux limitati għall tagħmir ta’ kompjuter, apparat elektroniku ieħor jew telefowns ċellulari b’ riżultat tal installazzjoni jew l - użu tal - MobileApp.</p>"+
                "<p align=\"justify\">"+
                "Tniżżil ta' apps oħra, b'xi difetti tekniċi, użu ħażin ta' tagħmir tiegħek, ħajja tal-batterija, kwistjonijiet ta’ konnettività u kwalunkwe fattur ieħor li jistgħu jinqalgħu lil hinn minn kull kontroll raġonevoli.</p>"+
                "<p align=\"justify\">"+
                "F'dan ir-rigward, aħna ma nistgħux ninżammu responsabbli f’każ ta’ xi ħsarat tekniċi li jirriżultaw min kwalunkwe fattur msemmija hawn fuq waqt l-uzu ta’ din il mobile app.</p>" +
                "</body></html>";
            // HtmlWebViewSource renders the string directly. No BaseUrl is set, and the document
            // refers to no other files because its style is inline.
            html.Html = bEnglish? ENHtml : MTHtml;
            content.Source = html;
            // A fixed height request of 1000 units is added to FillAndExpand, so the view asks for
            // that height whatever the length of the chosen text.
            content.HeightRequest = 1000;

            // Padding around the web view is 5 on the left, 20 at the top, 10 on the right and 5
            // at the bottom.
            var stackLayout1 = new StackLayout { Padding = new Thickness(5, 20, 10, 5) };
            stackLayout1.Children.Add(content);
            // Heading grid: a 25-unit top spacer row, an Auto row sized to the title label and a
            // 10-unit bottom spacer, with a 10-unit column indenting the title. The language page
            // uses a star row here instead, while this Auto row keeps the header as tall as the
            // label plus 35 units.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The heading text comes from inline literals, not AppResources, so it follows
            // bEnglish rather than the resource culture the language page sets.
            var label = new CustomLabel
            {
                Text = bEnglish? "TERMS OF USE" : "TERMINI TAL-UŻU",
                FontSize = App.HeadingSize,
                TextColor = Color.White
            };
            // Column 1, row 1 is the title cell. The background colour is set on the grid itself,
            // so the spacer rows and the margin column are coloured as well.
            grid.Children.Add(label, 1, 1);
            grid.BackgroundColor = App.headerColor;

            // The header goes first and the padded web view second, stacked top to bottom as the
            // page content.
            var stackLayout1b = new StackLayout();
            stackLayout1b.Children.Add(grid);
            stackLayout1b.Children.Add(stackLayout1);

            Content = stackLayout1b;

        }
        /// <summary>
        /// Back navigation opens the dashboard and returns true, so the default back handling does
        /// not also run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((App)Application.Current).ShowMainPage(PageType.Dashboard);
            return true;
        }
    }
}
