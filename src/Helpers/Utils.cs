/*
 * Static helpers shared across the app: the inactivity lock clock, error and event reporting to
 * the analytics service, login and credential calls through CredentialManager, and small Barrel
 * cache entries. Those entries hold the user profile, the last password change, a short-lived new
 * password, the last password prompt and the background task run time. GetCurrentUserProfile is
 * the hub: reads hit the cache first and, on a miss, fetch the profile from the portal, cache it
 * and load the roster, so tracking and news counts can trigger that fetch. URL predicates and
 * password-expiry arithmetic depend only on their inputs, the config and the current time.
 * ResetUserDetails wipes the database, every cache entry, cookies and the access token together.
 */
using Acr.UserDialogs;
using Core.Analytics;
using Core.Exceptions;
using Core.Helpers;
using Core.Models;
using Core.Security;
using Core.Services;
using Data.SharePoint.Authentication;
using Data.SharePoint.Clients;
using FreshMvvm;
using MonkeyCache.FileStore;
using RestSharp.Authenticators;
using SharedLogic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PrineNo.Helpers
{
    public static class Utils
    {
        /// <summary>
        /// Null until ResetAppActivity is first called, and while it is null HasActivityExpired
        /// reports false.
        /// </summary>
        public static DateTime? LastUnlockTime;

        private const int AppLockTimeout = 10; // minutes
        private const int _daysToCacheProfile= 1;//days
        private const int _daysToCacheLastPasswordSet = 5;//days
        private static object _lock = new object();

        public static void ResetAppActivity()
        {
            LastUnlockTime = DateTime.Now;
        }

        public static bool HasActivityExpired()
        {
            // The gap must exceed ten minutes: unlocked at 9:00, the check is false at 9:10:00 and
            // true at 9:10:01.
            return LastUnlockTime.HasValue && DateTime.Now - LastUnlockTime.Value > new TimeSpan(0, AppLockTimeout, 0);
        }

        public static void HandleError(Exception ex, string message = null, bool adviseUserOnError = true)
        {
            var dialogService = FreshIOC.Container.Resolve<IUserDialogs>();

            // An empty message is replaced with the generic text so the analytics report always
            // carries one; that case alerts with a title, while a caller's own message is shown
            // without one.
            if (string.IsNullOrEmpty(message))
            {
                message = "An unexpected error occurred, please try again later.";
                if (adviseUserOnError)
                {
                    dialogService.Alert("An unexpected error occurred, please try again later. ", "Unexpected Error");
                }
            }
            else if (!string.IsNullOrEmpty(message) & adviseUserOnError)
            {
                dialogService.Alert(message);
            }

            // Frame 1 is the method that called HandleError, so the report is tagged with the
            // caller's name; the exception is reported whether or not an alert was shown.
            var category = new System.Diagnostics.StackFrame(1).GetMethod().Name;
            var customOptions = new Dictionary<string, string>
            {
                {"ExceptionMethodParent", category},
                {"Message", message }
            };
            AnalyticsService.ReportException(ex, customOptions);//this will log a crash on app center
        }

        public static void TrackUserAction(string data)
        {
            // With data "Roster" the event is named "Roster - opened"; role and location stay "Not
            // set" when there is no profile or the field is empty.
            var message = string.Format("{0} - opened", data);
            var userRole =  "Not set";
            var userLocation = "Not set";

            // May fetch the profile from the portal and load the roster when the profile is not
            // cached yet.
            var userProfile = GetCurrentUserProfile();
            if (userProfile != null)
            {
                userRole = !string.IsNullOrEmpty(userProfile.EmployeeRole) ? userProfile.EmployeeRole : userRole;
                userLocation = !string.IsNullOrEmpty(userProfile.Office) ? userProfile.Office : userLocation;
            }

            var customOptions = new Dictionary<string, string>
            {
                {"Area", data },
                {"Message", message },
                {"Role", userRole },
                {"Location", userLocation }
            };

            AnalyticsService.ReportEvent(message, customOptions);//report to AppCenter
        }

        public static void TrackCustomUserAction(string area, string message)
        {
            var customOptions = new Dictionary<string, string>
            {
                {"Area", area },
                {"Message", message }
            };
            AnalyticsService.ReportEvent(message, customOptions);
        }

        public static bool HasUserProfile()
        {
            try
            {
                bool hasProfile = false;
                // Blocks the calling thread until the database read finishes; any exception that
                // escapes gives false rather than reaching the caller.
                AsyncHelper.RunSync(async () =>
                {
                    var profile = await DatabaseManager.GetUser();
                    // A stored user without a username counts as having no profile.
                    hasProfile = profile != null && !string.IsNullOrEmpty(profile.Username);
                });
                return hasProfile;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool VerifyUserProfile()
        {
            bool valid = false;
            // Blocks until VerifyEncryption completes and returns its result; false is only the
            // starting value.
            AsyncHelper.RunSync(async () =>
            {
                valid = await CredentialManager.VerifyEncryption();                
            }
            );
            return valid;

        }

        public static async Task<UserCredential> GetCredentials()
        {
            return await CredentialManager.GetCredentials();

        }

        public static UserProfile GetCurrentUserProfile()
        {
            // Double-checked read: the first lookup avoids the lock when the profile is cached,
            // and the second, inside the lock, stops threads that were waiting from fetching again
            // after the first one stored it.
            UserProfile result = Barrel.Current.Get<UserProfile>("UserProfile");

            if (result == null)
            {
                lock (_lock)
                {
                    result = Barrel.Current.Get<UserProfile>("UserProfile");

                    if (result == null)
                    {
                        var spAuthenticator = FreshIOC.Container.Resolve<SPAuthenticator>();
                        var profileClient = new UserProfileClient("https://staffportal.example/sites/staffapp/", spAuthenticator);
                        // A null result is not cached by AddUserProfileToCache, so the next call
                        // fetches again.
                        result = profileClient.GetCurrentUserProfile();
                        AddUserProfileToCache(result);
                        var rosterProvider = FreshIOC.Container.Resolve<IRosterProvider>();
                        // The roster is loaded while the lock is still held, so concurrent callers
                        // wait for both the profile and the roster.
                        if (rosterProvider.HasRoster(result))
                        {
                            rosterProvider.Load(result, true);
                        }
                    }
                }
            }
            return result;
        }

        public static void AddUserProfileToCache(UserProfile userProfile, int daysToCache = _daysToCacheProfile)
        {
            if (userProfile == null) return;

            // An existing entry is emptied first, so the new one gets a fresh expiry of
            // daysToCache days, one by default.
            if (Barrel.Current.Exists("UserProfile"))
            {
                Barrel.Current.Empty("UserProfile");
            }

            Barrel.Current.Add("UserProfile", userProfile, TimeSpan.FromDays(daysToCache));
        }

        public static string GetLastPasswordSetFromCache()
        {
            var lastPasswordDateString = Barrel.Current.Get<string>("LastPasswordSet");
            // An empty stored value is reported as null, the same as no entry.
            if (string.IsNullOrEmpty(lastPasswordDateString)) return null;
            return lastPasswordDateString;

        }

        public static void SetLastPasswordSetInCache(string lastPasswordDateStringVal, int daysToCache = _daysToCacheLastPasswordSet)
        {
            // Empty values are ignored and leave any existing entry in place; otherwise the entry
            // is replaced with a five-day expiry by default.
            if (string.IsNullOrEmpty(lastPasswordDateStringVal)) return;

            if (Barrel.Current.Exists("LastPasswordSet"))
            {
                Barrel.Current.Empty("LastPasswordSet");
            }

            Barrel.Current.Add("LastPasswordSet", lastPasswordDateStringVal, TimeSpan.FromDays(daysToCache));
        }

        public static Task<AuthenticatedUser> GetUser()
        {
            return DatabaseManager.GetUser();
        }

        public static UserDevice GetDeviceInfo()
        {
            Xamarin.Essentials.VersionTracking.Track();
            var userDevice = new UserDevice();
            userDevice.AppVersion = GetCurrentVersion();
            // DevicePlatform receives the manufacturer, DeviceOS the platform name and DeviceType
            // the device's own name.
            userDevice.DevicePlatform = Xamarin.Essentials.DeviceInfo.Manufacturer;
            userDevice.DeviceOS = Xamarin.Essentials.DeviceInfo.Platform.ToString();
            userDevice.DeviceOSVersion = Xamarin.Essentials.DeviceInfo.VersionString;
            userDevice.DeviceType = Xamarin.Essentials.DeviceInfo.Name;
            return userDevice;
        }

        public static string GetCurrentVersion()
        {

            // Gives an empty string rather than null when no version is known.
            return VersionTracking.CurrentVersion ?? "";
        }

        public static void ResetUserDetails()
        {
            // Clears local data, every Barrel entry (profile, password dates, temporary password,
            // background run time), cookies and the token, so the next profile read goes back to
            // the portal.
            DatabaseManager.ResetData();
            Barrel.Current.EmptyAll();
            ClearCookies();
            ClearAccessToken();
        }

        public static void ClearAccessToken()
        {
            var spAuthenticator = FreshIOC.Container.Resolve<SPAuthenticator>();
            spAuthenticator.ClearTokenCache();
        }

        public static void ClearCookies()
        {
            var cookieService = FreshIOC.Container.Resolve<ICookieService>();
            cookieService.ClearAllCookies();
        }
         
        public async static Task<bool> Login(string username, string password)
        {
            bool loginSuccess = false;
            // The old token is dropped first, then the blocking CredentialManager.Login runs on a
            // pool thread and its result is copied out of the lambda.
            ClearAccessToken();
            await Task.Run(() =>
            {
                loginSuccess = CredentialManager.Login(username, password.ToSecureString());
            });
            return loginSuccess;
        }

        public async static Task SaveNewCredential(string username, string password, string pinHash ="")
        {
            // The password is passed on as a SecureString; pinHash defaults to empty.
            await CredentialManager.SaveNewCredential(username, password.ToSecureString(), pinHash);
        }

        public static byte[] GetBytes(Stream input)
        {
            // Copies from the stream's current position to its end in 16 KB chunks: a 40 KB stream
            // is read as 16, 16 and 8 KB, and a fourth read returning 0 stops the loop. The input
            // stream is not disposed here.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public static async Task SendUserDeviceInfoAsync(UserProfile userProfile)
        {
            try
            {
                var deviceInfo = await DatabaseManager.GetDevice();
                // Only a device record with a push token is sent, with that token and the
                // installation id added to the current device details.
                if (deviceInfo != null && !string.IsNullOrEmpty(deviceInfo.DeviceTokenText))
                {
                    var userDevice = GetDeviceInfo();
                    userDevice.DevicePushToken = deviceInfo.DeviceTokenText;
                    userDevice.DeviceInstallationId = deviceInfo.GuidText;
                    DeviceManager.SetUserDeviceInfo(userDevice, userProfile);
                }
            }
            catch(Exception e)
            {
                // With no message, HandleError also shows the generic alert to the user, not just
                // the report.
                HandleError(e);
            }
            
        }

        public static bool DownloadFile(string url, string filePath)
        {
            // Any failure of the plain download is ignored; success is judged only by whether a
            // file exists at filePath afterwards.
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(new Uri(url), filePath);
                }
            }
            catch (Exception)
            {
            }

            var res = false;
            if (!File.Exists(filePath))
            {
                //try with credentials client                
                var spAuthenticator = FreshIOC.Container.Resolve<SPAuthenticator>();
                var fileClient = new ClientBase<object>("https://staffportal.example/sites/staffapp/",spAuthenticator);
                // Falls back to the authenticated portal client and returns whatever its download
                // reports.
                res = fileClient.DownloadFile(url, filePath);
            }
            else
            {
                res = true;
            }

            return res;
        }

        internal static void RunBackgroundTasks(UserProfile userProfile)
        {
            var backgroundTasksLastRunKey = "backgroundTasksLastRun";
            // When no timestamp is stored the read gives DateTime.MinValue, the same absent value
            // GetLastPasswordPromptCheckCached checks for, so the tasks run.
            var lastRun = Barrel.Current.Get<DateTime>(backgroundTasksLastRunKey);
            var fiveMinutesAgo = DateTime.Now.AddMinutes(-5);

            if (lastRun < fiveMinutesAgo)
            {
                // Each task is started and not awaited, so this method returns at once and their
                // failures are not seen here.
                Task.Run(() => YourSayManager.LoadJourneyRoutes());
#pragma warning disable CS0618 // Type or member is obsolete
                Task.Run(() => SendUserDeviceInfoAsync(userProfile));
#pragma warning restore CS0618 // Type or member is obsolete
                Task.Run(() => ConfigManager.LoadConfig());

                if (Device.RuntimePlatform == "iOS")
                {
                    var customService = FreshIOC.Container.Resolve<PrineNo.Interfaces.ICustomService>();
                    Task.Run(() => customService.UpdateBadgeCount());
                }
                // Stored for five minutes, so calls within that window skip the tasks.
                Barrel.Current.Add(backgroundTasksLastRunKey, DateTime.Now, TimeSpan.FromMinutes(5));
            }
        }

        internal static bool CheckCurrentVersion(string minVersionString, string currentVersionString)
        {
            Version minVersion;
            // Returns false only when both strings parse and the current version is lower: minimum
            // 2.1 with current 2.0.5 gives false, while an unparsable string on either side gives
            // true.
            if (Version.TryParse(minVersionString, out minVersion))
            {
                Version version;
                if (Version.TryParse(currentVersionString, out version))
                {
                    if (version < minVersion)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        internal static bool CheckPasswordPrompt(string lastChangeDateStr, string maxPasswordAgeStr, string daysToCheckStr)
        {
            if (string.IsNullOrEmpty(lastChangeDateStr) || string.IsNullOrEmpty(maxPasswordAgeStr) || string.IsNullOrEmpty(daysToCheckStr)) return false;

            int daysToCheck;
            if (!int.TryParse(daysToCheckStr, out daysToCheck)) return false;

            var daysBeforePasswordExpire = GetDaysBeforePasswordExpire(lastChangeDateStr, maxPasswordAgeStr);
            // True only when expiry is 0 or more days away and fewer than daysToCheck: with 14,
            // ten days left gives true, 14 left gives false, and -1 from bad input or an expired
            // password gives false.
            if (daysBeforePasswordExpire >= 0 && daysBeforePasswordExpire < daysToCheck) return true;

            return false;
        }

        internal static int GetDaysBeforePasswordExpire(string lastChangeDateStr, string maxPasswordAgeStr)
        {
            if (string.IsNullOrEmpty(lastChangeDateStr) || string.IsNullOrEmpty(maxPasswordAgeStr)) return -1;

            int maxPasswordAge;
            if (!int.TryParse(maxPasswordAgeStr, out maxPasswordAge)) return -1;

            DateTime lastChangeDateTime;
            // en-AU parsing reads numeric dates day first.
            if (!DateTime.TryParse(lastChangeDateStr, new CultureInfo("en-AU"), DateTimeStyles.None, out lastChangeDateTime)) return -1;

            var today = DateTime.Now.Date;
            var expireDaysTime = lastChangeDateTime.AddDays(maxPasswordAge);
            // Expiry keeps the time of the last change while today is midnight, and Days drops the
            // part-day: changed 80 days ago at 15:00 with a 90-day maximum, expiry is 10 days 15
            // hours away, giving 10.
            var daysBeforePasswordExpire = (expireDaysTime - today).Days;
            return daysBeforePasswordExpire;
        }

        internal static bool AuthCheck()
        {
            var authenticator = FreshIOC.Container.Resolve<SPAuthenticator>();

            try
            {
                return authenticator.IsAuthenticated();
            }
            catch (InvalidUsernameOrPasswordException)
            {
                throw;
            }
            catch (AccountDisabledException)
            {
                throw;
            }
            catch (Exception e)
            {
                AnalyticsService.ReportException(e, "Login generic exception");
                return false;
            }
        }

        public static async Task OpenDefaultAppAsync(string url)
        {
            // Opens in the system's preferred browser mode.
            await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }

        public static bool IsPayRollUrl(string url)
        {
            if (String.IsNullOrEmpty(url)) return false;
            return url.Contains("https://performancemanager10.successfactors.com", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsVacanciesUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            return url.Contains("http://jobs.staffportal.example", StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// True for payroll or vacancy links, or when the URL contains any entry of the
        /// comma-separated externalUrls config value; the config is loaded on every call and
        /// entries are not trimmed, so a space after a comma becomes part of the match.
        /// </summary>
        public static bool ShouldOpenInDefaultApp(string url)
        {
            if (IsPayRollUrl(url)) return true;
            if (IsVacanciesUrl(url)) return true;

            var config = ConfigManager.LoadConfig();
            var eUrls = ConfigManager.GetConfigValue(config, "externalUrls", "");

            if (string.IsNullOrEmpty(eUrls)) return false;

            var items = eUrls.Split(',').ToList();
            foreach (var item in items)
            {
                if (url.Contains(item, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        public static bool IsNewsUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            // Exact match for the news page, while IsNewsArticleUrl below matches anything
            // containing it, including the page itself and the archive.
            return url.Equals("https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsNewsArticleUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            return url.Contains("https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news", StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsNewsArchiveArticleUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            return url.Contains("https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news/archive/page-next", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsNewsArchiveUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            // Exact match, while IsNewsArchiveArticleUrl matches any URL containing this address.
            return url.Equals("https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news/archive/page-next", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsMyToolsUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            // Exact match for the tools page, while IsMyToolsLinkUrl accepts anything that
            // contains it.
            return url.Equals("https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/my-tools", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsMyToolsLinkUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            return url.Contains("https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/my-tools", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsAppUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            // Matches any page of the portal's mobile app, so it is also true for every news and
            // tools URL above.
            return url.Contains("https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The entry lasts one minute; a value that is not a SecureString is stored as given.
        /// </summary>
        public static void CachePassword(object password)
        {
            // The cache serializes what it keeps, and a SecureString serializes without its text,
            // so the text is kept and made a SecureString again when read.
            Barrel.Current.Add("TempNewPassword", (password as SecureString)?.ToInsecureString() ?? password, TimeSpan.FromMinutes(1));
        }

        public static SecureString GetCachedPassword()
        {
            // Only a string entry is turned back into a SecureString; no entry gives null.
            var pass = Barrel.Current.Get<string>("TempNewPassword");
            if (pass == null) return null;
            return pass.ToSecureString();
        }

        public static void ResetCachedPassword()
        {
            // Removes the temporary password entry so later reads give null.
            Barrel.Current.Empty("TempNewPassword");
        }
        internal static bool PerformPasswordCheck(DateTime? lastPasswordPrompt, int passwordCheckFrequencyHrs)
        {
            // True when no prompt has been recorded or more than the given hours have passed: with
            // 24, a prompt 25 hours ago gives true and one 23 hours ago gives false.
            return !lastPasswordPrompt.HasValue ||
                    (lastPasswordPrompt.HasValue &&
                    (DateTime.Now - lastPasswordPrompt.Value).TotalHours > passwordCheckFrequencyHrs);
        }

        internal static DateTime? GetLastPasswordPromptCheckCached()
        {
            var date = Barrel.Current.Get<DateTime>("LastPasswordPromptCheck");
            // MinValue is how an absent entry reads back, so it is mapped to null, meaning never
            // checked.
            if (date == DateTime.MinValue)
            {
                return null;
            }
            return date;
        }

        internal static void SetLastPasswordPromptCheckCached()
        {
            var date = DateTime.Now;
            // Kept for one day.
            Barrel.Current.Add("LastPasswordPromptCheck", date, TimeSpan.FromDays(1));
        }

        public static int GetNewNewsItemForCurrentUserCount()
        {
            var manager = new NewsItemManager();
            // May fetch and cache the profile first if it is not cached.
            var profile = GetCurrentUserProfile();
            return manager.GetNewNewsItemForCurrentUserCount(profile);
        }
    }
}
