/*
 * Code-behind that builds the page's XAML layout and hides its navigation bar, passing any
 * exception from hiding it to Utils.HandleError.
 */
using System;
using Xamarin.Forms;
using PrineNo.Helpers;

namespace PrineNo.Areas.Authentication
{
    public partial class CantLoginPage : ContentPage
    {
        public CantLoginPage()
        {
            InitializeComponent();
            // Only hiding the bar is guarded; an exception from InitializeComponent above goes
            // straight to the caller.
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex, "Error from CantLoginPage()", true);
            }
        }
    }
}
