using System;
using System.Collections.Generic;
using System.Linq;
using Core.Models;

namespace SharedLogic
{
    public static class ConfigManager
    {
        /// <summary>The config list from the server, or the copy cached when it last answered.</summary>
        public static List<ConfigItem> LoadConfig()
            => Site.LoadCached("Config", () => Site.Client<ConfigItem>().GetListItems("Config"), "Config not loaded, the cached copy is used");

        public static string GetConfigValue(List<ConfigItem> config, string key, string defaultValue)
            => config?.FirstOrDefault(c => string.Equals(c.Title, key, StringComparison.OrdinalIgnoreCase))?.Value ?? defaultValue;
    }
}
