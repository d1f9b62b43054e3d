/*
 * Acts as the app's master-detail shell and FreshMvvm navigation service. The detail side is a
 * navigation stack rooted at MainPage, and the master side is a menu. Construction builds both
 * sides, registers this instance as the navigation service, and subscribes to messaging-center
 * messages. A page-navigation message carries a string that is routed on the main thread. Portal
 * URLs are shown inside MainPage, other http strings push a web view, and "yoursay" or "roster"
 * push those pages.
 */
using System;
using System.Threading.Tasks;
using FreshMvvm;
using Xamarin.Forms;

using PrineNo.Helpers;
using PrineNo.Areas.Roster;
using PrineNo.Areas.Yoursay;
using PrineNo.Areas.WebView;
using System.Timers;
using Xamarin.Essentials;
using MonkeyCache.FileStore;
using Acr.UserDialogs;

namespace PrineNo.Areas.Main
{
	public class MasterNavigationService : MasterDetailPage, IFreshNavigationService
	{
		/// <summary>
		/// The detail stack that non-modal pushes and pops act on. SetupPage replaces it with a new
		/// instance, so any earlier reference to it goes stale.
		/// </summary>
		private NavigationPage _navigationPage;

		public MasterNavigationService() 
		{
			Initialise();
		}

		public void Initialise()
		{
			try
			{
				SetupPage();

				CreateMenuPage();
				RegisterNavigation();

				// Any menu-close message simply hides the master pane.
				MessagingCenter.Subscribe<object>(this, App.Messages.MenuCloseMessage, (sender) =>
				{
					IsPresented = false;

				}, null);

				MessagingCenter.Subscribe<object, string>(this, App.Messages.PageNavigationMessage, (sender, data) =>
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						try
						{
							IsPresented = false;

							if (data.Contains("https://staffportal.example/sites/staffapp/mobile/Pages/app.aspx#"))
							{
								// Portal addresses are loaded inside MainPage rather than pushed.
								// If something else is on top, SetupPage rebuilds the detail stack
								// so that a fresh MainPage becomes current.
								var mainPage = _navigationPage.CurrentPage as MainPage;

								if (mainPage == null)
								{
									SetupPage();

									mainPage = _navigationPage.CurrentPage as MainPage;
								}

								var mainPageModel = mainPage.GetModel() as MainPageModel;

								mainPageModel.PageUrl = data;

							}
                            else if (data.Contains("http"))
                            {
								// Any other string containing "http" is passed as init data to a
								// web view page model, and that page is pushed non-modally.
								var webviewPage = FreshPageModelResolver.ResolvePageModel<WebViewPageModel>(data);

								await PushPage(webviewPage, webviewPage.GetModel(), false);
							}
							//bottomtab specific pages
							else
							{
								// Strings that match none of the cases are ignored without any
								// error.
								switch (data)
								{
									case "yoursay":
										var yoursayPage = FreshPageModelResolver.ResolvePageModel<YoursayPageModel>();

										await PushPage(yoursayPage, yoursayPage.GetModel());
										break;
									case "roster":
										var rosterPage = FreshPageModelResolver.ResolvePageModel<RosterPageModel>();
										await PushPage(rosterPage, rosterPage.GetModel());

										break;
								}
							}
						}
						catch (Exception ex)
						{
							Utils.HandleError(ex);
						}
					});
				}, null);
			} catch (Exception ex)
			{
				Utils.HandleError(ex, null, true);
			}
		}

		protected void RegisterNavigation()
		{
			FreshMvvm.FreshIOC.Container.Register<IFreshNavigationService>(this);
		}

		private void SetupPage()
		{
			_navigationPage = new NavigationPage(FreshPageModelResolver.ResolvePageModel<MainPageModel>())
			{
				BarBackgroundColor = Xamarin.Forms.Color.FromHex("696158"),
				BarTextColor = Color.White
			};

			Detail = _navigationPage;
		}

		public string NavigationServiceName => nameof(MasterNavigationService);

		public void NotifyChildrenPageWasPopped()
		{
		}

		public virtual async Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animated = true)
		{
			// Modal pages are wrapped in their own NavigationPage so they get a navigation bar.
			// Non-modal pages go onto the detail stack.
			if (modal)
				await Navigation.PushModalAsync(new NavigationPage(page), animated);
			else
				await _navigationPage.PushAsync(page, animated);
		}

		public virtual async Task PopPage(bool modal = false, bool animate = true)
		{
			if (modal)
				await Navigation.PopModalAsync(animate);
			else
				await _navigationPage.PopAsync(animate);
		}

		public virtual async Task PopToRoot(bool animate = true)
		{
			// Only the detail stack is reset, and any modal pages stay open.
			await _navigationPage.PopToRootAsync(animate);
		}

		protected void CreateMenuPage()
		{
			var menuPage = new MenuPage();
			Master = new NavigationPage(menuPage)
			{
				Title = "Menu",
				Icon = (FileImageSource)"Hamburger"
			};
		}

		public Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel
		{
			return Task.FromResult<FreshBasePageModel>(null);
		}
	}
}
