/*
 * Shows an external address handed in when the page is pushed, and offers two tab commands that
 * both pop the current page through the application's main page. Errors in either command go to
 * Utils.HandleError.
 */
using System;
using PrineNo.Helpers;
using FreshMvvm;
using Xamarin.Forms;
using PrineNo.Areas.Main;

namespace PrineNo.Areas.WebView
{
    public class WebViewPageModel : FreshBasePageModel
    {
        private string externalUrl;

        public string ExternalUrl
        {
            get => externalUrl;
            set
            {
                if (string.Equals(externalUrl, value, StringComparison.Ordinal))
                    return;

                externalUrl = value;
                RaisePropertyChanged(nameof(ExternalUrl));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // A null initData leaves ExternalUrl unset; any other non-string value makes the cast
            // throw InvalidCastException.
            if (initData != null)
                ExternalUrl = (string)initData;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        public Xamarin.Forms.Command NewsTab
        {
            get
            {
                // Each read of the property builds a new Command instance.
                return new Xamarin.Forms.Command(async () =>
                {
                    try
                    {
                        // If MainPage is not a MasterNavigationService, the cast throws and the
                        // catch below hands the exception to Utils.HandleError.
                        await ((MasterNavigationService)Application.Current.MainPage).PopPage(false, true);

                    }
                    catch (Exception ex)
                    {
                        Utils.HandleError(ex);
                    }

                });
            }
        }

        public Xamarin.Forms.Command MyToolsTab
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    try
                    {
                        // Runs the same pop with the same arguments as NewsTab.
                        await ((MasterNavigationService)Application.Current.MainPage).PopPage(false, true);

                    }
                    catch (Exception ex)
                    {
                        Utils.HandleError(ex);
                    }

                });
            }
        }
    }
}
