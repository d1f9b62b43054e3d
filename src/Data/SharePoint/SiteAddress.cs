using System;

namespace Data.SharePoint
{
    public static class SiteAddress
    {
        /// <summary>
        /// The address a request goes to: with PRINENO_SERVER set (for example http://127.0.0.1:5080),
        /// that server with the site URL's path and query; otherwise the site URL itself.
        /// </summary>
        public static string Resolve(string url)
        {
            var server = Environment.GetEnvironmentVariable("PRINENO_SERVER");
            if (string.IsNullOrEmpty(server)) return url;
            return server.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
    }
}
