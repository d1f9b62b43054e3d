using System.Collections.Generic;
using System.Linq;
using Core.Models;
using MonkeyCache.FileStore;
using Newtonsoft.Json.Linq;

namespace SharedLogic
{
    public static class YourSayManager
    {
        const string RoutesKey = "JourneyRoutes";

        /// <summary>The journey routes from the server, cached; the cached ones when it does not answer.</summary>
        public static List<string> LoadJourneyRoutes()
            => Site.LoadCached(RoutesKey, () => Site.Client<JObject>().GetListItems("JourneyRoutes").Select(r => r.Value<string>("Title")).ToList(),
                "Journey routes not loaded, the cached ones are used");

        /// <summary>The cached routes, loaded first when none are cached.</summary>
        public static List<string> GetJourneyRoutes() => Barrel.Current.Get<List<string>>(RoutesKey) ?? LoadJourneyRoutes();

        public static void SubmitYourSay(string kind, string route, string message, UserProfile profile)
            => Site.Client<object>().AddListItem("YourSay", new { Kind = kind, Route = route, Message = message, profile?.Username });
    }
}
