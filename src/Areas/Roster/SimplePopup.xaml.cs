/*
 * Shows a popup with a message and the selected date as its heading, closes itself by popping the
 * top page off the Rg.Plugins popup stack, and fades content to full opacity over 250 ms.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineNo.Areas.Roster
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimplePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SimplePopup(string text, DateTime selectedDate)
        {
            InitializeComponent();

            this.message.Text = text;
            // Full month name, two-digit day and four-digit year, with month names from the
            // current culture.
            this.PopupTitle.Text = selectedDate.ToString("MMMM dd, yyyy");
        }

        private async void OnClose(object sender, EventArgs e)
        {
            // Pops whichever popup is on top of the stack.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync().ConfigureAwait(true);
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return Content.FadeTo(1, 250);
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return Content.FadeTo(1, 250);
        }

    }
}
