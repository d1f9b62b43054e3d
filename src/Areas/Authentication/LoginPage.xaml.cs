namespace PrineNo.Areas.Authentication {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class LoginPage : global::Xamarin.Forms.ContentPage {
        
        public LoginPage() {
            this.InitializeComponent();
            try {
                global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            }
            catch (global::System.Exception ex) {
                global::PrineNo.Helpers.Utils.HandleError(ex, "Error from LoginPage()", true);
            }
        }
    }
}
