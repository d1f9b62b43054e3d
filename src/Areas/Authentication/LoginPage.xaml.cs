/*
 * Sets up the sign-in page from its XAML and hides the navigation bar; a failure there is passed
 * to Utils.HandleError rather than thrown.
 */
using System;
using Xamarin.Forms;
using PrineNo.Helpers;

namespace PrineNo.Areas.Authentication
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex, "Error from LoginPage()", true);
            }
        }
    }
}
