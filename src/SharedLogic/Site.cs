using Data.SharePoint.Authentication;
using Data.SharePoint.Clients;
using FreshMvvm;

namespace SharedLogic
{
    /// <summary>The intranet site that the managers read and write.</summary>
    internal static class Site
    {
        internal const string Url = "https://staffportal.example/sites/staffapp/";

        /// <summary>A client signed with the registered authenticator.</summary>
        internal static ClientBase<T> Client<T>() => new ClientBase<T>(Url, FreshIOC.Container.Resolve<SPAuthenticator>());
    }
}
