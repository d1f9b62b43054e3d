/*
 * Code-behind for a XAML-defined page whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace PrineNo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppLoadingPage 
    {
        /// <summary>
        /// InitializeComponent builds the page's elements from that compiled markup.
        /// </summary>
        public AppLoadingPage() => InitializeComponent();
    }
}
