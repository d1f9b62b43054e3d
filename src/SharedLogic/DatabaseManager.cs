/*
 * Static front to IDatabaseService. Each call resolves the service from FreshIOC again, so it must
 * be registered before first use. SaveUser stays internal to this assembly.
 */
using System.Threading.Tasks;
using Core.Models;
using Core.Services;
using FreshMvvm;

namespace SharedLogic
{
    public static class DatabaseManager
    {
        static IDatabaseService Database => FreshIOC.Container.Resolve<IDatabaseService>();

        public static Task<AuthenticatedUser> GetUser() => Database.GetUser();

        internal static Task SaveUser(AuthenticatedUser user) => Database.SaveUser(user);

        public static Task<DeviceToken> GetDevice() => Database.GetDevice();

        public static void ResetData() => Database.ResetData();
    }
}
