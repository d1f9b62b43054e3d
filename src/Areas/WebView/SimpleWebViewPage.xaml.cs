/*
 * Code-behind that loads the page's XAML layout, titles it for password reset and keeps the
 * navigation bar shown.
 */
using Xamarin.Forms;

namespace PrineNo.Areas.WebView
{
    public partial class SimpleWebViewPage : ContentPage
    {
        public SimpleWebViewPage()
        {
            InitializeComponent();
            Title = "Password Reset";
            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
