using System;
using Core.Analytics;

namespace PrineNo.PageHandlers
{
    /// <summary>
    /// Fills the ADFS sign-in page, which Azure AD sends federated users to, with the stored username
    /// and password in the same way as the Azure AD page.
    /// </summary>
    public class AdfsLoginHandler : AadLoginPageHandler
    {
        protected internal string AdfsUrl;

        public AdfsLoginHandler(string tenancyId, string adfsUrl) : base(tenancyId)
        {
            AdfsUrl = adfsUrl;
        }

        public override string Title { get { return "AdfsLoginHandler"; } }

        protected override string UserNameField => "UserName";

        protected override string PasswordField => "Password";

        /// <summary>A case-insensitive prefix match on the ADFS sign-in url.</summary>
        public override bool CanHandle(string url)
        {
            try
            {
                return !string.IsNullOrEmpty(url) && url.ToLower().StartsWith(AdfsUrl.ToLower());
            }
            catch (Exception ex)
            {
                AnalyticsService.ReportException(ex, $"Page handler {Title} threw an exception on CanHandle");
                return false;
            }
        }
    }
}
