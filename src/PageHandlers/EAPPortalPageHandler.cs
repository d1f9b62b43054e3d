/*
 * Recognises pages on one fixed external portal host and, after one loads, injects the portal
 * login script with a fixed username and password instead of the user's credential. CanHandle
 * needs an absolute https url on that host whose text lacks the word portal. HandleNavigatedAsync
 * builds the script at once and queues its execution on the UI thread.
 */
using Core.Analytics;
using Core.Models;
using Core.Security;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using PrineNo.Controls;
using PrineNo.Areas.Main;
using FreshMvvm;
using Core.Helpers;

namespace PrineNo.PageHandlers
{
    public class EAPPortalPageHandler : PageHandlerBase
    {

        #region "Constructors"

        public EAPPortalPageHandler()
        {
        }

        #endregion

        #region "Public Overrides"

        public override string Title { get { return "EAPPortalPageHandler"; } }

        public override bool CanHandle(string url)
        {
            try
            {
                // Unlike the prefix handlers, this one parses the url, so scheme and host are
                // compared without regard to case and any path on the host can qualify.
                string eapPortalHost = "www.convergeinternational.com.au";
                return !string.IsNullOrEmpty(url)
                    && Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                    && string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(uri.Host, eapPortalHost, StringComparison.OrdinalIgnoreCase)
                    && !url.Contains("portal", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                AnalyticsService.ReportException(ex, $"Page handler ${Title} threw an exception on CanHandle");
                return false;
            }
        }

        public override async Task HandleNavigatingAsync(WebView webView, string url, UserCredential credential)
        {
            //do nothing
        }

        /// <summary>
        /// Nothing is awaited and the credential argument is unused; the work only builds and
        /// queues the script.
        /// </summary>
        public override async Task HandleNavigatedAsync(WebView webView, string url, UserCredential credential)
        {
            HandleNavigated(webView, url, credential);
        }

        #endregion

        #region "Logic"

        private void HandleNavigated(WebView webView, string url, UserCredential credential)
        {
            string userNameValue = "<EAP_USERNAME>";
            string passwordValue = "<EAP_PASSWORD>";
            // The two values go to executeLogin as positional string arguments rather than a
            // settings object, and are inserted without the escaping the other handlers apply.
            string js = ScriptLoader.LoadEAPLoginScript() + Environment.NewLine + "customEAPPageHandler.executeLogin('" + userNameValue + "','" + passwordValue + "');";
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // iOS hands the script to HybridWebView, Android evaluates it; exceptions are
                    // reported, not rethrown.
                    switch (Device.RuntimePlatform)
                    {
                        case "iOS":
                            HybridWebView hwebView = (HybridWebView)webView;
                            hwebView.JavaScript = js;
                            break;
                        case "Android":
                            await webView.EvaluateJavaScriptAsync(js);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    AnalyticsService.ReportException(ex, $"Page handler ${Title} threw an exception on Navigated");
                }
            });


        }

        #endregion

    }
}
