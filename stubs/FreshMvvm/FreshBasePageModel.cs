// Stand-in for FreshMvvm's page model base (the package is not served here).
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Page CurrentPage { get; internal set; }

        public PageModelCoreMethods CoreMethods { get; internal set; }

        public virtual void Init(object initData) { }

        /// <summary>Receives what a page pushed from this one hands back.</summary>
        public virtual void ReverseInit(object returnedData) { }

        protected virtual void ViewIsAppearing(object sender, EventArgs e) { }

        protected virtual void ViewIsDisappearing(object sender, EventArgs e) { }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        internal void WireEvents(Page page)
        {
            page.Appearing += ViewIsAppearing;
            page.Disappearing += ViewIsDisappearing;
        }
    }

    /// <summary>Pushes and pops page models through the navigation service registered in FreshIOC.</summary>
    public class PageModelCoreMethods
    {
        public async Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            await Navigation.PushPage(page, page.GetModel(), modal, animate);
        }

        /// <summary>
        /// PopPageModel here takes no data and never calls ReverseInit on the page model below.
        /// FreshMvvm's PopPageModel(data) hands that data to the previous page model's ReverseInit.
        /// </summary>
        public Task PopPageModel(bool modal = false, bool animate = true) => Navigation.PopPage(modal, animate);

        static IFreshNavigationService Navigation => FreshIOC.Container.Resolve<IFreshNavigationService>();
    }
}
