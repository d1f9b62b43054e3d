// Stand-in for Rg.Plugins.Popup (the package is not served here): a page shown over the current one,
// with the two animation hooks a popup overrides, and the stack of popups on screen.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        protected internal virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;

        protected internal virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public class PopupNavigation
    {
        readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => _popupStack;

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            _popupStack.Add(page);
            ((IPageController)page).SendAppearing();
            await page.OnAppearingAnimationEndAsync();
        }

        public async Task PopAsync(bool animate = true)
        {
            var page = _popupStack.Last();
            await page.OnDisappearingAnimationBeginAsync();
            _popupStack.Remove(page);
            ((IPageController)page).SendDisappearing();
        }
    }
}
