// Stand-in for MonkeyCache.FileStore (the package is not served here): a key-value cache kept as one
// JSON file a key under the user's data folder, each entry with its expiry.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MonkeyCache.FileStore
{
    public class Barrel
    {
        static readonly object Lock = new object();

        public static string ApplicationId { get; set; }

        public static Barrel Current { get; } = new Barrel();

        string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), ApplicationId, "MonkeyCache");

        string FileOf(string key)
        {
            using (var sha = SHA256.Create())
                return Path.Combine(Folder, BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", "") + ".json");
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var entry = new JObject { ["Expires"] = DateTime.UtcNow.Add(expireIn), ["Data"] = data == null ? JValue.CreateNull() : JToken.FromObject(data) };
            lock (Lock)
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllText(FileOf(key), entry.ToString(Formatting.None));
            }
        }

        /// <summary>The stored value, or default(T) when there is none or it has expired.</summary>
        public T Get<T>(string key)
        {
            JObject entry;
            lock (Lock)
            {
                var file = FileOf(key);
                if (!File.Exists(file)) return default(T);
                entry = JObject.Parse(File.ReadAllText(file));
            }
            // An expired entry gives default(T) in this stub, unlike MonkeyCache, whose Get still
            // returns expired data and leaves the check to IsExpired.
            if (entry.Value<DateTime>("Expires") < DateTime.UtcNow) return default(T);
            return entry["Data"].ToObject<T>();
        }

        public bool Exists(string key)
        {
            lock (Lock) return File.Exists(FileOf(key));
        }

        public void Empty(params string[] key)
        {
            lock (Lock)
                foreach (var k in key)
                    File.Delete(FileOf(k));
        }

        public void EmptyAll()
        {
            lock (Lock)
                if (Directory.Exists(Folder))
                    foreach (var file in Directory.GetFiles(Folder))
                        File.Delete(file);
        }
    }
}
