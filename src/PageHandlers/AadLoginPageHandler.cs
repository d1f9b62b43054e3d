/*
 * Recognises Azure AD sign-in pages by URL prefix and, once such a page has loaded, injects the
 * shared login script into the web view with the user's name and password. CanHandle accepts the
 * tenant authorize endpoint, the common authorize endpoint and a portal tenant's login endpoint.
 * HandleNavigatedAsync moves to the UI thread, where HandleNavigated builds a JavaScript settings
 * object and hands the script to the platform web view. The field names are virtual so a derived
 * handler can target a page whose inputs are named differently.
 */
using Core.Analytics;
using Core.Models;
using Core.Security;
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;
using Xamarin.Forms;
using PrineNo.Controls;

namespace PrineNo.PageHandlers
{
    public class AadLoginPageHandler : PageHandlerBase
    {
        /// <summary>
        /// Tenant id placed into the authorize prefix that CanHandle matches; protected internal so
        /// derived handlers can reuse it.
        /// </summary>
        protected internal string TenancyId;

        #region "Constructors"

        public AadLoginPageHandler(string tenancyId)
        {
            TenancyId = tenancyId;
        }

        #endregion

        #region "Public Overrides"

        public override string Title { get { return "AadLoginPageHandler"; } }

        /// <summary>
        /// Input name passed to the script as usernameField; override it for a page whose username
        /// input has another name.
        /// </summary>
        protected virtual string UserNameField => "loginfmt";

        protected virtual string PasswordField => "passwd";

        public override bool CanHandle(string url)
        {
            try
            {
                // Both each prefix and the incoming url are lowercased before StartsWith, so
                // matching ignores case, e.g. a url carrying the tenant id in capitals still
                // matches.
                string tenantUrl = $"https://login.microsoftonline.com/{TenancyId}/oauth2/authorize".ToLower();
                string commonUrl = "https://login.microsoftonline.com/common/oauth2/authorize".ToLower();
                string eapPortalUrl = "https://login.microsoftonline.com/<PORTAL_TENANT_ID>/login".ToLower();
                List<string> authenticationServiceUrl = new List<string>()
                {
                    tenantUrl,
                    commonUrl,
                    eapPortalUrl
                };
                foreach (string service in authenticationServiceUrl)
                {
                    // A null or empty url never matches, and any exception is reported and turned
                    // into false, so CanHandle does not throw.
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
            // The work is only queued on the main thread, so the returned task completes before
            // the script has run.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    HandleNavigated(webView, url, credential);
                }
                catch (Exception ex)
                {
                    AnalyticsService.ReportException(ex, $"Page handler ${Title} threw an exception on Navigated");
                }
            });
        }

        #endregion

        #region "Logic"

        private void HandleNavigated(WebView webView, string url, UserCredential credential)
        {
            string userNameField = UserNameField;
            // The username is lowercased, then backslashes are doubled before quotes are escaped
            // so it stays a valid single-quoted JavaScript string, e.g. O'Neil becomes o\'neil;
            // escaping quotes first would double the added backslash.
            string userNameValue = credential.Username.ToLower().Replace("\\", "\\\\").Replace("'", "\\'");
            string passwordField = PasswordField;
            SecureString passwordValue = credential.Password;

            // The SecureString is turned into a plain string only here; a null result becomes
            // empty and is escaped the same way as the username.
            string settings = "usernameField:'" + userNameField + "', usernameValue:'" + userNameValue + "', passwordField:'" + passwordField + "', passwordValue:'" + (passwordValue.ToInsecureString() ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'") + "', onSubmit:null";
            string js = ScriptLoader.LoadLoginScript() + Environment.NewLine + "customPageHandler.executeLogin({" + settings + "});";

            Device.BeginInvokeOnMainThread(async () =>
            {
            try
            {
                // iOS hands the script to the native renderer through HybridWebView.JavaScript,
                // Android evaluates it directly, and other platforms run nothing; the cast
                // requires the iOS web view to be a HybridWebView.
                switch(Device.RuntimePlatform)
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
