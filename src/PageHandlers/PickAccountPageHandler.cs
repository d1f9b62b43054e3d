/*
 * Recognises Azure AD account-picker pages by URL prefix and, after one loads, injects the shared
 * login script with the user's name for executePickAnAccount. Only the username is sent. The
 * script and the platform dispatch are built inside a main-thread callback, and the method returns
 * without waiting for them.
 */
using Core.Analytics;
using Core.Models;
using Core.Security;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using PrineNo.Controls;

namespace PrineNo.PageHandlers
{
    public class PickAccountPageHandler : PageHandlerBase
    {
        /// <summary>
        /// Tenant id inserted into the tenant login prefix that CanHandle accepts.
        /// </summary>
        protected internal string TenancyId;

        #region "Constructors"

        public PickAccountPageHandler(string tenancyId)
        {
            TenancyId = tenancyId;
        }

        #endregion

        #region "Public Overrides"

        public override string Title { get { return "StaySignedInPageHandler"; } }

        public override bool CanHandle(string url)
        {
            try
            {
                // Two prefixes are accepted, the generic login.srf page and the tenant login page,
                // each compared lowercased against the lowercased url.
                List<string> authenticationServiceUrl = new List<string>();
                authenticationServiceUrl.Add("https://login.microsoftonline.com/login.srf".ToLower());
                authenticationServiceUrl.Add($"https://login.microsoftonline.com/{TenancyId}/login".ToLower());

                foreach (string service in authenticationServiceUrl)
                {
                    // A null or empty url never matches; any exception is reported and returns
                    // false.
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



            // Read outside any try, so a null credential makes the returned task fault, and
            // PageHandlerAsync then reports it and tries the next handler.
            string userNameValue = credential.Username;

            // Null becomes empty, and backslashes are doubled before quotes are escaped, e.g.
            // a\b'c becomes a\\b\'c inside the single-quoted literal.
            string settings =
                "usernameValue:'" + (userNameValue ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'") + "'";

            Device.BeginInvokeOnMainThread(async () =>
            {

                string js = ScriptLoader.LoadLoginScript() + Environment.NewLine + "customPageHandler.executePickAnAccount({" + settings + "});";

                try
                {
                    // iOS hands the script to HybridWebView, Android evaluates it, and other
                    // platforms run nothing.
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
