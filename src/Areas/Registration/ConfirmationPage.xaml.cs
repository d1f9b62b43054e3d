/*
 * Builds the XAML-defined layout for a confirmation screen and sets how a surrounding
 * NavigationPage presents it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineNo.Areas.Registration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationPage : ContentPage
    {
        public ConfirmationPage()
        {
            InitializeComponent();
            // This title applies to the back button of pages pushed on top of this one.
            NavigationPage.SetBackButtonTitle(this, "");
            // Hides the navigation bar while this page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
