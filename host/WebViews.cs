// The phone stand-in's web view: it loads nothing, but raises navigating and then navigated for each
// address a web view is sent to, keeps the history for going back, and records the scripts the app runs.
using System.Runtime.CompilerServices;
using PrineNo.Controls;
using Xamarin.Forms;

namespace PrineNo.Host
{
    /// <summary>
    /// Gives each web view a history and a script log, raising navigation events that the shown app
    /// code handles as if a real page had loaded.
    /// </summary>
    public sealed class WebViews
    {
        sealed class State
        {
            public readonly List<string> History = new();
            public readonly List<string> Scripts = new();
        }

        /// <summary>
        /// A weak table keeps a view's state only as long as the view lives, so discarded pages
        /// leave nothing behind.
        /// </summary>
        readonly ConditionalWeakTable<WebView, State> _states = new();
        readonly MainThread _main;

        public WebViews(MainThread main) => _main = main;

        public void Attach(WebView webView)
        {
            // Idempotent: Settle calls it for every visible web view on each pass.
            if (_states.TryGetValue(webView, out _)) return;
            var state = new State();
            _states.Add(webView, state);
            webView.EvaluateJavaScriptRequested += script =>
            {
                state.Scripts.Add(script);
                Console.WriteLine($"[web] ran {script.Split('\n').Last()}");
                // Every script is logged and answers the string "null" as its result.
                return Task.FromResult("null");
            };
            webView.GoBackRequested += (_, _) =>
            {
                // E.g. history [a, b, c]: c is removed, then b too, because Navigate adds it back,
                // leaving [a, b]; with fewer than two entries going back does nothing.
                if (state.History.Count < 2) return;
                state.History.RemoveAt(state.History.Count - 1);
                var previous = state.History[^1];
                state.History.RemoveAt(state.History.Count - 1);
                Navigate(webView, previous);
            };
            webView.PropertyChanged += (_, e) =>
            {
                // Source and URL changes are navigated through Main, so they run as main-thread
                // work.
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                    _main.Invoke(() => Navigate(webView, SourceUrl(webView)));
                else if (e.PropertyName == HybridWebView.URLProperty.PropertyName)
                    _main.Invoke(() => Navigate(webView, ((HybridWebView)webView).URL));
            };
            // The first address comes from a HybridWebView's URL, else from a URL source.
            Navigate(webView, (webView as HybridWebView)?.URL ?? SourceUrl(webView));
        }

        static string SourceUrl(WebView webView) => (webView.Source as UrlWebViewSource)?.Url;

        /// <summary>Goes to url as a link in the page would: navigating, then navigated.</summary>
        public void Navigate(WebView webView, string url)
        {
            // A null view or empty address is ignored; GetOrCreateValue keeps history even for a
            // view Attach never saw, though no handlers are wired for it.
            if (webView == null || string.IsNullOrEmpty(url)) return;
            var state = _states.GetOrCreateValue(webView);
            state.History.Add(url);
            // Only a HybridWebView raises the navigating and navigated events, always in that
            // order.
            if (webView is HybridWebView hybrid)
            {
                hybrid.InvokeNavigating(url);
                hybrid.InvokeNavigated(url);
            }
        }

        /// <summary>
        /// The last address in the history, or null for an unknown view or empty history.
        /// </summary>
        public string UrlOf(WebView webView) => _states.TryGetValue(webView, out var state) && state.History.Count > 0 ? state.History[^1] : null;

        public IReadOnlyList<string> ScriptsOf(WebView webView) => _states.TryGetValue(webView, out var state) ? state.Scripts : Array.Empty<string>();

        public string Describe(WebView webView)
            => webView == null ? "no web view on this page"
                : $"[web] {UrlOf(webView)}" + string.Concat(ScriptsOf(webView).Select(s => Environment.NewLine + "[web] ran " + s.Split('\n').Last()));
    }
}
