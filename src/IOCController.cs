/*
 * Fills the FreshMvvm IoC container at startup with dialog, SQLite, database, cookie, roster and
 * custom services. The platform-specific ones come from the Xamarin.Forms DependencyService, so
 * shared code can resolve them all by interface. InitialiseIOC must run before anything resolves
 * these services. RegisterAuthenticator separately builds the SharePoint authenticator from stored
 * credentials.
 */
using Acr.UserDialogs;
using Xamarin.Forms;
using Core.Database;
using Data.Services;
using Core.Services;
using SharedLogic;
using Core.Models;
using FreshMvvm;
using PrineNo.Interfaces;
using Data.SharePoint.Authentication;
using Core.Helpers;

namespace PrineNo
{
    public static class IOCController
    {
        public static void InitialiseIOC()
        {
            FreshMvvm.FreshIOC.Container.Register<IUserDialogs>(UserDialogs.Instance);
            ISQLiteFactory sqliteFactory = DependencyService.Get<ISQLiteFactory>();
            FreshMvvm.FreshIOC.Container.Register<ISQLiteFactory>(sqliteFactory);
            // The factory is resolved back out of the container, so this line must stay after the
            // factory is registered.
            DatabaseService databaseService = new DatabaseService(FreshMvvm.FreshIOC.Container.Resolve<ISQLiteFactory>());
            FreshMvvm.FreshIOC.Container.Register<IDatabaseService>(databaseService);
            ICookieService cookieService = DependencyService.Get<ICookieService>();
            FreshMvvm.FreshIOC.Container.Register<ICookieService>(cookieService);
            FreshMvvm.FreshIOC.Container.Register<IRosterProvider>(new RosterProvider());
            ICustomService customService = DependencyService.Get<ICustomService>();
            FreshMvvm.FreshIOC.Container.Register<ICustomService>(customService);
        }

        public static void RegisterAuthenticator()
        {
            // The earlier registration is removed first so this method can run again, and each
            // call swaps in an authenticator built from the credentials stored at that moment.
            FreshMvvm.FreshIOC.Container.Unregister<SPAuthenticator>();
            // RunSync blocks the caller until the async credential lookup finishes.
            UserCredential credentials = AsyncHelper.RunSync(() => CredentialManager.GetCredentials());
            SPAuthenticator authenticator = new SPAuthenticator("https://staff.sharepoint.example/sites/staffapp/", credentials.Username, credentials.Password);
            FreshMvvm.FreshIOC.Container.Register(authenticator);
        }
    }
}
