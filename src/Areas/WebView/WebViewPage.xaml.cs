/*
 * Connects the XAML web view to a page handler: the page sends web view actions as page-navigation
 * messages, and logs navigating and navigated events before passing them to the handler's async
 * methods.
 */
using System;

using Xamarin.Forms;
using PrineNo.PageHandlers;

namespace PrineNo.Areas.WebView
{
    public partial class WebViewPage : ContentPage
    {
        protected internal PageHandlerAsync PageHandlerAsync;

        public WebViewPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, true);

            // The handler must exist before the web view raises any events, since the lambdas
            // below read this field.
            PageHandlerAsync = new PageHandlerAsync(webView);
            webView.RegisterAction(data => MessagingCenter.Send<object, string>(this, App.Messages.PageNavigationMessage, data));
            webView.RegisterNavigatingAction(async data => { Console.WriteLine("Navigating: " + data); await PageHandlerAsync.NavigatingAsync(data); });
            webView.RegisterNavigatedAction(async data => { Console.WriteLine("Navigated: " + data); await PageHandlerAsync.NavigatedAsync(data); });
        }
    }
}
