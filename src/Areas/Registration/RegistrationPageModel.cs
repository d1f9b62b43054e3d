/*
 * Backs the registration form: it checks that name, email and phone are filled, adds them as an
 * item of the "Registrations" list at the site without a signed-in user, and swaps the form for a
 * confirmation page. Connection failures get their own alert; other errors go to
 * Utils.HandleError.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Core.Exceptions;
using Data.SharePoint.Clients;
using FreshMvvm;
using PrineNo.Areas.Authentication;
using PrineNo.Helpers;
using SharedLogic;
using Xamarin.Forms;

namespace PrineNo.Areas.Registration
{
    public class RegistrationPageModel : FreshBasePageModel
    {
        readonly IUserDialogs _dialogs;

        public RegistrationPageModel(IUserDialogs dialogs)
        {
            _dialogs = dialogs;
        }

        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }

        /// <summary>
        /// Sends the registration without signing in, then shows the confirmation in place of the form,
        /// so that going back from it returns to sign-in.
        /// </summary>
        public Command Register => new Command(async () =>
        {
            try
            {
                // All three fields are required; whitespace alone counts as empty.
                if (string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(Email) || string.IsNullOrWhiteSpace(Phone))
                {
                    _dialogs.Alert("Please enter your name, email and phone number.", "Error");
                    return;
                }
                _dialogs.ShowLoading("Sending...");
                // The list call runs off the main thread so the loading indicator keeps showing.
                await Task.Run(() => new ClientBase<object>(Site.Url, null).AddListItem("Registrations", new { Name, Email, Phone }));
                _dialogs.HideLoading();
                // Captured before the push, because CurrentPage then points at the confirmation;
                // removing the form afterwards leaves the confirmation directly above the page
                // beneath it.
                var form = CurrentPage;
                await CoreMethods.PushPageModel<ConfirmationPageModel>();
                form.Navigation.RemovePage(form);
            }
            catch (SystemUnavailableException)
            {
                _dialogs.Alert("The system is currently un-available or the connection to the Internet is not working.", "Connection Error");
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
            finally
            {
                // Hides loading again when an exception skipped the call above; a second hide
                // after success has no further effect.
                _dialogs.HideLoading();
            }
        });

        public Command TermsOfUse => new Command(() => _dialogs.Alert(LoginPageModel.TermsOfUseText, "Terms of Use"));
    }
}
