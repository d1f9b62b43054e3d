/*
 * Checks which page the app shows after Phone.Start restarts it, based on what is in storage, and
 * that root traces found at start stop the app.
 */
using PrineNo.Areas.Authentication;
using PrineNo.Host;

namespace PrineNo.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void Starts_on_sign_in_then_on_the_pin_page_once_a_user_with_a_pin_is_stored()
        {
            Assert.IsType<LoginPage>(Top);
            SignIn(Driver, DriverPassword);
            WaitForPage<PinPage>();
            // A user who signed in but set no PIN is not kept, so a restart returns to login.
            Phone = Phone.Start();
            Assert.IsType<LoginPage>(Top);
            SignInWithPin();

            Phone = Phone.Start();
            Assert.IsType<PinPage>(Top);
        }

        [Fact]
        public void A_stored_credential_that_no_longer_decrypts_starts_on_sign_in()
        {
            SignInWithPin();
            // Deleting the secure storage file makes the stored credential unreadable, so the
            // start falls back to sign-in.
            File.Delete(Path.Combine(DataFolder, "xamarin.essentials", "securestorage.json"));

            Phone = Phone.Start();
            Assert.IsType<LoginPage>(Top);
        }

        [Fact]
        public void Root_traces_show_the_security_notice_then_close_the_app()
        {
            // Only paths that did not exist are recorded, so cleanup removes just those, deepest
            // first after Reverse.
            var created = new[] { "/su", "/su/bin", "/su/bin/su" }.Where(path => !Path.Exists(path)).ToList();
            Directory.CreateDirectory("/su/bin");
            // The su file is written only if missing, so an existing one is left as it was.
            if (created.Contains("/su/bin/su")) File.WriteAllText("/su/bin/su", "");
            try
            {
                Phone = Phone.Start();
                WaitFor(() => Phone.Dialogs.Confirming != null);
                Assert.Equal("Rooted device detected", Phone.Dialogs.Confirming.Title);
                Assert.Contains("/su/bin/su", Phone.Dialogs.Confirming.Message);
                Phone.Run("y");
                // Accepting the notice closes the app, and the detection is logged as an error
                // naming the file.
                Assert.True(Phone.Closed);
                Assert.Contains("[analytics] error: InsecureDeviceException: Insecure device detected (ExceptionMethodParent=MoveNext, Message=/su/bin/su)", Output);
            }
            finally
            {
                created.Reverse();
                foreach (var path in created)
                    if (Directory.Exists(path)) Directory.Delete(path); else File.Delete(path);
            }
        }
    }
}
