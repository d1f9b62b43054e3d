/*
 * Covers the login page, PIN setup and unlock, sign-out and the recovery and registration pages.
 * The tests type credentials, enter PINs and read alerts. Some change the test server's data, or
 * stop it, before acting to drive the app into an error path.
 */
using PrineNo.Areas.Authentication;
using PrineNo.Areas.Main;
using PrineNo.Areas.Registration;
using PrineNo.Areas.WebView;
using PrineNo.Helpers;

namespace PrineNo.Tests
{
    public class SignInTests : AppTest
    {
        [Fact]
        public void A_name_without_at_gets_the_mail_domain_then_a_pin_opens_the_main_shell()
        {
            // A name without "@" gets the mail domain added, so the stored username equals Driver.
            SignIn("alex.driver", DriverPassword);
            WaitForPage<PinPage>();
            Assert.Equal(Driver, Utils.GetCredentials().Result.Username);

            // Two digits are refused with an alert; four are accepted.
            EnterPin("12");
            Assert.Contains(Alerts, a => a.Contains("4 digit PIN"));
            EnterPin("1234");
            WaitForPage<MainPage>();
        }

        [Theory]
        [InlineData("", "", "Please enter Username and Password.")]
        [InlineData(Driver, "wrong", "Invalid username/password")]
        [InlineData("lee.locked@company.example", "Locked#2026", "Account locked")]
        [InlineData(Driver, null, "Connection Error")]
        public void Sign_in_errors_each_give_their_alert(string username, string password, string alert)
        {
            // A null password marks the connection case: the server is stopped and the valid
            // password is used, so only the missing server can fail.
            if (password == null)
            {
                StopServer();
                password = DriverPassword;
            }
            SignIn(username, password);
            WaitFor(() => Alerts.Any(a => a.Contains(alert)));
            Assert.IsType<LoginPage>(Top);
        }

        [Fact]
        public void Lock_after_the_first_pin_unlock_sign_out_and_forgot_pin()
        {
            SignInWithPin();

            // The resume argument decides the lock: 9 keeps MainPage, while 2 shows the PIN page.
            Phone.Run("sleep");
            Phone.Run("resume 9");
            Assert.IsType<MainPage>(Top);
            Phone.Run("sleep");
            Phone.Run("resume 2");
            WaitForPage<PinPage>();
            EnterPin("9999");
            Assert.Contains(Alerts, a => a.StartsWith("Incorrect PIN"));
            EnterPin("1234");
            WaitForPage<MainPage>();

            Phone.Run("menu");
            // Sign-out keeps the user and returns to the PIN page; "FORGOT PIN?" then clears the
            // stored user and goes to login.
            Tap("SIGN OUT");
            WaitForPage<PinPage>();
            Tap("FORGOT PIN?");
            WaitForPage<LoginPage>();
            Assert.Null(Utils.GetUser().Result);
        }

        [Fact]
        public void A_password_changed_elsewhere_sends_the_unlock_to_sign_in()
        {
            SignInWithPin();
            // The server password changes and the phone host restarts, so the stored credential is
            // stale; the PIN is accepted but the sign-in behind it fails.
            Server.Data["users"][0]["Password"] = "Changed#2026";
            Phone = Host.Phone.Start();

            EnterPin("1234");
            WaitForPage<LoginPage>();
            Assert.Contains(Alerts, a => a.StartsWith("Sign in again"));
        }

        [Fact]
        public void Cant_log_in_resets_the_password_calls_the_help_desk_and_goes_back()
        {
            // The typed name carries over into the reset page's username query.
            Type("Username", "alex.driver");
            Tap("FORGOT LOGIN?");
            WaitForPage<CantLoginPage>();

            Tap("CALL HELPDESK");
            Assert.Contains("[phone] dialling +61 3 0000 0000", Output);

            Tap("RESET PASSWORD");
            WaitForPage<SimpleWebViewPage>();
            Assert.Contains("[web view] https://passwordreset.microsoftonline.com/?username=alex.driver", Screen);
            Phone.Run("back");
            WaitForPage<CantLoginPage>();

            Tap("GO BACK");
            WaitForPage<LoginPage>();
        }

        [Fact]
        public void Registration_alerts_on_an_empty_field_then_sends_and_returns_to_sign_in()
        {
            Tap("terms of use");
            Tap("REGISTER HERE");
            WaitForPage<RegistrationPage>();
            Tap("terms of use");
            // The terms link on the login page and on the registration page each raise the alert,
            // so there are two.
            Assert.Equal(2, Alerts.Count(a => a.StartsWith("Terms of Use") && a.Contains("+61 3 0000 0000")));

            Type("Name", "Jo Citizen");
            Type("Email", "jo@example.com");
            Tap("REGISTER");
            // With the phone number missing, an alert is shown and nothing reaches the server.
            Assert.Contains(Alerts, a => a.Contains("name, email and phone"));
            Assert.Empty(Server.Data["lists"]["Registrations"].AsArray());

            Type("Phone", "0400000000");
            Tap("REGISTER");
            WaitForPage<ConfirmationPage>();
            Assert.Equal("Jo Citizen", (string)Server.Data["lists"]["Registrations"][0]["Name"]);

            Tap("RETURN TO LOGIN");
            WaitForPage<LoginPage>();
        }
    }
}
