using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Models;

namespace Core.Services
{
    public interface ICookieService
    {
        void ClearAllCookies();
    }

    public interface IRosterProvider
    {
        bool HasRoster(UserProfile profile);

        /// <summary>The user's duties, fetched again when forced or for another user, else the ones held.</summary>
        List<RosterRecord> Load(UserProfile profile, bool force);
    }

    public interface IDatabaseService
    {
        Task<AuthenticatedUser> GetUser();
        Task SaveUser(AuthenticatedUser user);
        Task<DeviceToken> GetDevice();
        Task SaveDevice(DeviceToken device);
        /// <summary>Deletes the stored user; the device's push registration stays.</summary>
        void ResetData();
    }
}
