/*
 * Builds the Your Say page from its compiled XAML, then sets its title and navigation bar.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineNo.Areas.Yoursay
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YoursayPage : ContentPage
    {
        public YoursayPage()
        {
            InitializeComponent();
            Title = "Your Say";
            // This title applies to the back button on pages pushed on top of this one.
            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }    
}
