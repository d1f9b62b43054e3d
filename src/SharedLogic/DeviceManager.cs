using Core.Models;

namespace SharedLogic
{
    public static class DeviceManager
    {
        /// <summary>Sends the device and its push registration to the server for the user.</summary>
        public static void SetUserDeviceInfo(UserDevice userDevice, UserProfile profile)
        {
            userDevice.Username = profile?.Username;
            Site.Client<UserDevice>().AddListItem("UserDevices", userDevice);
        }
    }
}
