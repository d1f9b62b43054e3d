/*
 * Builds the page's XAML-defined layout, then hides the navigation bar a hosting NavigationPage
 * would show.
 */
using Xamarin.Forms;

namespace PrineNo.Areas.Registration
{
    public partial class RegistrationPage : ContentPage
    {
        public RegistrationPage()
        {
            InitializeComponent();

            try
            {
                // Any exception here is swallowed, so the page is still constructed.
                NavigationPage.SetHasNavigationBar(this, false);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
