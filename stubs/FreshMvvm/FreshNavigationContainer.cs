// Stand-in for FreshMvvm's navigation service and its plain container (the package is not served here).
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IFreshNavigationService
    {
        string NavigationServiceName { get; }
        void NotifyChildrenPageWasPopped();
        Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true);
        Task PopPage(bool modal = false, bool animate = true);
        Task PopToRoot(bool animate = true);
        Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel;
    }

    /// <summary>A NavigationPage that registers itself as the navigation service when it is built.</summary>
    public class FreshNavigationContainer : NavigationPage, IFreshNavigationService
    {
        public FreshNavigationContainer(Page page) : base(page)
        {
            FreshIOC.Container.Register<IFreshNavigationService>(this);
        }

        public string NavigationServiceName => nameof(FreshNavigationContainer);

        // No child containers hang under this one, so there is nobody to tell.
        public void NotifyChildrenPageWasPopped() { }

        public Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
            => modal ? Navigation.PushModalAsync(new NavigationPage(page), animate) : PushAsync(page, animate);

        public Task PopPage(bool modal = false, bool animate = true)
            => modal ? Navigation.PopModalAsync(animate) : PopAsync(animate);

        public Task PopToRoot(bool animate = true) => PopToRootAsync(animate);

        // A plain stack has no root pages to switch between.
        public Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel
            => Task.FromResult<FreshBasePageModel>(null);
    }
}
