/*
 * Loads the form's XAML and gives no title text to the back button on pages pushed after it.
 */
using Xamarin.Forms;

namespace PrineNo.Areas.Yoursay
{
    public partial class YoursayFormPage : ContentPage
    {
        public YoursayFormPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
