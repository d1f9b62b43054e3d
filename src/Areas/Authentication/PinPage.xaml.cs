/*
 * Shows a PIN page without a navigation bar and keeps its entry field from holding more than four
 * characters.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using PrineNo.Helpers;

namespace PrineNo.Areas.Authentication
{    
    public partial class PinPage : ContentPage
    {
    	const int MAXPIN = 4;
    	
        public PinPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing a fifth character turns "12345" into "1234" by dropping the last character.
            if (e.NewTextValue != null && e.NewTextValue.Length > MAXPIN)
                this.entryInput.Text = this.entryInput.Text.Remove(this.entryInput.Text.Length - 1);
        }
    }
}
