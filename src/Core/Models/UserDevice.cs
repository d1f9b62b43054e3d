/*
 * Describes one install of the app to the server: its user, app and OS versions, and its push
 * registration.
 */
namespace Core.Models
{
    public class UserDevice
    {
        public string Username { get; set; }
        public string AppVersion { get; set; }
        public string DevicePlatform { get; set; }
        public string DeviceOS { get; set; }
        public string DeviceOSVersion { get; set; }
        public string DeviceType { get; set; }
        public string DevicePushToken { get; set; }
        public string DeviceInstallationId { get; set; }
    }
}
