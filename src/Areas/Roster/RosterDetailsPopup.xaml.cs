/*
 * Shows a roster record in a popup whose bindings resolve against that record, with the chosen
 * date as the title. The popup is removed from the shared popup navigation stack either by the
 * close handler or by a left or right swipe.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Core.Models;
using Rg.Plugins.Popup.Services;

namespace PrineNo.Areas.Roster
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RosterDetailsPopup : PopupPage
	{
        public RosterDetailsPopup (RosterRecord model, DateTime selectedDate)
		{
			InitializeComponent ();

            BindingContext = model;
            // The "dd" specifier pads single-digit days with a zero, so day 5 shows as 05; the
            // month name follows the current culture.
            PopupTitle.Text = selectedDate.ToString("MMMM dd, yyyy");
        }
        async void OnClose(object sender, EventArgs e)
        {
            // Close the popup
            await PopupNavigation.Instance.PopAsync();
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            // Runs once the base appearing animation ends, fading the content to full opacity over
            // 250 milliseconds.
            return Content.FadeTo(1, 250, null);
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
               return Content.FadeTo(1, 250, null);
        }

        /// <summary>
        /// Shared by both horizontal swipe cases; being async void, callers continue without
        /// waiting for the pop to finish.
        /// </summary>
        private async void Close()
        {
            await PopupNavigation.Instance.PopAsync();
        }

        void OnSwiped(object sender, SwipedEventArgs e)
        {
            switch (e.Direction)
            {
                case SwipeDirection.Right:
                    {
                        Close();
                        break;
                    }
                case SwipeDirection.Left:
                    {
                        Close();
                        break;
                    }
                // Vertical swipes are recognised but leave the popup open.
                case SwipeDirection.Up:
                    {
                        break;
                    }
                case SwipeDirection.Down:
                    {
                        break;
                    }
            }
        }
    }
}
