using System;
using System.Collections.Generic;
using Core.Analytics;
using Data.SharePoint.Authentication;
using Data.SharePoint.Clients;
using FreshMvvm;
using MonkeyCache.FileStore;

namespace SharedLogic
{
    /// <summary>The intranet site that the managers read and write.</summary>
    internal static class Site
    {
        internal const string Url = "https://staffportal.example/sites/staffapp/";

        /// <summary>A client signed with the registered authenticator.</summary>
        internal static ClientBase<T> Client<T>() => new ClientBase<T>(Url, FreshIOC.Container.Resolve<SPAuthenticator>());

        /// <summary>What load reads from the server, cached under key; the cached copy when the server does not answer.</summary>
        internal static List<T> LoadCached<T>(string key, Func<List<T>> load, string whenNotLoaded)
        {
            try
            {
                var items = load();
                Barrel.Current.Add(key, items, TimeSpan.FromDays(30));
                return items;
            }
            catch (Exception ex)
            {
                AnalyticsService.ReportException(ex, whenNotLoaded);
                return Barrel.Current.Get<List<T>>(key) ?? new List<T>();
            }
        }
    }
}
