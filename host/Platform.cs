// The phone stand-in's platform: the Xamarin.Forms services a platform head provides, run on a main
// thread that is a queue of work, and the DependencyService implementations a phone head registers.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Acr.UserDialogs;
using Core.Database;
using Core.Services;
using PrineNo.Helpers;
using PrineNo.Interfaces;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PrineNo.Host
{
    /// <summary>The main thread: work posted from any thread runs in order on the thread that pumps it.</summary>
    public sealed class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new();
        public Thread Thread { get; } = Thread.CurrentThread;

        public void Invoke(Action action) => _queue.Add(action);

        /// <summary>Makes this the calling thread's context, as it is on the main thread, until the result is disposed.</summary>
        public IDisposable Enter()
        {
            var previous = Current;
            SetSynchronizationContext(this);
            return new Exit(() => SetSynchronizationContext(previous));
        }

        sealed class Exit(Action action) : IDisposable
        {
            public void Dispose() => action();
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        /// <summary>Runs the next piece of work that arrives within wait; false when none did.</summary>
        public bool RunOne(TimeSpan wait)
        {
            if (!_queue.TryTake(out var action, wait)) return false;
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[host] unhandled: {ex}");
            }
            return true;
        }
    }

    sealed class PlatformServices : IPlatformServices
    {
        readonly MainThread _main;

        public PlatformServices(MainThread main) => _main = main;

        public bool IsInvokeRequired => Thread.CurrentThread != _main.Thread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => _main.Invoke(action);
        public Ticker CreateTicker() => new NoAnimationTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 22, NamedSize.Title => 24, _ => 16
        };
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The app keeps no isolated storage.");
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri}");
        public void QuitApplication() => Console.WriteLine("[host] quit requested");
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new(new Size(100, 20));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _main.Invoke(() =>
            {
                if (!callback()) timer.Dispose();
            }), null, interval, interval);
        }
    }

    /// <summary>A text screen draws no frames, so animations end as soon as they start.</summary>
    sealed class NoAnimationTicker : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    sealed class ScreenInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new(1080, 1920);
        public override Size ScaledScreenSize => new(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The app's database file in the user's data folder.</summary>
    sealed class SQLiteFactory : ISQLiteFactory
    {
        public SQLiteConnection GetConnection()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PrineNo");
            Directory.CreateDirectory(folder);
            return new SQLiteConnection(Path.Combine(folder, "prineno.db3"));
        }
    }

    sealed class CookieService : ICookieService
    {
        /// <summary>Nothing to clear: the web view stand-in keeps no cookies.</summary>
        public void ClearAllCookies() { }
    }

    sealed class CustomService : ICustomService
    {
        readonly Phone _phone;

        public CustomService(Phone phone) => _phone = phone;

        /// <summary>Sets the app icon's badge, here a line, to the user's count of new news items.</summary>
        public void UpdateBadgeCount() => Console.WriteLine($"[badge] {Utils.GetNewNewsItemForCurrentUserCount()}");

        public void CloseApplication() => _phone.Close();
    }

    /// <summary>Alerts and loading notices are printed; a confirmation is answered by the next typed line.</summary>
    public sealed class ConsoleDialogs : IUserDialogs
    {
        public List<string> Alerts { get; } = new();
        public string Loading { get; private set; }
        public ConfirmConfig Confirming { get; private set; }
        TaskCompletionSource<bool> _answer;

        public void Alert(string message, string title = null)
        {
            Alerts.Add($"{title}: {message}");
            Console.WriteLine($"[alert] {title}: {message}");
        }

        public void ShowLoading(string title = null) => Loading = title ?? "Loading";

        public void HideLoading() => Loading = null;

        public Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            Confirming = config;
            _answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Console.WriteLine($"[confirm] {config.Title}: {config.Message} ({config.OkText ?? "OK"}: y / {config.CancelText ?? "Cancel"}: n)");
            return _answer.Task;
        }

        public void Answer(bool ok)
        {
            Confirming = null;
            _answer.TrySetResult(ok);
        }
    }
}
