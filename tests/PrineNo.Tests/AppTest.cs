using PrineNo.Host;
using SharePoint;
using Xamarin.Forms;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrineNo.Tests
{
    /// <summary>
    /// Each test starts its own intranet server stand-in and data folder, then the app on the phone
    /// stand-in as the host does, and drives it by the numbered items on its screen.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected const string Driver = "alex.driver@company.example";
        protected const string DriverPassword = "Tram#2026";
        protected const string OfficeUser = "sam.o'brien@company.example";
        protected const string OfficePassword = "Office#2026";

        static readonly TextWriter ConsoleOut = Console.Out;
        readonly StringWriter _output = new();
        protected readonly string DataFolder = Directory.CreateTempSubdirectory("prineno").FullName;
        protected IntranetServer Server;
        protected Phone Phone;

        protected AppTest()
        {
            Console.SetOut(TextWriter.Synchronized(_output));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Server = Task.Run(() => IntranetServer.StartAsync()).Result;
            Environment.SetEnvironmentVariable("PRINENO_SERVER", Server.Url);
            Phone = Phone.Start();
        }

        public void Dispose()
        {
            StopServer();
            Console.SetOut(ConsoleOut);
            Directory.Delete(DataFolder, true);
        }

        /// <summary>Stops the server off the main thread, whose queue nobody pumps while the test waits.</summary>
        protected void StopServer() => Task.Run(() => Server.DisposeAsync().AsTask()).Wait();

        /// <summary>What the app, the device and the server wrote to the console.</summary>
        protected string Output => _output.ToString();

        protected string Screen => Phone.Screen();

        protected Page Top => Phone.TopPage();

        protected IEnumerable<string> Alerts => Phone.Dialogs.Alerts;

        /// <summary>Taps the first item on the screen whose text contains text.</summary>
        protected void Tap(string text) => Phone.Run(Item(text).ToString());

        protected void Type(string label, string value) => Phone.Run($"type {Item(label)} {value}");

        protected int Item(string text, bool exactly = false)
        {
            var line = Screen.Split('\n').FirstOrDefault(l => l.StartsWith('[') && (exactly ? l.EndsWith(text) : l.Contains(text)))
                ?? throw new Xunit.Sdk.XunitException($"No item '{text}' on the screen:\n{Screen}");
            return int.Parse(line[1..line.IndexOf(']')]);
        }

        protected void WaitFor(Func<bool> condition, int seconds = 10)
            => Assert.True(Phone.WaitFor(condition, seconds), "Timed out; the screen is:\n" + Screen);

        protected void WaitForPage<T>(int seconds = 10) where T : Page => WaitFor(() => Top is T, seconds);

        protected void SignIn(string username, string password)
        {
            Type("Username", username);
            Type("Password", password);
            Tap("SIGN IN");
        }

        /// <summary>Signs in, sets the PIN 1234 and waits for the main shell.</summary>
        protected void SignInWithPin(string username = Driver, string password = DriverPassword)
        {
            SignIn(username, password);
            WaitForPage<Areas.Authentication.PinPage>();
            EnterPin("1234");
            WaitForPage<Areas.Main.MainPage>();
        }

        protected void EnterPin(string pin)
        {
            Type("PIN:", pin);
            Tap(Screen.Contains("(SET PIN)") ? "(SET PIN)" : "(SIGN IN)");
        }
    }
}
