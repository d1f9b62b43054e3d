/*
 * Drives the app against the stub server and checks the server's lists and the captured output. It
 * shows that sign-in sends the device and loads routes and config, that unlocking repeats this
 * only after five minutes, and how the badge and file downloads behave.
 */
using System.Text.RegularExpressions;
using MonkeyCache.FileStore;
using PrineNo.Areas.Authentication;
using PrineNo.Areas.Main;

namespace PrineNo.Tests
{
    public class BackgroundTests : AppTest
    {
        /// <summary>
        /// Each device the app sends adds one row to the server's in-memory UserDevices list, so
        /// this counts sends.
        /// </summary>
        int Devices => Server.Data["lists"]["UserDevices"].AsArray().Count;

        /// <summary>
        /// Counts the server's "read JourneyRoutes" log lines, one per route fetch.
        /// </summary>
        int RouteLoads => Regex.Matches(Output, "read JourneyRoutes").Count;

        [Fact]
        public void Signing_in_sends_the_device_and_loads_routes_and_config()
        {
            SignInWithPin();
            WaitFor(() => Devices == 1 && RouteLoads == 1 && Output.Contains("read Config"));
            var device = Server.Data["lists"]["UserDevices"][0];
            Assert.Equal(Driver, (string)device["Username"]);
            Assert.Equal("1.40.0", (string)device["AppVersion"]);
            Assert.StartsWith("host-push-", (string)device["DevicePushToken"]);
        }

        [Fact]
        public void Unlocking_runs_the_tasks_again_only_after_five_minutes()
        {
            SignInWithPin();
            WaitFor(() => Devices == 1);
            Unlock();
            // Gives a repeated send time to appear; the asserts then check that none did.
            Phone.WaitFor(() => Devices > 1, 2);
            Assert.Equal(1, Devices);
            Assert.Equal(1, RouteLoads);

            // Backdates the stored last-run time to six minutes ago, past the five-minute gap, so
            // the next unlock runs the tasks again. The entry itself stays readable for five more
            // minutes.
            Barrel.Current.Add("backgroundTasksLastRun", DateTime.Now.AddMinutes(-6), TimeSpan.FromMinutes(5));
            Unlock();
            WaitFor(() => Devices == 2 && RouteLoads == 2);
        }

        void Unlock()
        {
            Phone.Run("menu");
            Tap("SIGN OUT");
            WaitForPage<PinPage>();
            EnterPin("1234");
            WaitForPage<MainPage>();
        }

        [Fact]
        public void The_badge_counts_new_news_and_files_download_plain_then_signed_in()
        {
            SignInWithPin();
            Phone.Run("badge");
            Phone.Run("badge");
            // The first run prints 3 and the second 0, so news already counted is not counted
            // again.
            Assert.Equal(new[] { "3", "0" }, Regex.Matches(Output, @"\[badge\] (\d+)").Select(m => m.Groups[1].Value));

            var files = Server.Url + "/sites/staffapp/Shared%20Documents/";
            var welcome = Path.Combine(DataFolder, "welcome.txt");
            var handbook = Path.Combine(DataFolder, "handbook.txt");
            Assert.Contains("saved to", Phone.Run($"download {files}welcome.txt {welcome}"));
            Assert.Contains("saved to", Phone.Run($"download {files}staff/handbook.txt {handbook}"));
            Assert.Equal("Welcome to the staff app.\n", File.ReadAllText(welcome));
            Assert.Equal("Staff handbook: signed-in staff only.\n", File.ReadAllText(handbook));
            // The stub answers a missing file with 404, so DownloadFile returns false and the
            // command reports failed.
            Assert.Contains("failed", Phone.Run($"download {files}staff/missing.txt {handbook}.2"));
        }
    }
}
