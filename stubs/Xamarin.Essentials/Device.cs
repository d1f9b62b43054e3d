// Device stand-in for Xamarin.Essentials (the served package only throws when it is not on a phone):
// the device calls PrineNo makes, answered by this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        // Nothing to record: the version is read from the running app whenever it is asked for.
        public static void Track() { }

        /// <summary>The version of the running app, that is of the assembly that holds its Application class.</summary>
        public static string CurrentVersion
        {
            get
            {
                var version = Xamarin.Forms.Application.Current?.GetType().Assembly.GetName().Version;
                return version == null ? null : version.ToString(3);
            }
        }
    }

    public struct DevicePlatform
    {
        readonly string _name;

        public DevicePlatform(string name) => _name = name;

        public override string ToString() => _name;
    }

    public static class DeviceInfo
    {
        public static string Manufacturer => ReadOr("/sys/class/dmi/id/sys_vendor", "Unknown");

        public static string Name => Environment.MachineName;

        public static DevicePlatform Platform => new DevicePlatform(
            RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "Linux" : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "macOS" : "Windows");

        public static string VersionString => Environment.OSVersion.Version.ToString();

        static string ReadOr(string file, string fallback) => File.Exists(file) ? File.ReadAllText(file).Trim() : fallback;
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        /// <summary>This machine has no browser to hand the page to: the address is shown instead.</summary>
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Console.WriteLine($"[phone] dialling {number}");
    }

    /// <summary>Kept in a file in the user's data folder.</summary>
    public static class SecureStorage
    {
        static readonly object Lock = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "xamarin.essentials", "securestorage.json");

        public static Task<string> GetAsync(string key)
        {
            lock (Lock)
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (Lock)
            {
                var values = Read();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
            return Task.CompletedTask;
        }

        static Dictionary<string, string> Read()
            => File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
    }
}
