/*
 * Checks pure rules without the app host or server: which URLs each sign-in page handler accepts,
 * and when the weekly roster row shows times.
 */
using System.Globalization;
using PrineNo.Converters;
using PrineNo.PageHandlers;

namespace PrineNo.Tests
{
    /// <summary>Rules that need neither the server nor the app.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Each row pairs a handler key with a URL: the EAP handler refuses http and other paths,
        /// the change handler needs BrandContextID before ruO365, and a null URL is refused.
        /// </summary>
        [Theory]
        [InlineData("aad", "https://login.microsoftonline.com/<PORTAL_TENANT_ID>/login", true)]
        [InlineData("aad", "https://login.microsoftonline.com/another-tenant/oauth2/authorize", false)]
        [InlineData("adfs", "https://sso.example/adfs/ls/?wa=wsignin1.0", true)]
        [InlineData("adfs", "https://sso.example/adfs/services/trust", false)]
        [InlineData("stay", "https://login.microsoftonline.com/<TENANT_ID>/login", true)]
        [InlineData("eap", "https://www.convergeinternational.com.au/login", true)]
        [InlineData("eap", "http://www.convergeinternational.com.au/login", false)]
        [InlineData("eap", "https://www.convergeinternational.com.au/portal/home", false)]
        [InlineData("change", "https://account.activedirectory.windowsazure.com/ChangePassword.aspx?BrandContextID=O365&ruO365=https://staffportal.example", true)]
        [InlineData("change", "https://account.activedirectory.windowsazure.com/ChangePassword.aspx?ruO365=&BrandContextID=O365", false)]
        [InlineData("changed", "https://portal.office.com/ChangePassword.aspx?ReturnCode=0&ruO365=", true)]
        [InlineData("changed", null, false)]
        public void Handlers_take_only_their_pages(string handler, string url, bool handles)
        {
            // Any key not listed, here "changed", builds the successful-change handler.
            PageHandlerBase pageHandler = handler switch
            {
                "aad" => new AadLoginPageHandler("<TENANT_ID>"),
                "adfs" => new AdfsLoginHandler("<TENANT_ID>", "https://sso.example/adfs/ls"),
                "stay" => new StaySignedInPageHandler("<TENANT_ID>"),
                "eap" => new EAPPortalPageHandler(),
                "change" => new ChangePasswordPageHandler(),
                _ => new SuccessfulChangePasswordPageHandler()
            };
            Assert.Equal(handles, pageHandler.CanHandle(url));
        }

        /// <summary>
        /// The duty type is passed as the value and the flag as a string parameter: "Late" with
        /// false shows times, while a CDO, a null type or a true flag hides them.
        /// </summary>
        [Theory]
        [InlineData("Late", false, true)]
        [InlineData("Rostered cdo", false, false)]
        [InlineData(null, false, false)]
        [InlineData("Late", true, false)]
        public void The_weekly_row_hides_times_on_free_and_cdo_days(string dutyType, bool flag, bool shown)
            => Assert.Equal(shown, new RosterTwoValueConverter().Convert(dutyType, typeof(bool), flag.ToString(), CultureInfo.InvariantCulture));
    }
}
