/*
 * Page model that holds the portal URL to show in PageUrl. The URL is chosen at Init from the
 * passed tab name and later replaced by the tab commands. The model also pushes the settings page
 * on request. PageUrl raises a change notification only when the new value differs from the
 * current one.
 */
using System;
using FreshMvvm;
using Xamarin.Forms;
using PrineNo.Areas.Settings;
using PrineNo.Helpers;
using Acr.UserDialogs;

namespace PrineNo.Areas.Main
{
    public class MainPageModel : FreshBasePageModel
    {
        private string _pageUrl;
        public string PageUrl
        {
            get { return _pageUrl; }
            set
            {
                // don't need to update property change each time
                if (String.Equals(_pageUrl, value)) return;

                _pageUrl = value;
                RaisePropertyChanged();
            }
        }

        public MainPageModel()
        {
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Null initData or "news" selects the news route, and "mytools" selects my-tools. Any
            // other value leaves PageUrl unchanged.
            if (initData != null)
            {
                if ("news" == initData.ToString())
                {
                    PageUrl = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news";
                }
                else if ("mytools" == initData.ToString())
                {
                    PageUrl = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/my-tools";
                }
            }
            else
            {
                PageUrl = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news";
            }
        }

        #region External Flyout Item Commands

        /// <summary>
        /// Expression-bodied, so each read creates a new Command. The true argument asks FreshMvvm
        /// to push the settings page modally.
        /// </summary>
        public Command Settings => new Command(async () =>
        {
            try
            {
                await CoreMethods.PushPageModel<SettingsPageModel>(true);
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        });

        /// <summary>
        /// Each tab command only sets PageUrl. Choosing the tab already shown raises no change,
        /// because of the equality check in the setter.
        /// </summary>
        public Command NewsTab
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        PageUrl = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/news";
                    }
                    catch (Exception ex)
                    {
                        Utils.HandleError(ex);
                    }
                });
            }
        }

        public Command MyToolsTab
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        PageUrl = "https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#/my-tools";
                    }
                    catch (Exception ex)
                    {
                        Utils.HandleError(ex);
                    }
                });
            }
        }

        #endregion
    }
}
