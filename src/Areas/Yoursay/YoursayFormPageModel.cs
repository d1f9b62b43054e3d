/*
 * Receives the kind of Your Say when it is navigated to and loads the journey routes to choose
 * from. On SUBMIT it checks the message, sends kind, route, message and the user's profile on a
 * background thread, then swaps itself for the confirmation page. Route may stay null, and only
 * Message is required.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using PrineNo.Helpers;
using SharedLogic;
using Xamarin.Forms;

namespace PrineNo.Areas.Yoursay
{
    /// <summary>The Your Say form for one kind: a journey route, a message and SUBMIT.</summary>
    public class YoursayFormPageModel : FreshBasePageModel
    {
        readonly IUserDialogs _dialogs;

        public YoursayFormPageModel(IUserDialogs dialogs)
        {
            _dialogs = dialogs;
        }

        public string Kind { get; private set; }
        public List<string> Routes { get; private set; }
        public string Route { get; set; }
        public string Message { get; set; }

        public override void Init(object initData)
        {
            base.Init(initData);
            // A non-string initData throws InvalidCastException here; YoursayPageModel always
            // passes one of its four kind names.
            Kind = (string)initData;
            Routes = YourSayManager.GetJourneyRoutes();
        }

        /// <summary>Sends the form, closes it and shows the thank-you page over the Your Say page.</summary>
        public Command Submit => new Command(async () =>
        {
            try
            {
                // A blank or whitespace-only message returns before the loading dialog appears, so
                // this path needs no HideLoading.
                if (string.IsNullOrWhiteSpace(Message))
                {
                    _dialogs.Alert("Please enter a message.", "Your Say");
                    return;
                }
                _dialogs.ShowLoading("Sending...");
                // Runs the submit on a thread-pool thread so the loading dialog keeps drawing. Any
                // exception it throws surfaces at this await and reaches the catch, which hides
                // the dialog.
                await Task.Run(() => YourSayManager.SubmitYourSay(Kind, Route, Message, Utils.GetCurrentUserProfile()));
                _dialogs.HideLoading();
                // The form is popped before the confirmation is pushed modally, so the filled form
                // is no longer on the stack behind it.
                await CoreMethods.PopPageModel();
                await CoreMethods.PushPageModel<ConfirmationPageModel>(null, true);
            }
            catch (Exception ex)
            {
                _dialogs.HideLoading();
                Utils.HandleError(ex);
            }
        });
    }
}
