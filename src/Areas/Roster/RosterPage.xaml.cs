/*
 * Builds the compiled XAML view for the roster screen and sets its navigation-bar options when it
 * is shown inside a navigation page.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrineNo.Areas.Roster;

namespace PrineNo.Areas.Roster
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RosterPage : ContentPage
    {
        public RosterPage()
        {
            // Runs first so the elements declared in the XAML exist before the constructor does
            // any further setup.
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
