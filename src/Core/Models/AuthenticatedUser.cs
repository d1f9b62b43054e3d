using SQLite;

namespace Core.Models
{
    /// <summary>The signed-in user as stored on the device, the password encrypted.</summary>
    public class AuthenticatedUser
    {
        [PrimaryKey]
        public string Username { get; set; }
        public string EncryptedPassword { get; set; }
        public string PinHash { get; set; }
    }

    /// <summary>The device's push registration, as the platform head stores it.</summary>
    public class DeviceToken
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string DeviceTokenText { get; set; }
        public string GuidText { get; set; }
    }
}
