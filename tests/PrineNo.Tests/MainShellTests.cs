/*
 * Drives the signed-in main shell through the scripted phone host from AppTest. Each test signs in
 * with a PIN, then sends text commands through Phone.Run ("open", "back", "post", "menu",
 * "password", "y") or taps labelled items. It checks the top web view's URL, the screen text, the
 * Output log or the dialogs. WaitFor and WaitForPage poll for navigation that finishes
 * asynchronously, and the asserts run only after that. The tests cover tabs, back navigation
 * inside the web app, messages that push native pages, the menu tree, sign-in page scripts,
 * password change, the update and expiry prompts, and settings.
 */
using PrineNo.Areas.Main;
using PrineNo.Areas.Roster;
using PrineNo.Areas.Settings;
using PrineNo.Areas.WebView;
using PrineNo.Areas.Yoursay;
using PrineNo.Controls;
using PrineNo.Helpers;
using Xamarin.Forms;

namespace PrineNo.Tests
{
    public class MainShellTests : AppTest
    {
        /// <summary>
        /// Every expected in-app address is this prefix plus a hash path, e.g. App + "/news".
        /// </summary>
        const string App = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#";
        /// <summary>
        /// The URLs are compared exactly, so the empty ruO365 value at the end must stay as
        /// written.
        /// </summary>
        const string ChangePasswordUrl = "https://account.activedirectory.windowsazure.com/ChangePassword.aspx?BrandContextID=O365&ruO365=";

        /// <summary>
        /// Re-read on every use, so it always reports the web view that is on top at that moment.
        /// </summary>
        string Url => Phone.WebViews.UrlOf(Phone.TopWebView());

        [Fact]
        public void Tabs_web_view_messages_and_the_back_button()
        {
            SignInWithPin();
            Assert.Equal(App + "/news", Url);
            Tap("My Tools");
            Assert.Equal(App + "/my-tools", Url);

            // Each pair is a page opened directly and where one back press must land: timesheets
            // returns to the "/my-tools" tab, an article under "/news/archive/page-next" stays at
            // that page, and "/help" falls back to "/news".
            var backFrom = new[] { ("/my-tools/page-next/timesheets", "/my-tools"), ("/news/archive/page-next/article-7", "/news/archive/page-next"), ("/news/article-9", "/news"), ("/help", "/news") };
            foreach (var (page, back) in backFrom)
            {
                Phone.Run($"open {App}{page}");
                Phone.Run("back");
                Assert.Equal(App + back, Url);
            }
            // The loop ends on "/news", a tab root, so a further back leaves the app, and the host
            // logs that instead of closing.
            Phone.Run("back");
            Assert.Contains("[host] the app went to the background", Output);

            // "post" acts as a message from the web page: "roster" and "yoursay" push native
            // pages, while a full URL opens a WebViewPage on that address.
            Phone.Run("post roster");
            WaitForPage<RosterPage>();
            Phone.Run("back");
            Phone.Run("post yoursay");
            WaitForPage<YoursayPage>();
            Phone.Run("back");
            Phone.Run("post https://timetables.example.com/routes");
            WaitForPage<WebViewPage>();
            Assert.Equal("https://timetables.example.com/routes", Url);
            Phone.Run("post roster");
            WaitForPage<RosterPage>();
            ((FreshMvvm.IFreshNavigationService)Phone.App.MainPage).PopToRoot();
            WaitForPage<MainPage>();
        }

        [Fact]
        public void Menu_levels_and_links()
        {
            SignInWithPin();
            Phone.Run("menu");
            Assert.Contains("Alex", Screen);
            Assert.Contains("Ding! Version 1.40.0", Screen);

            // Tapping "- " entries goes down the menu tree, and Hamburger_Back climbs one level,
            // so two backs show the "  Policies and forms" heading again.
            Tap("- My Tools");
            Tap("- Policies and forms");
            Tap("- Safety");
            Assert.Contains("- Safety policy", Screen);
            Tap("- Safety forms");
            Tap("Hamburger_Back");
            Assert.Contains("- Safety policy", Screen);
            Tap("Hamburger_Back");
            Assert.Contains("  Policies and forms", Screen);
            Assert.Contains("- Timetables", Screen);
            Tap("- Safety");
            Tap("- Incident form");
            // An external leaf is handed to the browser and the menu stays open, so the next leaf
            // can be tapped straight away; an app path closes the menu and loads in the main web
            // view.
            Assert.Contains("[browser] https://forms.example.com/incident", Output);
            Tap("- Safety policy");
            WaitForPage<MainPage>();
            Assert.Equal(App + "/my-tools/page-next/safety-policy", Url);

            Phone.Run("menu");
            Tap("Hamburger_Back");
            Assert.Contains("  Policies and forms", Screen);
            // This leaf opens its own WebViewPage, which must be closed with back before the menu
            // is used again.
            Tap("- Timetables");
            WaitForPage<WebViewPage>();
            Phone.Run("back");
            Phone.Run("menu");
            Tap("Hamburger_Back");
            Assert.Contains("  My Tools", Screen);
            Tap("- Payroll");
            Tap("- Vacancies");
            Assert.Contains("[browser] https://performancemanager10.successfactors.com/sf/start?company=example", Output);
            Assert.Contains("[browser] http://jobs.staffportal.example/", Output);
            Tap("- Staff benefits");
            WaitForPage<MainPage>();
            Assert.Equal(App + "/my-tools/page-next/staff-benefits", Url);

            Phone.Run("menu");
            Tap("Hamburger_Back");
            Tap("- Roster");
            WaitForPage<RosterPage>();
            // The event carries the signed-in user's role and depot from the test data.
            Assert.Contains("[analytics] event: Roster - opened (Area=Roster, Message=Roster - opened, Role=Driver, Location=North Depot)", Output);
            Phone.Run("back");
            Phone.Run("menu");
            Tap("- Your Say");
            WaitForPage<YoursayPage>();
            Phone.Run("back");
            Phone.Run("menu");
            Tap("] Help");
            // The URL changes only after the menu closes, so it is polled rather than read once.
            WaitFor(() => Url == App + "/help");
            Phone.Run("menu");
            Tap("CHANGE PASSWORD");
            WaitFor(() => Url == ChangePasswordUrl);
        }

        [Fact]
        public void Links_use_the_cached_config_when_the_server_does_not_answer()
        {
            SignInWithPin();
            Phone.Run("menu");
            Tap("- My Tools");
            Tap("- Policies and forms");
            Tap("- Safety");
            // The config was already fetched at sign-in; with the server stopped, the link lookup
            // falls back to the cached copy and still yields the same URL.
            StopServer();
            Tap("- Incident form");
            Assert.Contains("Config not loaded, the cached copy is used", Output);
            Assert.Contains("[browser] https://forms.example.com/incident", Output);
        }

        [Fact]
        public void Page_handlers_fill_the_sign_in_pages_behind_the_loading_page()
        {
            SignInWithPin(OfficeUser, OfficePassword);
            // The login address covers the web view with AppLoadingPage showing "Signing in..."
            // while the later pages load behind it.
            Phone.Run("open https://login.microsoftonline.com/<TENANT_ID>/oauth2/authorize?client_id=app");
            WaitFor(() => Top is AppLoadingPage && Phone.Dialogs.Loading == "Signing in...");
            Phone.Run("open https://sso.example/adfs/ls/?wa=wsignin1.0");
            Phone.Run("open https://login.microsoftonline.com/login.srf");
            Phone.Run("open https://www.convergeinternational.com.au/login");

            // One script is injected per sign-in page, in the order of the open commands; the
            // handler call is on each script's last line, so calls[i] matches the i-th page.
            WaitFor(() => Phone.WebViews.ScriptsOf(Phone.TopWebView()).Count == 4);
            var calls = Phone.WebViews.ScriptsOf(Phone.TopWebView()).Select(s => s.Split('\n').Last()).ToList();
            // The apostrophe in the username arrives as \' so it can sit inside a single-quoted
            // script string.
            Assert.StartsWith("customPageHandler.executeLogin({usernameField:'loginfmt', usernameValue:'sam.o\\'brien@company.example', passwordField:'passwd', passwordValue:'Office#2026'", calls[0]);
            Assert.StartsWith("customPageHandler.executeLogin({usernameField:'UserName', usernameValue:'sam.o\\'brien@company.example', passwordField:'Password'", calls[1]);
            Assert.Equal("customPageHandler.executeStaySignedIn({checkboxField:'DontShowAgain', checkboxValue:true});", calls[2]);
            Assert.StartsWith("customEAPPageHandler.executeLogin(", calls[3]);
        }

        [Fact]
        public void A_changed_password_is_signed_in_and_saved()
        {
            SignInWithPin();
            Phone.Run("menu");
            Tap("CHANGE PASSWORD");
            WaitFor(() => Phone.WebViews.ScriptsOf(Phone.TopWebView()).Count == 1);
            // The change page's handler fills in the old password taken from the stored
            // credential.
            Assert.Contains("executeEnterOldPassword({oldPasswordField: 'ChangePasswordControl$OldPasswordTextBox', passwordValue: 'Tram#2026'", Phone.WebViews.ScriptsOf(Phone.TopWebView())[0]);

            // Submitting a new password returns to the news tab inside MainPage, and the stored
            // credential must hold that password while keeping its PIN hash.
            Phone.Run("password New#2026");
            WaitFor(() => Url == App + "/news" && Phone.TopWebView().Parent?.Parent is MainPage);
            var credential = Utils.GetCredentials().Result;
            Assert.Equal("New#2026", Core.Security.Extensions.ToInsecureString(credential.Password));
            Assert.NotEmpty(credential.PinHash);
        }

        [Fact]
        public void The_update_prompt_opens_the_store()
        {
            SignInWithPin();
            Tap("My Tools");
            // Switching tabs raises the update prompt for this user; "y" sends the store listing
            // to the browser.
            WaitFor(() => Phone.Dialogs.Confirming?.Title == "Update to new version");
            Phone.Run("y");
            Assert.Contains("[browser] https://play.google.com/store/apps/details?id=com.example.prineno", Output);
        }

        [Fact]
        public void The_password_expiry_prompt_opens_the_change_page()
        {
            SignInWithPin(OfficeUser, OfficePassword);
            // The office account's expiry, 8 days ahead, raises the prompt right after sign-in,
            // and "y" opens the change page.
            WaitFor(() => Phone.Dialogs.Confirming?.Title == "Change password");
            Assert.Equal("Your password is set to expire in 8 days. Would you like to change it now?", Phone.Dialogs.Confirming.Message);
            Phone.Run("y");
            WaitFor(() => Phone.WebViews.UrlOf(Phone.TopWebView()) == ChangePasswordUrl);
        }

        [Fact]
        public void Settings_opens_from_the_main_page()
        {
            SignInWithPin();
            Tap("Settings");
            WaitForPage<SettingsPage>();
            Assert.Contains("- C#", Screen);
            Assert.Contains("Input text:", Screen);
        }
    }
}
