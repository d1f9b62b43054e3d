/*
 * View model for the sign-in screen. The view binds the Username and Password fields, and the
 * SignIn command checks them and adds a default domain if there is no '@'. It then clears cookies
 * and calls CredentialManager.Login on a worker thread. On success it saves the credential, loads
 * the roster if one exists, starts background tasks and opens PIN setup. Each failure type gets
 * its own alert, and the loading dialog is hidden in finally.
 */
using System;
using FreshMvvm;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Security;
using Core.Exceptions;
using Acr.UserDialogs;
using SharedLogic;
using Core.Models;
using Core.Security;
using System.Net;
using PrineNo.Helpers;
using PrineNo.Areas.Registration;
using Core.Services;
namespace PrineNo.Areas.Authentication
{
	public class LoginPageModel : FreshBasePageModel
	{
		/// <summary>
		/// Both services come in through the constructor and are never reassigned.
		/// </summary>
		IUserDialogs _dialogs;
		ICookieService _cookieService;

		string _username;
		/// <summary>
		/// The property is backed by _username. The ordinal check skips raising a change when
		/// the value is the same.
		/// </summary>
		public string Username {
			get => _username;
			set {
				if (String.Equals(_username, value, StringComparison.Ordinal))
					return;
				_username = value;
				RaisePropertyChanged();
			}
		}

		string _password;
		/// <summary>
		/// Same ordinal no-op guard as Username; SignIn sets this to empty after rejected
		/// credentials, which clears the bound field through the change notification.
		/// </summary>
		public string Password {
			get => _password;
			set {
				if (String.Equals(_password, value, StringComparison.Ordinal))
					return;
				_password = value;
				RaisePropertyChanged();
			}
		}

		bool _isEnabled;
		/// <summary>
		/// Starts true from the constructor; SignIn sets it false after a successful login and back
		/// to true after connection or unexpected errors.
		/// </summary>
		public bool IsEnabled
		{
			get => _isEnabled;
			set { 
				if (_isEnabled == value)
					return;
				_isEnabled = value;
				RaisePropertyChanged();
			}
		}
		public LoginPageModel(IUserDialogs dialogs, ICookieService cookieService)
		{ 
			_dialogs = dialogs;
			_cookieService = cookieService;
			IsEnabled = true;
			// Stored user details are cleared each time the page model is constructed, before any
			// sign-in attempt.
			Utils.ResetUserDetails();
		}

		public override void ReverseInit(object returnedData)
		{
			base.ReverseInit(returnedData);
		}

		protected override void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
		}
		public Command SignIn {
			get {
				// A new Command instance is created on every read of this property.
				return new Command(async () => {
					try
					{
						if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
						{
							bool loginSuccess = false;

							// Details are reset again at the start of every attempt, not only in
							// the constructor.
							Utils.ResetUserDetails();

							_dialogs.ShowLoading("Loading...");

							// For example, "jsmith" gets the default domain suffix appended, while
							// "a@b" is left as typed; the change goes through the setter and
							// updates the view.
							if (!Username.Contains("@"))
							{
								Username += "@company.example";
							}
							// Cookie clearing and Login run on a worker thread; loginSuccess is
							// written there and read only after the await completes.
							await Task.Run(() =>
							{
								_cookieService.ClearAllCookies();
								loginSuccess = CredentialManager.Login(Username, Password.ToSecureString());
							});

							if (loginSuccess)
							{

								IsEnabled = false;
								// The credential is saved only after Login returned true, with an
								// empty string as the third argument.
								await CredentialManager.SaveNewCredential(Username, Password.ToSecureString(), "");

								var rosterProvider = FreshIOC.Container.Resolve<IRosterProvider>();
								var userProfile = Utils.GetCurrentUserProfile();
								// The roster is loaded only when the provider reports one for the
								// current user profile.
								if (rosterProvider.HasRoster(userProfile))
								{
									rosterProvider.Load(userProfile, true);
								}

								Utils.RunBackgroundTasks(userProfile);
								await CoreMethods.PushPageModel<PinPageModel>(AuthenticateViewState.AddPin);
							}
							else
							{
								_dialogs.HideLoading();
								_dialogs.Alert("Login failed, please check your username and password.", "Error");
								Password = String.Empty;
							}
						}
						else {
							_dialogs.Alert("Please enter Username and Password.", "Error");

						}
					}
					catch (InvalidUsernameOrPasswordException)
					{
						// Login can throw these instead of returning false; each shows its own
						// message and clears the password for another try.
						_dialogs.HideLoading();
						_dialogs.Alert("Your account or password is incorrect. If you don't remember your password you can reset it using the 'Forgot Login' link", "Invalid username/password");
						Password = string.Empty;
					}
					catch (AccountDisabledException)
					{
						_dialogs.HideLoading();
						_dialogs.Alert("Your account has been locked. Contact your support person to unlock it, then try again.", "Account locked");
						Password = string.Empty;
					}
					catch (SystemUnavailableException ex)
					{
						// Unlike the credential errors, the password is kept here and the
						// exception is also passed to Utils.HandleError.
						_dialogs.Alert("The system is currently un-available or the connection to the Internet is not working.", "Connection Error");
						Utils.HandleError(ex);
						IsEnabled = true;
					}
					catch (Exception ex)
					{
						Utils.HandleError(ex);
						IsEnabled = true;
					}
					finally
					{
						// Runs on every path, including success, so the loading dialog is also
						// hidden after the PIN page has been pushed.
						_dialogs.HideLoading();
					}
				});
			}
		}

		public Command ForgotLogin {
			get {
				return new Command(async () => {
					try
					{
						// The username is URL-encoded before being passed as init data to the
						// forgot-login page.
						var encodedLoginName = WebUtility.UrlEncode(Username);
						await CoreMethods.PushPageModel<CantLoginPageModel>(encodedLoginName);
					}
					catch (Exception ex)
					{
						Utils.HandleError(ex);
					}
				});
			}
		}

		public Command Registration
		{
			get
			{
				return new Command(async () =>
				{
					try
					{

						await CoreMethods.PushPageModel<RegistrationPageModel>();

					}
					catch (Exception ex)
					{
						Utils.HandleError(ex);
					}
				});
			}
		}

		/// <summary>
		/// Inserted into TermsOfUseText below.
		/// </summary>
		internal const string HelpdeskNumber = "+61 3 0000 0000";

		/// <summary>The terms of use, shown from the sign-in and registration pages.</summary>
		internal static readonly string TermsOfUseText = "This system (including all related equipment, networks and network devices) is the property of Example Operations Pty Ltd(Example Transit) and is for authorised access and use only.By proceeding to access and use this system, you acknowledge and agree to the below"
			+ Environment.NewLine + Environment.NewLine
			+ "1 - You are authorised by Example Transit to access and use this system;" + Environment.NewLine
			+ "2 - You are using your own unique login identification provided by Example Transit; " + Environment.NewLine
			+ "3 - You agree to all applicable Example Transit policies including security and acceptable use policies; and" + Environment.NewLine
			+ "4 - All activity, which includes your activity, on this system is monitored and audited for lawful and unlawful activities, and no privacy is guaranteed by Example Transit, except in accordance with applicable privacy law."
			+ Environment.NewLine + Environment.NewLine
			+ "You must contact Example Transit Service Desk(" + HelpdeskNumber + ") if you require clarification or further information on the access and use of this system.";

		public Command TermsOfUse
		{
			get
			{
				return new Command(() =>
				{
					try
					{
						// Any exception thrown while showing the alert is caught and ignored.
						_dialogs.Alert(TermsOfUseText, "Terms of Use");
					}
					catch
					{
						;
					}
				});
			}
		}
	}
}
