/*
 * Reads a script embedded in this assembly and returns its whole text, each public method naming
 * one file under the same resource prefix.
 */
using System.IO;

namespace PrineNo.PageHandlers
{
    /// <summary>The scripts the page handlers run in sign-in pages, embedded in this assembly.</summary>
    public static class ScriptLoader
    {
        public static string LoadLoginScript() => Load("login.js");

        public static string LoadChangePasswordScript() => Load("changePassword.js");

        public static string LoadEAPLoginScript() => Load("eapLogin.js");

        static string Load(string name)
        {
            // For example, "login.js" is looked up as "PrineNo.PageHandlers.Scripts.login.js";
            // with no such resource the stream is null and StreamReader throws.
            using (var stream = typeof(ScriptLoader).Assembly.GetManifestResourceStream("PrineNo.PageHandlers.Scripts." + name))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
