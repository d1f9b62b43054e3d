/*
 * Backs the PIN page in two modes chosen by Init: setting a four-digit PIN after sign-in, or
 * unlocking with it. Only a SHA-256 hash of the PIN is stored beside the saved credential, and
 * unlocking compares hashes. A correct PIN resets the activity clock, registers the authenticator
 * and forces a fresh server sign-in; a changed password or locked account sends the user back to
 * sign-in. The bindable properties raise change events only when a value really changes.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Core.Exceptions;
using FreshMvvm;
using PrineNo.Areas.Main;
using PrineNo.Helpers;
using SharedLogic;
using Xamarin.Forms;

namespace PrineNo.Areas.Authentication
{
    /// <summary>
    /// The value passed to PinPageModel.Init; it is cast directly, so any other kind of value
    /// throws there.
    /// </summary>
    public enum AuthenticateViewState
    {
        /// <summary>After sign-in: the user sets a PIN.</summary>
        AddPin,
        /// <summary>The user unlocks the app with the PIN.</summary>
        PinAuth
    }

    public class PinPageModel : FreshBasePageModel
    {
        readonly IUserDialogs _dialogs;
        AuthenticateViewState _state;
        string _pin;
        /// <summary>
        /// Starts valid, so no error shows before the first attempt.
        /// </summary>
        bool _isValid = true;
        bool _isEnabled = true;

        public PinPageModel(IUserDialogs dialogs)
        {
            _dialogs = dialogs;
        }

        public string Title { get; private set; }
        public bool TitleVisible { get; private set; }
        public string PlaceholderText { get; private set; }
        public string SignInText { get; private set; }
        public bool ForgetPin { get; private set; }
        public int lblPinHelpTextRow { get; private set; }
        public string PinInstructionalText { get; private set; }

        public string Pin
        {
            get => _pin;
            set
            {
                // Ordinal comparison, so only a real change of characters notifies the view.
                if (string.Equals(_pin, value, StringComparison.Ordinal)) return;
                _pin = value;
                RaisePropertyChanged();
            }
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                if (_isValid == value) return;
                _isValid = value;
                RaisePropertyChanged();
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value) return;
                _isEnabled = value;
                RaisePropertyChanged();
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // initData must be a boxed AuthenticateViewState; the labels below are set once here
            // and raise no change events.
            _state = (AuthenticateViewState)initData;
            var adding = _state == AuthenticateViewState.AddPin;
            Title = adding ? "Create your PIN" : string.Empty;
            TitleVisible = adding;
            PlaceholderText = adding ? "New 4 digit PIN" : "PIN";
            SignInText = adding ? "SET PIN" : "SIGN IN";
            ForgetPin = !adding;
            // Setting a PIN has no forgot link, so the help text moves up into its row.
            lblPinHelpTextRow = adding ? 2 : 3;
            PinInstructionalText = adding
                ? "Choose a 4 digit PIN. You will use it to open the app from now on."
                : "Enter your 4 digit PIN.";
        }

        public Command SignIn => new Command(async () =>
        {
            try
            {
                // Disabled while the attempt runs so a second tap cannot start another; finally
                // re-enables it and hides loading even after an early return or error.
                IsEnabled = false;
                if (_state == AuthenticateViewState.AddPin)
                    await AddPin();
                else
                    await PinAuth();
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
            finally
            {
                _dialogs.HideLoading();
                IsEnabled = true;
            }
        });

        /// <summary>Opens sign-in, whose page model clears all stored user data.</summary>
        public Command ForgotPin => new Command(() =>
        {
            try
            {
                Application.Current.MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<LoginPageModel>());
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        });

        async Task AddPin()
        {
            // Exactly four ASCII digits; null, "12a4" or "12345" are rejected.
            if (Pin == null || !Regex.IsMatch(Pin, "^[0-9]{4}$"))
            {
                IsValid = false;
                _dialogs.Alert("Please enter a 4 digit PIN.", "PIN");
                return;
            }
            var credential = await CredentialManager.GetCredentials();
            // The existing username and password are saved again together with the PIN hash, never
            // the PIN itself.
            await CredentialManager.SaveNewCredential(credential.Username, credential.Password, HashPin(Pin));
            Utils.ResetAppActivity();
            IOCController.RegisterAuthenticator();
            Application.Current.MainPage = new MasterNavigationService();
        }

        async Task PinAuth()
        {
            var credential = await CredentialManager.GetCredentials();
            // An empty PIN is rejected without hashing; a wrong one clears the field for a new
            // try.
            if (string.IsNullOrEmpty(Pin) || HashPin(Pin) != credential.PinHash)
            {
                IsValid = false;
                Pin = string.Empty;
                _dialogs.Alert("The PIN is not correct, please try again.", "Incorrect PIN");
                return;
            }
            IsValid = true;
            Utils.ResetAppActivity();
            IOCController.RegisterAuthenticator();
            // Without a held token AuthCheck signs in, so a password changed elsewhere is found here.
            Utils.ClearAccessToken();
            _dialogs.ShowLoading("Loading...");
            try
            {
                // AuthCheck runs off the main thread; false means no answer from the system, and
                // the user stays on this page.
                if (!await Task.Run(() => Utils.AuthCheck()))
                {
                    _dialogs.Alert("The system is currently un-available or the connection to the Internet is not working.", "Connection Error");
                    return;
                }
            }
            catch (InvalidUsernameOrPasswordException)
            {
                SignInAgain("Your password has changed. Please sign in with your new password.", "Sign in again");
                return;
            }
            catch (AccountDisabledException)
            {
                SignInAgain("Your account has been locked. Contact your support person to unlock it, then try again.", "Account locked");
                return;
            }
            // The profile loads in the background while the main page appears.
            Utils.RunBackgroundTasks(Utils.GetCurrentUserProfile());
            Application.Current.MainPage = new MasterNavigationService();
        }

        void SignInAgain(string message, string title)
        {
            // Hides loading itself because it replaces the main page before the finally in SignIn
            // runs.
            _dialogs.HideLoading();
            _dialogs.Alert(message, title);
            Application.Current.MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<LoginPageModel>());
        }

        static string HashPin(string pin)
        {
            // A PIN such as "1234" hashes to 32 bytes, stored as a 44-character Base64 string.
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(pin)));
        }
    }
}
