/*
 * Recognises the generic and tenant login pages by URL prefix and, after one loads, injects the
 * shared login script telling it to tick the DontShowAgain checkbox. No credential data is used.
 * The whole script is built and run inside a main-thread callback, so the method completes before
 * the page is touched.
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
    public class StaySignedInPageHandler : PageHandlerBase
    {

        #region "Properties"

        /// <summary>
        /// Tenant id inserted into the tenant login prefix, which is lowercased with it before
        /// matching.
        /// </summary>
        protected internal string TenancyId;

        #endregion

        #region "Constructors"

        public StaySignedInPageHandler(string tenancyId)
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
                // The same two prefixes as PickAccountPageHandler, so in a shared handler list
                // only the earlier of the two would be picked for these urls.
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

        /// <summary>
        /// Url and credential are ignored because the settings below are constant.
        /// </summary>
        public override async Task HandleNavigatedAsync(WebView webView, string url, UserCredential credential)
        {

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Names the checkbox for the script and asks for it to be set to true.
                string settings = "checkboxField:'DontShowAgain', checkboxValue:true";
                string js = ScriptLoader.LoadLoginScript() + Environment.NewLine + "customPageHandler.executeStaySignedIn({" + settings + "});";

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
