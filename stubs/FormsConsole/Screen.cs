// Part of the stand-in for a Xamarin.Forms platform: keeps the shown page, raises the page and
// row events a real platform raises, loads web views, and turns the page into text and the
// user's commands into taps and typing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace FormsConsole
{
    class Screen
    {
        static readonly PropertyInfo platformEnabled =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        readonly UiContext ui;
        Application app;
        TextWriter output;
        Page mainPage, shownPage;
        AlertArguments question;
        readonly ConditionalWeakTable<object, object> appearedRows = new ConditionalWeakTable<object, object>();
        readonly ConditionalWeakTable<WebView, WebPage> webPages = new ConditionalWeakTable<WebView, WebPage>();
        readonly List<(string Text, Action Tap)> targets = new List<(string, Action)>();
        readonly List<View> inputs = new List<View>();
        List<string> lines = new List<string>();

        class WebPage
        {
            public string Source;
            public string Text = "";
        }

        public Screen(UiContext ui)
        {
            this.ui = ui;
        }

        public void Start(Application app, TextWriter output)
        {
            this.app = app;
            this.output = output;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            Settle();
        }

        void OnAlert(Page page, AlertArguments args)
        {
            // An alert with no accept button is printed and answered false at once, where a real
            // platform shows a dialog and waits for the user to dismiss it.
            if (args.Accept == null)
            {
                output.WriteLine("ALERT: " + args.Title + ": " + args.Message + " [" + args.Cancel + "]");
                args.SetResult(false);
                return;
            }
            question = args;
        }

        /// <summary>
        /// Runs the UI thread until nothing is left to do, raising the events that the change of
        /// page or the rows now shown call for, then shows the page.
        /// </summary>
        public void Settle()
        {
            for (int round = 0; round < 200; round++)
            {
                ui.Pump(() => question != null, 70000);
                if (question != null || ui.Quitting || !Sync())
                    break;
            }
            Show();
        }

        static Page Leaf(Page page)
        {
            if (page is MasterDetailPage master)
                return Leaf(master.Detail);
            if (page is NavigationPage navigation)
                return Leaf(navigation.CurrentPage);
            return page;
        }

        IReadOnlyList<Page> Modals => app.MainPage?.Navigation.ModalStack ?? (IReadOnlyList<Page>)new Page[0];

        static void EnablePlatform(Page page)
        {
            if (page == null)
                return;
            if (!(bool)platformEnabled.GetValue(page))
                platformEnabled.SetValue(page, true);
            if (page is MasterDetailPage master)
            {
                EnablePlatform(master.Master);
                EnablePlatform(master.Detail);
            }
            if (page is NavigationPage navigation)
                foreach (var child in navigation.Navigation.NavigationStack)
                    EnablePlatform(child);
        }

        /// <summary>
        /// Returns true when it raised anything, so that the UI thread runs again.
        /// </summary>
        bool Sync()
        {
            bool changed = false;
            if (app.MainPage != mainPage)
            {
                // A new main page drops the pages shown modally over the old one.
                while (Modals.Count > 0)
                    app.MainPage.Navigation.PopModalAsync(false);
                mainPage = app.MainPage;
                changed = true;
            }
            EnablePlatform(mainPage);
            foreach (var modal in Modals)
                EnablePlatform(modal);
            var top = Modals.LastOrDefault() ?? mainPage;
            var leaf = Leaf(top);
            if (leaf != shownPage)
            {
                shownPage?.SendDisappearing();
                shownPage = leaf;
                leaf?.SendAppearing();
                changed = true;
            }
            if (leaf != null)
                changed |= Raise(leaf);
            return changed;
        }

        /// <summary>
        /// Raises the appearing of list rows now shown for the first time and loads the web views
        /// given a new address.
        /// </summary>
        bool Raise(Element element)
        {
            bool changed = false;
            if (element is VisualElement visual && !visual.IsVisible)
                return false;
            if (element is ListView list)
            {
                var rows = Rows(list);
                for (int i = 0; i < rows.Count; i++)
                {
                    var item = rows[i].BindingContext;
                    // Each item object appears only once for as long as it lives, where a real
                    // list raises ItemAppearing again each time the row scrolls back into view.
                    if (item == null || appearedRows.TryGetValue(item, out _))
                        continue;
                    appearedRows.Add(item, list);
                    list.SendCellAppearing(rows[i]);
                    changed = true;
                }
            }
            if (element is WebView web && web.Source is UrlWebViewSource url)
            {
                var page = webPages.GetOrCreateValue(web);
                if (page.Source != url.Url)
                {
                    page.Source = url.Url;
                    Navigate(web, page, url.Url);
                    changed = true;
                }
            }
            foreach (var child in Children(element))
                changed |= Raise(child);
            return changed;
        }

        /// <summary>
        /// Loads an address as a browser would: Navigating, the GET of a loopback address,
        /// Navigated, then the redirect the answer asks for. An address off this machine is not
        /// fetched: it gets Navigated with a failure.
        /// </summary>
        async void Navigate(WebView web, WebPage page, string address)
        {
            var controller = (IWebViewController)web;
            var source = new UrlWebViewSource { Url = address };
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, address);
            controller.SendNavigating(navigating);
            if (navigating.Cancel)
                return;
            var uri = new Uri(address);
            // Only loopback addresses are fetched, where a real WebView loads any address it is
            // given.
            if (!uri.IsLoopback)
            {
                page.Text = "(cannot reach " + uri.Host + ")";
                controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, address, WebNavigationResult.Failure));
                return;
            }
            HttpResponseMessage response;
            try
            {
                using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    response = await client.GetAsync(uri);
                    // The page becomes text with its tags stripped, and no script in it runs,
                    // unlike a real WebView, which renders the HTML and runs its scripts.
                    page.Text = PlainText(await response.Content.ReadAsStringAsync());
                }
            }
            catch (HttpRequestException e)
            {
                page.Text = "(" + e.Message + ")";
                controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, address, WebNavigationResult.Failure));
                return;
            }
            controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, address, WebNavigationResult.Success));
            int status = (int)response.StatusCode;
            if (status >= 300 && status < 400 && response.Headers.Location != null)
                Navigate(web, page, new Uri(uri, response.Headers.Location).ToString());
        }

        static string PlainText(string html) => Regex.Replace(Regex.Replace(html, "<[^>]*>", " "), @"\s+", " ").Trim();

        static IEnumerable<Element> Children(Element element)
        {
            if (element is ContentPage content)
                return content.Content == null ? new Element[0] : new Element[] { content.Content };
            if (element is Grid grid)
                return grid.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
            if (element is ILayoutController layout)
                return layout.Children;
            return new Element[0];
        }

        /// <summary>
        /// Every item counts as shown, and each call builds a new cell from the template for it,
        /// where a real list creates cells only for the rows on screen and reuses them.
        /// </summary>
        static List<Cell> Rows(ListView list)
        {
            var rows = new List<Cell>();
            if (list.ItemsSource == null)
                return rows;
            foreach (var item in list.ItemsSource)
            {
                var cell = (Cell)list.ItemTemplate.CreateContent();
                cell.Parent = list;
                cell.BindingContext = item;
                rows.Add(cell);
            }
            return rows;
        }

        static string Text(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        static string CellText(Cell cell)
        {
            if (cell is TextCell textCell)
                return textCell.Text;
            if (cell is ViewCell viewCell)
                return string.Join(" | ", Labels(viewCell.View).Where(t => !string.IsNullOrWhiteSpace(t)));
            return cell.ToString();
        }

        static IEnumerable<string> Labels(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is Label label)
                yield return Text(label);
            foreach (var child in Children(element))
                foreach (var text in Labels(child))
                    yield return text;
        }

        static string ImageName(Image image)
        {
            if (image.Source is FileImageSource file)
                return file.File;
            if (image.Source is UriImageSource uri)
                return uri.Uri.ToString();
            return "image";
        }

        static string OneLine(string text) => (text ?? "").Replace("\r", "").Replace('\n', ' ');

        void Show()
        {
            lines = new List<string>();
            targets.Clear();
            inputs.Clear();
            if (shownPage != null)
            {
                lines.Add("==== " + OneLine(shownPage.Title) + " ====");
                Render(shownPage);
            }
            if (Modals.Count == 0 && mainPage is MasterDetailPage master && master.IsPresented)
            {
                lines.Add("---- menu ----");
                Render(master.Master);
            }
            if (question != null)
                lines.Add("QUESTION: " + question.Title + ": " + question.Message + " [" + question.Accept + " / " + question.Cancel + "]");
            foreach (var line in lines)
                output.WriteLine(line);
            output.Flush();
        }

        static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static void Tap(View view)
        {
            foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                gesture.SendTapped(view);
        }

        void Render(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    var text = OneLine(Text(label));
                    if (string.IsNullOrWhiteSpace(text))
                        break;
                    if (Tappable(label))
                    {
                        lines.Add("<" + text + ">");
                        targets.Add((text, () => Tap(label)));
                    }
                    else
                        lines.Add(text);
                    break;
                case Button button:
                    lines.Add("[" + button.Text + "]" + (button.IsEnabled ? "" : " (disabled)"));
                    if (button.IsEnabled)
                        targets.Add((button.Text, () => ((IButtonController)button).SendClicked()));
                    break;
                case Image image:
                    if (Tappable(image))
                    {
                        var name = ImageName(image);
                        lines.Add("<image " + name + ">");
                        targets.Add((name, () => Tap(image)));
                    }
                    break;
                case SearchBar search:
                    inputs.Add(search);
                    lines.Add("(" + inputs.Count + ") search [" + search.Placeholder + "]: " + search.Text);
                    break;
                case Entry entry:
                    inputs.Add(entry);
                    lines.Add("(" + inputs.Count + ") [" + entry.Placeholder + "]: " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text)
                        + (entry.IsEnabled && !entry.InputTransparent ? "" : " (read only)"));
                    break;
                case Editor editor:
                    inputs.Add(editor);
                    lines.Add("(" + inputs.Count + ") editor: " + editor.Text);
                    break;
                case Switch toggle:
                    inputs.Add(toggle);
                    lines.Add("(" + inputs.Count + ") switch: " + (toggle.IsToggled ? "on" : "off"));
                    break;
                case Stepper stepper:
                    inputs.Add(stepper);
                    lines.Add("(" + inputs.Count + ") stepper: " + stepper.Value + " (" + stepper.Minimum + " to " + stepper.Maximum + ")");
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        lines.Add("(loading...)");
                    break;
                case WebView web:
                    if (web.Source is HtmlWebViewSource html)
                        lines.Add(PlainText(html.Html));
                    else if (web.Source is UrlWebViewSource url)
                    {
                        lines.Add("web: " + url.Url);
                        if (webPages.TryGetValue(web, out var page))
                            lines.Add(page.Text);
                    }
                    break;
                case Map map:
                    foreach (var pin in map.Pins)
                        lines.Add("pin: " + pin.Label + " (" + pin.Position.Latitude.ToString(CultureInfo.InvariantCulture) + ", "
                            + pin.Position.Longitude.ToString(CultureInfo.InvariantCulture) + ")");
                    break;
                case ListView list:
                    var rows = Rows(list);
                    for (int i = 0; i < rows.Count; i++)
                    {
                        int index = i;
                        var row = OneLine(CellText(rows[i]));
                        lines.Add("- " + row);
                        targets.Add((row, () => list.NotifyRowTapped(index, rows[index])));
                    }
                    break;
                case TableView table:
                    var model = ((ITableViewController)table).Model;
                    for (int section = 0; section < model.GetSectionCount(); section++)
                        for (int row = 0; row < model.GetRowCount(section); row++)
                        {
                            int s = section, r = row;
                            var cellText = OneLine(CellText((Cell)model.GetItem(section, row)));
                            lines.Add("  * " + cellText);
                            targets.Add((cellText, () => model.RowSelected(s, r)));
                        }
                    break;
                default:
                    foreach (var child in Children(element))
                        Render(child);
                    break;
            }
        }

        public void Command(string line)
        {
            var parts = line.Split(new[] { ' ' }, 2);
            var verb = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            if (question != null && verb != "answer")
                throw new InvalidOperationException("answer the question first");
            switch (verb)
            {
                case "tap":
                    var target = targets.FirstOrDefault(t => string.Equals(t.Text?.Trim(), rest, StringComparison.OrdinalIgnoreCase));
                    if (target.Tap == null)
                        target = targets.FirstOrDefault(t => t.Text != null && t.Text.IndexOf(rest, StringComparison.OrdinalIgnoreCase) >= 0);
                    if (target.Tap == null)
                        throw new InvalidOperationException("nothing to tap named " + rest);
                    target.Tap();
                    break;
                case "type":
                    var typed = rest.Split(new[] { ' ' }, 2);
                    var field = Input(typed[0]);
                    if (!field.IsEnabled || field.InputTransparent)
                        throw new InvalidOperationException("field " + typed[0] + " is read only");
                    ((InputView)field).Text = typed.Length > 1 ? typed[1] : "";
                    break;
                case "search":
                    var bar = inputs.OfType<SearchBar>().FirstOrDefault() ?? throw new InvalidOperationException("no search bar");
                    // Stands for typing the whole text and then pressing the keyboard's search
                    // key, in that order, so the search handler sees the new text.
                    bar.Text = rest;
                    ((ISearchBarController)bar).OnSearchButtonPressed();
                    break;
                case "toggle":
                    var toggle = Input(rest) as Switch ?? throw new InvalidOperationException("not a switch");
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case "step":
                    var stepped = rest.Split(' ');
                    var stepper = Input(stepped[0]) as Stepper ?? throw new InvalidOperationException("not a stepper");
                    // Any value is set at once, where a real stepper only moves by its Increment
                    // on each tap.
                    stepper.Value = double.Parse(stepped[1], CultureInfo.InvariantCulture);
                    break;
                case "menu":
                    var master = mainPage as MasterDetailPage ?? throw new InvalidOperationException("no menu");
                    master.IsPresented = !master.IsPresented;
                    break;
                case "back":
                    var top = Modals.LastOrDefault() ?? mainPage;
                    // When the top page does not handle back and there is no modal to pop, nothing
                    // happens here, where on Android an unhandled back press closes the app.
                    if (!top.SendBackButtonPressed() && Modals.Count > 0)
                        app.MainPage.Navigation.PopModalAsync();
                    break;
                case "answer":
                    var asked = question ?? throw new InvalidOperationException("no question to answer");
                    if (string.Equals(rest, asked.Accept, StringComparison.OrdinalIgnoreCase))
                        asked.SetResult(true);
                    else if (string.Equals(rest, asked.Cancel, StringComparison.OrdinalIgnoreCase))
                        asked.SetResult(false);
                    else
                        throw new InvalidOperationException("answer " + asked.Accept + " or " + asked.Cancel);
                    question = null;
                    break;
                default:
                    throw new InvalidOperationException("commands: tap TEXT, type N TEXT, search TEXT, toggle N, step N VALUE, menu, back, answer TEXT, quit");
            }
        }

        View Input(string number)
        {
            if (!int.TryParse(number, out var n) || n < 1 || n > inputs.Count)
                throw new InvalidOperationException("no field " + number);
            return inputs[n - 1];
        }
    }
}
