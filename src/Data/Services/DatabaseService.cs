/*
 * Keeps the signed-in user and the device's push registration in SQLite, at most one row each. The
 * constructor creates both tables when missing, getters read the first row, and saves replace
 * inside one transaction. The Task-returning methods all finish synchronously.
 */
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

        public Task SaveUser(AuthenticatedUser user) => Replace(user);

        public Task<DeviceToken> GetDevice() => Task.FromResult(_connection.Table<DeviceToken>().FirstOrDefault());

        public Task SaveDevice(DeviceToken device) => Replace(device);

        /// <summary>
        /// Clears only the user table; the device row stays.
        /// </summary>
        public void ResetData() => _connection.DeleteAll<AuthenticatedUser>();

        /// <summary>The device keeps one user and one push registration: the new row replaces any other.</summary>
        Task Replace<T>(T row)
        {
            // Inside the transaction, a failing Insert also rolls back the delete, so the previous
            // row survives.
            _connection.RunInTransaction(() =>
            {
                _connection.DeleteAll<T>();
                _connection.Insert(row);
            });
            return Task.CompletedTask;
        }
    }
}
