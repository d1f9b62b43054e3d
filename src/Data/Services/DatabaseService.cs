using System.Threading.Tasks;
using Core.Database;
using Core.Models;
using Core.Services;
using SQLite;

namespace Data.Services
{
    public class DatabaseService : IDatabaseService
    {
        readonly SQLiteConnection _connection;

        public DatabaseService(ISQLiteFactory factory)
        {
            _connection = factory.GetConnection();
            _connection.CreateTable<AuthenticatedUser>();
            _connection.CreateTable<DeviceToken>();
        }

        public Task<AuthenticatedUser> GetUser() => Task.FromResult(_connection.Table<AuthenticatedUser>().FirstOrDefault());

        /// <summary>Only one user is kept on the device.</summary>
        public Task SaveUser(AuthenticatedUser user)
        {
            _connection.RunInTransaction(() =>
            {
                _connection.DeleteAll<AuthenticatedUser>();
                _connection.Insert(user);
            });
            return Task.CompletedTask;
        }

        public Task<DeviceToken> GetDevice() => Task.FromResult(_connection.Table<DeviceToken>().FirstOrDefault());

        public Task SaveDevice(DeviceToken device)
        {
            _connection.RunInTransaction(() =>
            {
                _connection.DeleteAll<DeviceToken>();
                _connection.Insert(device);
            });
            return Task.CompletedTask;
        }

        public void ResetData() => _connection.DeleteAll<AuthenticatedUser>();
    }
}
