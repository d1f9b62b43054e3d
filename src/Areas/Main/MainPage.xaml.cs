/*
 * Hosts the hybrid web view that shows the staff portal and routes its events. Script actions from
 * the page are rebroadcast as PageNavigationMessage, and every navigating or navigated URL goes to
 * a PageHandlerAsync. On each navigation into the staff app site, the page starts one of two
 * background prompts: a password-expiry reminder or a store-update check. The back button is
 * intercepted for app URLs so the view returns to the news or archive list instead of leaving the
 * page. The bottom bar is re-enabled after a delay when the view comes back to the app hash route.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Core.Helpers;
using Core.Models;
using FreshMvvm;
using SharedLogic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrineNo.Areas.Settings;
using PrineNo.Helpers;
using PrineNo.PageHandlers;

namespace PrineNo.Areas.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Wraps hybridWebView; it is created in the constructor and is then given every navigating
        /// and navigated URL.
        /// </summary>
        protected internal PageHandlerAsync PageHandlerAsync;

        /// <summary>
        /// Delay in milliseconds that both CheckForUpdate and PasswordUpdatePromptCheck wait before
        /// showing their dialog; the setter is private, so only this class can change it.
        /// </summary>
        private int _checkForUpdateDelay = 2000;
        public int CheckForUpdateDelay
        {
            get => _checkForUpdateDelay;
            private set
            {
                if (_checkForUpdateDelay == value) { return; }
                _checkForUpdateDelay = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set once the first update check is started, so the store-version prompt runs at most
        /// once per page instance even though every portal navigation reaches that branch.
        /// </summary>
        private bool _checkedForUpdate;
        public bool CheckedForUpdate
        {
            get => _checkedForUpdate;
            private set
            {
                if (_checkedForUpdate == value) { return; }
                _checkedForUpdate = value;
                OnPropertyChanged();
            }
        }

        private DateTime? _lastPasswordPrompt = null;
        public DateTime? LastPasswordPrompt
        {
            get => _lastPasswordPrompt;
            private set
            {
                // Nullable Equals treats two nulls as equal, so assigning null to a null value
                // raises no change notification.
                if (LastPasswordPrompt.Equals(value)) { return; }
                _lastPasswordPrompt = value;
                OnPropertyChanged();
            }
        }

        public bool BottomBarEnabled = false;

        private IUserDialogs _dialogs;

        /// <summary>
        /// Hour interval passed to Utils.PerformPasswordCheck together with the cached time of the
        /// last password prompt check.
        /// </summary>
        private int _passwordCheckFrequencyHrs = 24;

        public MainPage()
        {
            InitializeComponent();

            // Remove back button text
            NavigationPage.SetBackButtonTitle(this, "");

            NavigationPage.SetHasNavigationBar(this, true);

            // Resolved from the FreshMvvm container; both confirmation dialogs use it.
            _dialogs = FreshIOC.Container.Resolve<IUserDialogs>();

            PageHandlerAsync = new PageHandlerAsync(hybridWebView);

            // Script actions are forwarded unchanged as PageNavigationMessage payloads, the same
            // message PasswordUpdatePromptCheck sends with the change-password URL.
            hybridWebView.RegisterAction(data =>
            {
                MessagingCenter.Send<object, string>(this, App.Messages.PageNavigationMessage, data);
            });

            hybridWebView.RegisterNavigatingAction(async data =>
            {
                Console.WriteLine("Navigating: " + data);

                await PageHandlerAsync.NavigatingAsync(data);
            });

            hybridWebView.RegisterNavigatedAction(async data =>
            {
                Console.WriteLine("Navigated: " + data);
                await PageHandlerAsync.NavigatedAsync(data);

                // Checks run only for URLs under the staff app site, compared case-insensitively.
                // If no check time is cached, or PerformPasswordCheck reports that the interval
                // has passed, the password check runs. Otherwise the update check runs once. So a
                // single navigation never starts both checks, and the update check waits for a
                // navigation where the password check is not due.
                if (data.Contains("https://staffportal.example/sites/staffapp/", StringComparison.OrdinalIgnoreCase))
                {
                    var lastPasswordPromptCheck = Utils.GetLastPasswordPromptCheckCached();
                    if (!lastPasswordPromptCheck.HasValue || Utils.PerformPasswordCheck(lastPasswordPromptCheck, _passwordCheckFrequencyHrs))
                    {
                        // Not awaited: the async void method runs on its own, and it caches the
                        // check time itself before reading config.
                        PasswordUpdatePromptCheck(CheckForUpdateDelay);
                    }
                    else if (!CheckedForUpdate)
                    {
                        CheckForUpdate(CheckForUpdateDelay);
                        // Set right after starting the check rather than after it finishes, so
                        // later navigations skip it even while its delay or dialog is still
                        // pending.
                        CheckedForUpdate = true;
                    }
                }

                // if we come back from external pages, enable the button
                if (!bottomBar.CanTap && data.Contains("https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#", StringComparison.OrdinalIgnoreCase))
                {
                    // The call is not awaited; CanTap becomes true 3000 ms later. For example,
                    // landing on app.aspx#/news re-enables taps after 3 seconds.
                    SetBottomBar(3000);
                }

            });
        }

        /// <summary>
        /// For app URLs that match a case below, the press is consumed by returning true so the
        /// page is not popped. Every other URL goes to the base handler.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            var url = hybridWebView.RouteURL;

            if (Utils.IsAppUrl(url))
            {
                // if webview is sharepoint and the last url pressed bottom bar (in the webview)
                // go back in webview to let sharepoint that and state redraw
                if (Utils.IsMyToolsLinkUrl(url) && !Utils.IsMyToolsUrl(url))
                {
                    hybridWebView.GoBack();
                    // Tabs are toggled off here, unlike the news branches below, which toggle them
                    // on.
                    bottomBar.ToggleTabs(false);
                    return true;
                }
                
                // News articles return to their list by setting Source rather than using history.
                // An archive article goes to the archive page-next route; any other article goes
                // to the news route.
                if (Utils.IsNewsArticleUrl(url) && !Utils.IsNewsUrl(url))
                {
                    if (Utils.IsNewsArchiveArticleUrl(url) && !Utils.IsNewsArchiveUrl(url))
                    {
                        hybridWebView.Source = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news/archive/page-next";
                    }
                    else
                    {
                        hybridWebView.Source = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news";
                    }                     
                    bottomBar.ToggleTabs(true);
                    return true;
                }

                // Any remaining app URL that is not the news list falls back to news. On the news
                // list itself, the press falls through to the base handler.
                if (!Utils.IsNewsUrl(url))
                {
                    // redirect back to news page
                    hybridWebView.Source = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news";
                    bottomBar.ToggleTabs(true);
                    return true;
                }
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Only ever sets CanTap to true, and only after the delay; nothing in this method disables
        /// the bar.
        /// </summary>
        private async Task SetBottomBar(int milliSeconds)
        {
            await Task.Delay(milliSeconds);
            bottomBar.CanTap = true;
        }

        /// <summary>
        /// Async void, so callers cannot await it. Every exception is caught here and passed to
        /// Utils.HandleError, because it could not reach the caller.
        /// </summary>
        internal async void CheckForUpdate(int delayMilliSeconds)
        {
            try
            {
                // check for update url
                var config = ConfigManager.LoadConfig();


                // The minimum version comes from config, with "1.38" as the fallback. An empty
                // installed version string skips the comparison entirely.
                string minVersion = ConfigManager.GetConfigValue(config, "MinimumVersion", "1.38");

                string currentVersionString = Utils.GetCurrentVersion();
                if (!string.IsNullOrEmpty(currentVersionString))
                {
                    bool currentVersionOk = Utils.CheckCurrentVersion(minVersion, currentVersionString);
                    if (!currentVersionOk)
                    {
                        // get platform url for updating store
                        string updateUrl;
                        // The Android key is used on Android, and iOSUrl on every other platform.
                        // An empty URL means no prompt is shown.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            updateUrl = ConfigManager.GetConfigValue(config, "AndroidUrl", "");
                        }
                        else
                        {
                            updateUrl = ConfigManager.GetConfigValue(config, "iOSUrl", "");
                        }
                        if (!string.IsNullOrEmpty(updateUrl))
                        {
                            // The delay applies only once a prompt is due, so an up-to-date app
                            // returns without waiting.
                            await Task.Delay(delayMilliSeconds);
                            var update = await GetUpdateConfirmation(config);
                            if (update)
                            {
                                await Utils.OpenDefaultAppAsync(updateUrl);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Just log - this isn't important
                Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Async void with its own catch, like CheckForUpdate.
        /// </summary>
        internal async void PasswordUpdatePromptCheck(int delayMilliSeconds)
        {
            try
            {
                // Set check in app data 
                Utils.SetLastPasswordPromptCheckCached();

                // check if password update we need to prompt
                var config = ConfigManager.LoadConfig();

                string changePasswordUrl = ConfigManager.GetConfigValue(config, "PasswordChangeUrl", "https://account.activedirectory.windowsazure.com/ChangePassword.aspx?BrandContextID=O365&ruO365=");

                if (!string.IsNullOrEmpty(changePasswordUrl))
                {
                    string passwordPromptDays = ConfigManager.GetConfigValue(config, "PasswordPromptDays", "14");
                    string maxPasswordAge = ConfigManager.GetConfigValue(config, "MaxPasswordAge", "90");

                    var userProfile = Utils.GetCurrentUserProfile();

                    // first check cache if there is a password lastset retrieved
                    string lastPasswordChangeDateString = Utils.GetLastPasswordSetFromCache();
                    // A cached last-set value takes priority; the profile's PasswordLastSet is
                    // used only when the cache is empty.
                    if (string.IsNullOrEmpty(lastPasswordChangeDateString))
                    {
                        // use profile data
                        lastPasswordChangeDateString = userProfile.PasswordLastSet;
                    }

                    // All three values are passed as strings, with defaults of 90 days maximum age
                    // and a 14-day prompt window. Days until expiry are computed only when a
                    // prompt is due.
                    bool promptForChangePassword = Utils.CheckPasswordPrompt(lastPasswordChangeDateString,
                        maxPasswordAge,
                        passwordPromptDays);

                    if (promptForChangePassword)
                    {
                        int daysUntilPasswordExpires = Utils.GetDaysBeforePasswordExpire(lastPasswordChangeDateString, maxPasswordAge);

                        await Task.Delay(delayMilliSeconds);
                        var update = await GetPasswordUpdateConfirmation(daysUntilPasswordExpires);
                        if (update)
                        {
                            // Accepting sends the change-password URL through the same navigation
                            // message that web view actions use.
                            MessagingCenter.Send<object, string>(this, App.Messages.PageNavigationMessage, changePasswordUrl);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Just log - this isn't important
                Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Every text comes from config with an English fallback. The result is true when the user
        /// taps the OK button.
        /// </summary>
        private async Task<bool> GetUpdateConfirmation(List<ConfigItem> config)
        {
            return await _dialogs.ConfirmAsync(new ConfirmConfig
            {
                Message = ConfigManager.GetConfigValue(config, "UpdateConfirmationMessage", "New version available - update now?"),
                OkText = ConfigManager.GetConfigValue(config, "UpdateConfirmationOkText", "Update"),
                CancelText = ConfigManager.GetConfigValue(config, "UpdateConfirmationCancelText", "Not now"),
                Title = ConfigManager.GetConfigValue(config, "UpdateConfirmationTitle", "Update to new version")
            });
        }

        /// <summary>
        /// The day count is inserted as given; for example, 5 produces "Your password is set to
        /// expire in 5 days."
        /// </summary>
        private async Task<bool> GetPasswordUpdateConfirmation(int days)
        {
            return await _dialogs.ConfirmAsync(new ConfirmConfig
            {
                Message = $"Your password is set to expire in {days} days. Would you like to change it now?",
                OkText = "Change password",
                CancelText = "Not now",
                Title = "Change password"
            });
        }
    }
}
