/*
 * Hides the navigation bar on the page, while the page model logs a Your Say submission as a user
 * action in Init and offers a command that pops the page through the main navigation service,
 * passing any failure to the shared error handler.
 */
using System;
using FreshMvvm;
using PrineNo.Areas.Main;
using PrineNo.Helpers;
using Xamarin.Forms;

namespace PrineNo.Areas.Yoursay
{
    public partial class ConfirmationPage : ContentPage
    {
        public ConfirmationPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }

    public class ConfirmationPageModel : FreshBasePageModel
    {
        public ConfirmationPageModel()
        {
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            Utils.TrackCustomUserAction("Your Say", "User submitted Your Say form");
        }

        public Command ConfirmationCommand => new Command(async () =>
        {
            try
            {
                // If the application's main page is not a MasterNavigationService, this cast
                // throws, and the catch below handles the exception.
                await ((MasterNavigationService)Application.Current.MainPage).PopPage(true, true);
            }
            catch (Exception e)
            {
                Utils.HandleError(e, null, true);
            }
        });
    }
}
