using System.Collections.Generic;
using System.IO;
using System.Linq;
using FreshMvvm;
using MonkeyCache.FileStore;
using PrineNo.Areas.Authentication;
using PrineNo.Controls;
using PrineNo.Helpers;
using Xamarin.Forms;

namespace PrineNo
{
    /// <summary>The app a platform head creates once its platform services are registered.</summary>
    public partial class App : Application
    {
        public static class Messages
        {
            /// <summary>Carries a url, "roster" or "yoursay" for the main shell to open.</summary>
            public const string PageNavigationMessage = "PageNavigationMessage";
            public const string MenuCloseMessage = "MenuCloseMessage";
        }

        static readonly string[] AndroidRootTraces =
        {
            "/system/app/Superuser.apk", "/sbin/su", "/system/bin/su", "/system/xbin/su", "/data/local/xbin/su",
            "/data/local/bin/su", "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su", "/su/bin/su"
        };

        static readonly string[] IosJailbreakTraces =
        {
            "/Applications/Cydia.app", "/Library/MobileSubstrate/MobileSubstrate.dylib", "/bin/bash", "/usr/sbin/sshd",
            "/etc/apt", "/private/var/lib/apt/"
        };

        /// <summary>
        /// Starts on the security notice when the device is rooted or jailbroken, on the PIN page when a
        /// user is stored who set a PIN and whose credential still decrypts, and on sign-in otherwise.
        /// </summary>
        public App()
        {
            InitializeComponent();
            Barrel.ApplicationId = "PrineNo";
            IOCController.InitialiseIOC();
            IOCController.RegisterAuthenticator();

            if (JailBreaks().Count > 0)
                MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<AppLoadingPageModel>(false));
            else if (Utils.HasUserProfile() && Utils.VerifyUserProfile())
                MainPage = PinPage();
            else
                MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<LoginPageModel>());
        }

        /// <summary>Back from the background after the idle time, the app asks for the PIN again.</summary>
        protected override void OnResume()
        {
            if (Utils.HasActivityExpired() && Utils.HasUserProfile())
                MainPage = PinPage();
        }

        static Page PinPage() => new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<PinPageModel>(AuthenticateViewState.PinAuth));

        /// <summary>The root or jailbreak traces found on this device.</summary>
        public static List<string> JailBreaks()
        {
            var traces = Device.RuntimePlatform == Device.iOS ? IosJailbreakTraces : AndroidRootTraces;
            return traces.Where(path => File.Exists(path) || Directory.Exists(path)).ToList();
        }
    }
}
