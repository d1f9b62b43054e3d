/*
 * Recognises the Azure AD change-password page and, after it loads, injects the change-password
 * script with the user's current password for the old-password field. Unlike the login handlers it
 * ignores the credential passed in and reads the stored one again through Utils.GetCredentials. It
 * then queues the script on the UI thread. LoadingText is overridden so the loading screen shows a
 * generic message while this page is handled.
 */
using System;
using System.Collections.Generic;
using Core.Models;
using Core.Security;
using System.Security;
using System.Threading.Tasks;
using Xamarin.Forms;
using Core.Analytics;
using PrineNo.Controls;
using FreshMvvm;
using PrineNo.Areas.Main;
using Core.Helpers;
using PrineNo.Helpers;

namespace PrineNo.PageHandlers
{
    public class ChangePasswordPageHandler : PageHandlerBase
    {

        #region "Properties"

        /// <summary>
        /// Text that PageHandlerAsync shows on its loading screen when this handler matches.
        /// </summary>
        public override string LoadingText { get; set; } = "Loading...";
        #endregion

        #region "Constructors"

        public ChangePasswordPageHandler()
        {
        }

        #endregion

        #region "Public Overrides"

        public override string Title { get { return "ChangePasswordPageHandler"; } }

        public override bool CanHandle(string url)
        {
            try
            {
                // One case-insensitive prefix that ends at the empty return-url parameter, so any
                // return url that follows still matches.
                List<string> authenticationServiceUrl = new List<string>();
                authenticationServiceUrl.Add("https://account.activedirectory.windowsazure.com/ChangePassword.aspx?BrandContextID=O365&ruO365=".ToLower());

                foreach (string service in authenticationServiceUrl)
                {
                    if (!string.IsNullOrEmpty(url) && url.ToLower().StartsWith(service))
                    {
                        return true;
                    }
                }


                return false;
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

        public override async Task HandleNavigatedAsync(WebView webView, string url, UserCredential credential)
        {

            // Fetched again rather than taken from the parameter, so a password that
            // PageHandlerAsync substitutes through _pword does not reach this page.
            UserCredential creds = await Utils.GetCredentials();
            // NetworkCredential built from a SecureString exposes it as a plain string through
            // Password; a null result is turned into empty below.
            string password = new System.Net.NetworkCredential(string.Empty, creds.Password).Password;
            // The field identifiers are passed to the script unchanged, and the password is
            // escaped for a single-quoted JavaScript literal, backslashes first.
            string settings =
                "oldPasswordField: 'ChangePasswordControl$OldPasswordTextBox', passwordValue: '" + (password ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'") + "', newPasswordField: 'ChangePasswordControl_NewPasswordTextBox', onSubmit: null";
            string js = ScriptLoader.LoadChangePasswordScript() + Environment.NewLine + "customPageHandler.executeEnterOldPassword({" + settings + "});";
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // As in the other handlers, iOS receives the script through
                    // HybridWebView.JavaScript and Android evaluates it; failures are reported,
                    // not rethrown.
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
