// The phone stand-in: starts the app as a phone head does, shows the screen as text with numbered
// items, and takes typed taps, text, back, sleep and resume, and the web view's part.
using System.Text;
using Core.Models;
using Core.Security;
using Core.Services;
using FreshMvvm;
using PrineNo.PageHandlers;
using Rg.Plugins.Popup.Services;
using SharedLogic;
using Xamarin.Forms;

namespace PrineNo.Host
{
    /// <summary>
    /// Keeps the app, its screen and all typed input on one MainThread; every public entry point
    /// enters Main's scope before it touches the app.
    /// </summary>
    public sealed class Phone
    {
        /// <summary>
        /// The numbered actions of the last Screen call, where item N sits at index N-1; each
        /// Screen call rebuilds the list, so a typed number means the screen as last drawn.
        /// </summary>
        readonly List<(string Text, Action<string> Act)> _items = new();
        /// <summary>
        /// The page that was last sent Appearing; Settle compares the current top page with it, so
        /// each page change raises Disappearing and Appearing exactly once.
        /// </summary>
        Page _appearing;

        public MainThread Main { get; }
        public ConsoleDialogs Dialogs { get; } = new();
        public WebViews WebViews { get; }
        public App App { get; private set; }
        public bool Closed { get; private set; }

        /// <summary>
        /// Private, so a Phone only comes from Start, which registers the platform with this
        /// instance's Main before any app exists.
        /// </summary>
        Phone()
        {
            Main = new MainThread();
            WebViews = new WebViews(Main);
        }

        /// <summary>Registers the platform, stores this device's push registration and starts the app.</summary>
        public static Phone Start()
        {
            // The platform services, dependency registrations and dialog instance below are all
            // set up before the App is created, so they are in place for anything it builds.
            var phone = new Phone();
            using var main = phone.Main.Enter();
            Device.PlatformServices = new PlatformServices(phone.Main);
            Device.Info = new ScreenInfo();
            DependencyService.RegisterSingleton<Xamarin.Forms.Internals.ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<Core.Database.ISQLiteFactory>(new SQLiteFactory());
            DependencyService.RegisterSingleton<ICookieService>(new CookieService());
            DependencyService.RegisterSingleton<PrineNo.Interfaces.ICustomService>(new CustomService(phone));
            Acr.UserDialogs.UserDialogs.Instance = phone.Dialogs;
            // A second start in one process (the tests do this) leaves nothing of the earlier app
            // on screen, in its unlock time or subscribed to its messages, as a new process would.
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
            Helpers.Utils.LastUnlockTime = null;
            // Collecting and running finalizers here drops weakly held objects of an earlier app
            // before the new one is built.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            phone.App = new App();
            // The device registration is saved, and waited for, before SendStart, so the app
            // already has one stored when it starts; the fresh GUID differs on every start.
            FreshIOC.Container.Resolve<IDatabaseService>().SaveDevice(new DeviceToken
            {
                DeviceTokenText = "host-push-" + Environment.MachineName,
                GuidText = Guid.NewGuid().ToString()
            }).Wait();
            phone.App.SendStart();
            // Pumping before returning lets the first page appear and its web views attach, so the
            // caller gets a settled screen.
            phone.Pump();
            return phone;
        }

        public void Close()
        {
            // Program's loop stops once this is set.
            Closed = true;
            Console.WriteLine("[host] the app closed");
        }

        /// <summary>Runs the main thread's work until none arrives for idleMilliseconds.</summary>
        public void Pump(int idleMilliseconds = 300)
        {
            using var main = Main.Enter();
            // The inner loop drains all queued work without waiting, Settle reacts to it, then the
            // outer condition waits up to idleMilliseconds for more; with 300, work arriving every
            // 100 ms keeps pumping, and the call returns 300 ms after the last item, while Pump(0)
            // drains and settles once without waiting.
            do
            {
                while (Main.RunOne(TimeSpan.Zero)) { }
                Settle();
            }
            while (Main.RunOne(TimeSpan.FromMilliseconds(idleMilliseconds)));
        }

        /// <summary>Pumps until the condition holds; false when it did not within the time.</summary>
        public bool WaitFor(Func<bool> condition, int seconds = 10)
        {
            using var main = Main.Enter();
            // The deadline is checked only while the condition is false, so a condition already
            // true returns true without running any work; otherwise work runs in 50 ms slices,
            // each followed by Settle.
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > until) return false;
                if (Main.RunOne(TimeSpan.FromMilliseconds(50))) Settle();
            }
            return true;
        }

        /// <summary>What a platform does once work is done: the page on top appears and its web views load.</summary>
        void Settle()
        {
            var top = TopPage();
            if (top != _appearing)
            {
                // Disappearing goes to the old page before Appearing goes to the new one; a null
                // top page only loses the old one.
                if (_appearing != null) ((IPageController)_appearing).SendDisappearing();
                _appearing = top;
                if (top != null) ((IPageController)top).SendAppearing();
            }
            // Runs on every settle; Attach ignores web views it already knows, so only new ones
            // start loading.
            foreach (var webView in WebViewsOnScreen())
                WebViews.Attach(webView);
        }

        public Page TopPage()
        {
            // A popup covers everything, so the last one pushed wins; otherwise the top modal
            // page, else the main page, each descended by Leaf to its content page, and null when
            // there is no main page.
            if (PopupNavigation.Instance.PopupStack.Count > 0) return PopupNavigation.Instance.PopupStack[^1];
            var main = App.MainPage;
            return Leaf(main?.Navigation.ModalStack.LastOrDefault() ?? main);
        }

        /// <summary>
        /// Recursive, so nested navigation and master-detail containers resolve to the page
        /// actually shown; the master side counts only while it is presented.
        /// </summary>
        static Page Leaf(Page page) => page switch
        {
            NavigationPage navigation => Leaf(navigation.CurrentPage),
            MasterDetailPage shell => Leaf(shell.IsPresented ? shell.Master : shell.Detail),
            _ => page
        };

        /// <summary>The web view on top, or under a modal page such as the loading page.</summary>
        public WebView TopWebView() => WebViewsOnScreen().FirstOrDefault();

        /// <summary>
        /// Web views of the top page come first, then those of the main page's leaf; with no modal
        /// or popup both are the same page, so each view is listed twice, which Attach and
        /// FirstOrDefault tolerate.
        /// </summary>
        IEnumerable<WebView> WebViewsOnScreen() => Descendants(TopPage()).Concat(Descendants(Leaf(App.MainPage))).OfType<WebView>();

        /// <summary>
        /// Depth-first, each element before its children; an invisible element hides its whole
        /// subtree, and a ListView yields itself but not its cells, because Draw renders its rows
        /// from ItemsSource.
        /// </summary>
        static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null || element is VisualElement { IsVisible: false }) yield break;
            yield return element;
            if (element is ListView) yield break;
            // The children are copied to a list first, so a change to the tree while this iterator
            // is being consumed does not break the enumeration.
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                foreach (var descendant in Descendants(child))
                    yield return descendant;
        }

        /// <summary>The screen as text; taps, entries, pickers and list rows are numbered.</summary>
        public string Screen()
        {
            // Clearing first means numbers from an earlier screen never reach stale elements.
            _items.Clear();
            var top = TopPage();
            if (top == null) return "(no page)";
            var screen = new StringBuilder();
            // The header names the covered page only when a modal or popup lies above it and
            // differs from the top, e.g. a popup over the main leaf prints "== PopupType over
            // PageType ==".
            var under = App.MainPage.Navigation.ModalStack.Count > 0 || PopupNavigation.Instance.PopupStack.Count > 0 ? Leaf(App.MainPage) : null;
            screen.AppendLine(under == null || under == top ? $"== {top.GetType().Name} ==" : $"== {top.GetType().Name} over {under.GetType().Name} ==");
            // Toolbar items are numbered before the page's elements, in the order the page holds
            // them.
            foreach (var toolbarItem in top.ToolbarItems)
                Item(screen, toolbarItem.Text, _ => ((IMenuItemController)toolbarItem).Activate());
            foreach (var element in Descendants(top))
                Draw(screen, element);
            if (Dialogs.Loading != null) screen.AppendLine($"({Dialogs.Loading})");
            return screen.ToString();
        }

        void Draw(StringBuilder screen, Element element)
        {
            // Order matters: Label and Button are Views too, so the last case only catches other
            // views that carry a tap recognizer.
            switch (element)
            {
                case Label label:
                    // Formatted text is the concatenation of its spans; only a tappable label gets
                    // a number, and a blank untappable one is left out.
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (Tappable(label) != null) Item(screen, text, _ => Tap(label));
                    else if (!string.IsNullOrWhiteSpace(text)) screen.AppendLine("  " + text);
                    return;
                case Button button:
                    Item(screen, $"({button.Text})", _ => button.SendClicked());
                    return;
                case InputView input:
                    // A password entry shows one star per character; the action sets Text to the
                    // typed value.
                    var shown = input is Entry { IsPassword: true } && !string.IsNullOrEmpty(input.Text) ? new string('*', input.Text.Length) : input.Text;
                    Item(screen, $"{input.Placeholder}: {shown}", value => input.Text = value);
                    return;
                case Picker picker:
                    var choices = picker.ItemsSource?.Cast<object>().Select(o => o.ToString()).ToList() ?? new List<string>();
                    Item(screen, $"{picker.Title}: {picker.SelectedItem} (one of: {string.Join("; ", choices)})",
                        value => picker.SelectedIndex = choices.FindIndex(c => c.Contains(value, StringComparison.OrdinalIgnoreCase)));
                    return;
                case ListView list:
                    var rows = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    for (var i = 0; i < rows.Count; i++)
                    {
                        // A fresh local per row, so each closure taps its own row rather than the
                        // loop's final value; rows are always tapped in group 0.
                        var row = i;
                        Item(screen, "- " + RowText(list, rows[i]), _ => list.NotifyRowTapped(0, row));
                    }
                    return;
                case WebView webView:
                    // Shows the address WebViews last navigated this view to.
                    screen.AppendLine($"  [web view] {WebViews.UrlOf(webView)}");
                    return;
                case View view when Tappable(view) != null:
                    Item(screen, TextNear(view), _ => Tap(view));
                    return;
            }
        }

        void Item(StringBuilder screen, string text, Action<string> act)
        {
            // Numbers are the count after adding, so they start at 1 and follow draw order.
            _items.Add((text, act));
            screen.AppendLine($"[{_items.Count}] {text}");
        }

        static TapGestureRecognizer Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        static void Tap(View view) => Tappable(view).SendTapped(view);

        static string RowText(ListView list, object item)
        {
            // With a template, a new cell is built and bound to the item just to read its text: a
            // TextCell gives its Text, a ViewCell its labels joined by spaces, any other cell an
            // empty string.
            if (list.ItemTemplate == null) return item.ToString();
            var cell = (Cell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return cell is TextCell textCell ? textCell.Text : string.Join(" ", Descendants((cell as ViewCell)?.View).OfType<Label>().Select(l => l.Text));
        }

        /// <summary>A tap target's own text, else that of what shares its grid cell (a label or icon under a tap area).</summary>
        static string TextNear(View view)
        {
            var own = Words(view);
            // A tap area with no words of its own borrows those of its siblings in the same grid
            // row and column, e.g. an empty box over a "Roster" label reads "Roster"; outside a
            // grid it stays empty.
            if (own.Length > 0 || view.Parent is not Grid grid) return own;
            return string.Join(" ", grid.Children.Where(c => c != view && Grid.GetRow(c) == Grid.GetRow(view) && Grid.GetColumn(c) == Grid.GetColumn(view)).Select(Words).Where(w => w.Length > 0));
        }

        /// <summary>The texts of the labels in view, else the names of its icons.</summary>
        static string Words(View view)
        {
            var labels = Descendants(view).OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)).ToList();
            // Icons are named by the file of a FileImageSource; other image sources add nothing.
            return string.Join(" ", labels.Count > 0 ? labels : Descendants(view).OfType<Image>().Select(i => (i.Source as FileImageSource)?.File).Where(t => t != null));
        }

        /// <summary>Runs one typed command, then the work it started; the answer to a pending confirmation comes first.</summary>
        public string Run(string line)
        {
            // At most three words, so the third keeps its spaces: "type 3 hello world" gives
            // "type", "3" and "hello world"; the line needs at least one word, which Program
            // ensures by skipping blank lines.
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // While a confirmation is pending, a y, n, yes or no answers it before anything else;
            // any other word runs as a command.
            if (Dialogs.Confirming != null && words.Length > 0 && words[0].ToLower() is "y" or "n" or "yes" or "no")
            {
                Dialogs.Answer(words[0].StartsWith("y", StringComparison.OrdinalIgnoreCase));
                Pump();
                return null;
            }
            // Rebuilds the numbered items, so Execute's numbers match the screen as it is now.
            Screen();
            string reply = null;
            // The command runs on the main thread, then Pump lets the work it started finish.
            Main.Invoke(() => reply = Execute(words, line.Trim()));
            Pump();
            return reply;
        }

        string Execute(string[] words, string line)
        {
            // Everything after the first word, used as the URL for open, the message for post and
            // the new password.
            var rest = line.Length > words[0].Length ? line[words[0].Length..].Trim() : "";
            // "5" and "tap 5" both tap item 5, passing no value.
            if (int.TryParse(words[0] == "tap" && words.Length > 1 ? words[1] : words[0], out var number))
            {
                if (number < 1 || number > _items.Count) return $"no item {number}";
                _items[number - 1].Act(null);
                return null;
            }
            switch (words[0].ToLower())
            {
                // A "type" whose number is missing or out of range matches no case and gets the
                // help text.
                case "type" when words.Length > 2 && int.TryParse(words[1], out var field) && field >= 1 && field <= _items.Count:
                    _items[field - 1].Act(words[2]);
                    return null;
                case "menu":
                    if (App.MainPage is MasterDetailPage shell) shell.IsPresented = true;
                    return null;
                case "back":
                    Back();
                    return null;
                case "sleep":
                    App.SendSleep();
                    return null;
                case "resume":
                    // The phone lay idle for the minutes given: the unlock time moves back by as much.
                    if (words.Length > 1 && int.TryParse(words[1], out var idle) && Helpers.Utils.LastUnlockTime.HasValue)
                        Helpers.Utils.LastUnlockTime = Helpers.Utils.LastUnlockTime.Value.AddMinutes(-idle);
                    App.SendResume();
                    return null;
                case "web":
                    return WebViews.Describe(TopWebView());
                case "open":
                    WebViews.Navigate(TopWebView(), rest);
                    return null;
                case "post":
                    (TopWebView() as Controls.HybridWebView)?.InvokeAction(rest);
                    return null;
                case "password":
                    return ChangePassword(rest);
                case "badge":
                    FreshIOC.Container.Resolve<PrineNo.Interfaces.ICustomService>().UpdateBadgeCount();
                    return null;
                case "download" when words.Length > 2:
                    // The path is the rest of the line after the URL, so it may hold spaces.
                    var (url, path) = (words[1], words[2]);
                    return $"[download] {url}: {(Helpers.Utils.DownloadFile(url, path) ? "saved to " + path : "failed")}";
                default:
                    return Help;
            }
        }

        public const string Help = "commands: N (tap item N) | type N text | menu | back | sleep | resume [idle minutes] | web | open URL | post MESSAGE | password NEW | badge | download URL PATH | quit";

        /// <summary>Android's back key: an open popup closes; else the page on top decides, and a stack pops.</summary>
        void Back()
        {
            // PopAsync is not awaited; Pump afterwards lets the pop complete.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
                return;
            }
            var modal = App.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                // True from SendBackButtonPressed means the modal page handled the key itself;
                // otherwise the modal is popped.
                if (!modal.SendBackButtonPressed()) App.MainPage.Navigation.PopModalAsync();
                return;
            }
            // The main page gets the same choice, but nothing pops when it declines.
            if (!App.MainPage.SendBackButtonPressed()) Console.WriteLine("[host] the app went to the background");
        }

        /// <summary>
        /// The change-password page: it changes the password at the server (the old one is what the app's
        /// script filled in), the phone's web view hands the new one to the app, and the page moves on to
        /// the success page.
        /// </summary>
        string ChangePassword(string newPassword)
        {
            // The stored credential is read synchronously, and the change is posted with the
            // stored password as the old one to the server named by PRINENO_SERVER.
            var credential = Core.Helpers.AsyncHelper.RunSync(() => CredentialManager.GetCredentials());
            var server = Environment.GetEnvironmentVariable("PRINENO_SERVER");
            var body = System.Text.Json.JsonSerializer.Serialize(new { username = credential.Username, oldPassword = credential.Password.ToInsecureString(), newPassword });
            var response = new HttpClient().PostAsync(server + "/sites/staffapp/_api/changepassword", new StringContent(body, Encoding.UTF8, "application/json")).Result;
            // On a refused change nothing is stored and the web view stays put; the reply carries
            // the status code.
            if (!response.IsSuccessStatusCode) return $"[web] the password was not changed ({(int)response.StatusCode})";
            // Stored before the navigation below, so the success address can hand the new password
            // to the app.
            PageHandlerAsync._pword = newPassword.ToSecureString();
            WebViews.Navigate(TopWebView(), "https://portal.office.com/ChangePassword.aspx?ReturnCode=0&ruO365=");
            return null;
        }
    }
}
