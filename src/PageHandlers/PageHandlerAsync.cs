/*
 * Dispatches web-view navigation events to a fixed, ordered list of page handlers and shows a
 * loading screen while a handled page is processed. For each event the first handler whose
 * CanHandle accepts the url gets the stored credential and runs. If it throws, the error is
 * reported and later matching handlers are tried. On iOS the loading screen is a dialog with the
 * main page hidden; elsewhere it is a pushed loading page. One flag tracks it, and NavigatedAsync
 * and a 15-second timer use that flag to decide whether to hide it.
 */
using Acr.UserDialogs;
using Core.Analytics;
using Core.Models;
using SharedLogic;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using PrineNo.Areas.Main;
using PrineNo.Controls;
using FreshMvvm;
using System.Security;

namespace PrineNo.PageHandlers
{
    public class PageHandlerAsync
    {
        #region "Fields"

        /// <summary>
        /// True while the loading screen is up; it is set and cleared inside queued main-thread
        /// callbacks, so it changes only once those callbacks run.
        /// </summary>
        private bool _isShowLoadingScreen = false;
        protected internal HybridWebView _webView;
        /// <summary>
        /// Handlers are tried in list order and the first one that completes wins, so the order of
        /// the Add calls below decides which handler gets a url that several accept.
        /// </summary>
        private readonly List<PageHandlerBase> _pageHandlers;
        private IUserDialogs _dialogs;
        /// <summary>
        /// Cleared whenever the loading screen is shown; nothing here sets it true.
        /// </summary>
        public bool initialLoad = false;

        #endregion

        #region "Constructors"

        public PageHandlerAsync(HybridWebView webView)
        {
            _webView = webView;
            _dialogs = FreshIOC.Container.Resolve<IUserDialogs>();
            _pageHandlers = new List<PageHandlerBase>();
            // The login handlers share one tenant id, which they insert into the url prefixes they
            // match.
            _pageHandlers.Add(new AadLoginPageHandler("<TENANT_ID>"));
            _pageHandlers.Add(new AdfsLoginHandler("<TENANT_ID>", "https://sso.example/adfs/ls"));
            _pageHandlers.Add(new StaySignedInPageHandler("<TENANT_ID>"));
            _pageHandlers.Add(new EAPPortalPageHandler());
            _pageHandlers.Add(new ChangePasswordPageHandler());
            _pageHandlers.Add(new SuccessfulChangePasswordPageHandler());
        }

        /// <summary>
        /// Static, so it is shared by all instances; when set it replaces the stored password in
        /// credentials passed to Navigated handlers, while Navigating handlers get the stored one
        /// unchanged.
        /// </summary>
        public static SecureString _pword { get; set; }
        #endregion


        #region "Public Methods"

        /// <summary>
        /// Breaks after the first handler that completes; a handler that throws is reported and the
        /// loop goes on to the next match. The loading screen is left up either way.
        /// </summary>
        public async Task NavigatingAsync(string url)
        {
            foreach (PageHandlerBase handler in _pageHandlers)
            {
                if (handler.CanHandle(url))
                {
                    if (!_isShowLoadingScreen)
                    {
                        await ShowLoadingPageAsync(handler.LoadingText);
                    }
                    try
                    {
                        UserCredential credential = await CredentialManager.GetCredentials();
                        await handler.HandleNavigatingAsync(_webView, url, credential);
                        break;
                    }
                    catch (Exception ex)
                    {
                        AnalyticsService.ReportException(ex, $"Page handler ${handler.Title} threw an exception on Navigating");
                    }
                }
            }
        }


        /// <summary>
        /// Returns as soon as one handler completes, leaving the loading screen up; it is hidden
        /// here only when no handler completes, e.g. a later url that none of them accepts.
        /// </summary>
        public async Task NavigatedAsync(string url)
        {
            foreach (PageHandlerBase handler in _pageHandlers)
            {
                if (handler.CanHandle(url))
                {
                    if (!_isShowLoadingScreen)
                    {
                        await ShowLoadingPageAsync(handler.LoadingText);
                    }
                    try
                    {
                        UserCredential credential = await CredentialManager.GetCredentials();
                        // Overwrites Password on the credential object just returned by
                        // CredentialManager.
                        if (_pword != null)
                        {
                            credential.Password = _pword;
                        }

                        await handler.HandleNavigatedAsync(_webView, url, credential);
                        return;
                    }
                    catch (Exception ex)
                    {
                        AnalyticsService.ReportException(ex, $"Page handler ${handler.Title} threw an exception on Navigated");
                    }
                }
            }

            if (_isShowLoadingScreen)
            {
                await HideLoadingPageAsync();
            }
        }

        #endregion

        #region "Helpers"

        /// <summary>
        /// The body is only queued, so awaiting this method does not wait for the screen to appear.
        /// </summary>
        private async Task ShowLoadingPageAsync(string loadingText)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    _isShowLoadingScreen = true;
                    initialLoad = false;
                    // On iOS the dialog is shown and the main page hidden; elsewhere a loading
                    // page model is resolved, given the text and pushed, which
                    // HideLoadingPageAsync later pops as a modal.
                    if (Device.RuntimePlatform == Device.iOS && _dialogs != null)
                    {
                        _dialogs.ShowLoading(loadingText);
                        // The cast requires the main page to be a MasterNavigationService; any
                        // exception is reported below.
                        MasterNavigationService nav = (MasterNavigationService)Application.Current.MainPage;
                        nav.IsVisible = false;
                    }
                    else
                    {
                        var page = FreshPageModelResolver.ResolvePageModel<AppLoadingPageModel>(true);
                        var model = (AppLoadingPageModel)page.GetModel();
                        model.Message = loadingText;
                        MasterNavigationService nav = (MasterNavigationService)Application.Current.MainPage;
                        await nav.PushPage(page, model, true);
                    }
                }
                catch (Exception ex)
                {
                    AnalyticsService.ReportException(ex, "Showing logging in page");
                }
                finally
                {
                    // Runs after failures too, so if the flag is still set after 15 seconds the
                    // screen is hidden even when no unmatched navigation follows.
                    await HideLoadingScreenAfter(15000);
                }
            });
        }

        private async Task HideLoadingPageAsync()
        {
            try
            {
                // The try covers only the queuing; exceptions thrown inside the callback are not
                // caught here.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    _isShowLoadingScreen = false;

                    if (Device.RuntimePlatform == Device.iOS && _dialogs != null)
                    {
                        _dialogs.HideLoading();
                        MasterNavigationService nav = (MasterNavigationService)Application.Current.MainPage;
                        nav.IsVisible = true;
                    }
                    else
                    {
                        // Pops the top modal page, which should be the loading page pushed in
                        // ShowLoadingPageAsync.
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }
                });
            }
            catch (Exception ex)
            {
                AnalyticsService.ReportException(ex, "Hiding logging in page");
            }
        }

        private async Task HideLoadingScreenAfter(int milliSeconds)
        {
            await Task.Delay(milliSeconds);
            // Checked after the delay so a screen already hidden is not popped a second time,
            // which would remove some other modal page.
            if (_isShowLoadingScreen)
            {
                await HideLoadingPageAsync();
            }
        }
        #endregion
    }
}
