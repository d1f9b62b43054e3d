/*
 * Caches the Roster list, sorted by date, for one user. Load refetches when forced, on first use,
 * or when the profile's username differs from the cached one, all under a lock so concurrent
 * callers share one fetch.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Models;
using Core.Services;

namespace SharedLogic
{
    public class RosterProvider : IRosterProvider
    {
        readonly object _lock = new object();
        List<RosterRecord> _records;
        string _username;

        /// <summary>Only rostered staff have a roster id in their profile.</summary>
        public bool HasRoster(UserProfile profile) => !string.IsNullOrEmpty(profile?.RosterId);

        public List<RosterRecord> Load(UserProfile profile, bool force)
        {
            lock (_lock)
            {
                if (force || _records == null || _username != profile?.Username)
                {
                    _records = Site.Client<RosterRecord>().GetListItems("Roster").OrderBy(r => r.Date).ToList();
                    _username = profile?.Username;
                }
                // Callers get the cached list itself, so changing it changes what later calls
                // return.
                return _records;
            }
        }
    }
}
