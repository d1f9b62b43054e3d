using System;
using System.Linq;
using Core.Models;
using MonkeyCache.FileStore;
using Newtonsoft.Json.Linq;

namespace SharedLogic
{
    public class NewsItemManager
    {
        /// <summary>
        /// How many of the user's news items were created since the count was last taken for that
        /// user (all of them the first time); the time of this count is kept for the next one.
        /// </summary>
        public int GetNewNewsItemForCurrentUserCount(UserProfile profile)
        {
            var key = "NewsLastCounted_" + profile?.Username;
            var lastCounted = Barrel.Current.Get<DateTime>(key);
            var items = Site.Client<JObject>().GetListItems("News");
            Barrel.Current.Add(key, DateTime.Now, TimeSpan.FromDays(365));
            return items.Count(i => i.Value<DateTime>("Created") > lastCounted);
        }
    }
}
