/*
 * Page handler that recognises the pages reached after a password change and finishes the change.
 * When such a page has loaded and a new password is waiting in PageHandlerAsync._pword, it takes
 * and clears that password and logs in with it. On success it clears cookies and stamps the cached
 * profile and the last-password-set entry with the current UTC time. It then saves the new
 * credential and sends a navigation message to the news page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrineNo.Helpers;

namespace PrineNo.PageHandlers
{
    public class SuccessfulChangePasswordPageHandler : PageHandlerBase
    {
        public SuccessfulChangePasswordPageHandler()
        {
            LoadingText = "Loading...";
        }

        public override string Title => "ChangePasswordPageHandler";

        public override bool CanHandle(string url)
        {
            try
            {
                var urlpatterns = new List<string>();
                // Prefixes are lowercased like the URL below, so the match ignores case; an empty
                // or null URL never matches.
                urlpatterns.Add("https://portal.office.com/ChangePassword.aspx?ReturnCode=0&ruO365=".ToLower());
                urlpatterns.Add("https://www.office.com/".ToLower());

                foreach (var p in urlpatterns)
                {
                    if (!string.IsNullOrEmpty(url) && url.ToLower().StartsWith(p))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                // Any exception is reported and treated as not handled.
                Core.Analytics.AnalyticsService.ReportException(e, $"Page handler ${Title} threw an exception on CanHandle");
                return false;
            }
        }

        public override async Task HandleNavigatingAsync(Xamarin.Forms.WebView webView, string url, Core.Models.UserCredential credential)
        {
        }

        public override async Task HandleNavigatedAsync(Xamarin.Forms.WebView webView, string url, Core.Models.UserCredential credential)
        {
            var cachedUser = await Utils.GetUser();
            if (PageHandlerAsync._pword != null)
            {
                var insecurePassword = Core.Security.Extensions.ToInsecureString(PageHandlerAsync._pword);
                // Cleared at once so the pending password is used by only one navigation.
                PageHandlerAsync._pword = null;

                var login = await Utils.Login(credential.Username, insecurePassword);
                if (login)
                {
                    Utils.ClearCookies();
                    // UTC time in a sortable form ending in Z, shared by the profile and the cache
                    // entry.
                    var lastPasswordSet = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    var userProfile = Utils.GetCurrentUserProfile();
                    userProfile.PasswordLastSet = lastPasswordSet;
                    // Cached for one day, after which the profile is fetched again from the
                    // server.
                    Utils.AddUserProfileToCache(userProfile, 1);
                    Utils.SetLastPasswordSetInCache(lastPasswordSet);
                    await Utils.SaveNewCredential(credential.Username, insecurePassword);

                    var redirectUrl = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news";
                    Xamarin.Forms.MessagingCenter.Send<object, string>(this, App.Messages.PageNavigationMessage, redirectUrl);
                }
                // On a failed login nothing is cached or saved, and the pending password has
                // already been cleared.
                insecurePassword = null;
            }
        }
    }
}
