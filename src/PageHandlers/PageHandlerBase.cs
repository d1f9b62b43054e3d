using System.Threading.Tasks;
using Core.Models;
using Xamarin.Forms;

namespace PrineNo.PageHandlers
{
    /// <summary>
    /// Takes over a web page that the app fills in for the user. PageHandlerAsync hands each
    /// navigation to the first handler whose CanHandle accepts its url.
    /// </summary>
    public abstract class PageHandlerBase
    {
        public abstract string Title { get; }

        /// <summary>Shown on the loading page while the handler works.</summary>
        public virtual string LoadingText { get; set; } = "Signing in...";

        public abstract bool CanHandle(string url);

        public abstract Task HandleNavigatingAsync(WebView webView, string url, UserCredential credential);

        public abstract Task HandleNavigatedAsync(WebView webView, string url, UserCredential credential);
    }
}
