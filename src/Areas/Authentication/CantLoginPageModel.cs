/*
 * Backs the page shown when a user cannot sign in, offering a password reset in an in-app web
 * view, a call to the helpdesk number kept by LoginPageModel, and a way back. Every command
 * reports its failure through Utils.HandleError instead of throwing.
 */
using System;
using FreshMvvm;
using PrineNo.Areas.WebView;
using PrineNo.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PrineNo.Areas.Authentication
{
    public class CantLoginPageModel : FreshBasePageModel
    {
        string _encodedLoginName;

        /// <summary>initData is the URL-encoded name typed on the sign-in page.</summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            // Anything but a string becomes empty, so the reset link then carries an empty
            // username.
            _encodedLoginName = initData as string ?? string.Empty;
        }

        public Command ResetPassword => new Command(async () =>
        {
            try
            {
                // The name is appended as given, so it must already be URL-encoded.
                await CoreMethods.PushPageModel<SimpleWebViewPageModel>("https://passwordreset.microsoftonline.com/?username=" + _encodedLoginName);
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        });

        public Command CallHelpdesk => new Command(() =>
        {
            try
            {
                PhoneDialer.Open(LoginPageModel.HelpdeskNumber);
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        });

        public Command GoBackCommand => new Command(async () =>
        {
            try
            {
                await CoreMethods.PopPageModel();
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        });
    }
}
