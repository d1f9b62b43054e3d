/*
 * Code-behind that only loads the settings page's XAML layout.
 */
using Xamarin.Forms;

namespace PrineNo.Areas.Settings
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
