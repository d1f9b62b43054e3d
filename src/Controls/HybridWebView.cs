using System;
using Xamarin.Forms;

namespace PrineNo.Controls
{
    /// <summary>
    /// A WebView that the platform loads from URL. The platform reports the page's script messages
    /// and its navigations through the Invoke methods, which hand them to the registered actions.
    /// </summary>
    public class HybridWebView : WebView
    {
        public static readonly BindableProperty URLProperty = BindableProperty.Create(nameof(URL), typeof(string), typeof(HybridWebView), default(string));

        Action<string> _action;
        Action<string> _navigatingAction;
        Action<string> _navigatedAction;
        string _javaScript;

        public string URL
        {
            get => (string)GetValue(URLProperty);
            set => SetValue(URLProperty, value);
        }

        /// <summary>The address the page is on, routes inside the page included, as of the last navigation.</summary>
        public string RouteURL { get; private set; }

        /// <summary>Script for the iOS platform to run in the page.</summary>
        public string JavaScript
        {
            get => _javaScript;
            set
            {
                _javaScript = value;
                OnPropertyChanged(nameof(JavaScript));
            }
        }

        public void RegisterAction(Action<string> callback) => _action = callback;

        public void RegisterNavigatingAction(Action<string> callback) => _navigatingAction = callback;

        public void RegisterNavigatedAction(Action<string> callback) => _navigatedAction = callback;

        public void InvokeAction(string data)
        {
            if (data != null) _action?.Invoke(data);
        }

        public void InvokeNavigating(string url) => _navigatingAction?.Invoke(url);

        public void InvokeNavigated(string url)
        {
            RouteURL = url;
            _navigatedAction?.Invoke(url);
        }
    }
}
