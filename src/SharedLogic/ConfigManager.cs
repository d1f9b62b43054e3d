using System;
using System.Collections.Generic;
using System.Linq;
using Core.Analytics;
using Core.Models;
using MonkeyCache.FileStore;

namespace SharedLogic
{
    public static class ConfigManager
    {
        const string CacheKey = "Config";

        /// <summary>The config list from the server, or the copy cached when it last answered.</summary>
        public static List<ConfigItem> LoadConfig()
        {
            try
            {
                var config = Site.Client<ConfigItem>().GetListItems("Config");
                Barrel.Current.Add(CacheKey, config, TimeSpan.FromDays(30));
                return config;
            }
            catch (Exception ex)
            {
                AnalyticsService.ReportException(ex, "Config not loaded, the cached copy is used");
                return Barrel.Current.Get<List<ConfigItem>>(CacheKey) ?? new List<ConfigItem>();
            }
        }

        public static string GetConfigValue(List<ConfigItem> config, string key, string defaultValue)
            => config?.FirstOrDefault(c => string.Equals(c.Title, key, StringComparison.OrdinalIgnoreCase))?.Value ?? defaultValue;
    }
}
