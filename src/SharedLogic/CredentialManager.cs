using System.Security;
using System.Threading.Tasks;
using Core.Models;
using Core.Security;
using Data.SharePoint.Authentication;

namespace SharedLogic
{
    public static class CredentialManager
    {
        /// <summary>Signs in with these credentials; the token is then held for every authenticator.</summary>
        public static bool Login(string username, SecureString password) => new SPAuthenticator(Site.Url, username, password).IsAuthenticated();

        /// <summary>Stores the user with the password encrypted. An empty PIN hash keeps the one this user already set.</summary>
        public static async Task SaveNewCredential(string username, SecureString password, string pinHash)
        {
            var stored = await DatabaseManager.GetUser();
            if (string.IsNullOrEmpty(pinHash) && stored != null && stored.Username == username)
                pinHash = stored.PinHash;
            await DatabaseManager.SaveUser(new AuthenticatedUser
            {
                Username = username,
                EncryptedPassword = await CredentialEncryption.Encrypt(password.ToInsecureString()),
                PinHash = pinHash
            });
        }

        /// <summary>The stored credential, or an empty one when none is stored or it no longer decrypts.</summary>
        public static async Task<UserCredential> GetCredentials()
        {
            var user = await DatabaseManager.GetUser();
            var password = user == null ? null : await CredentialEncryption.Decrypt(user.EncryptedPassword);
            if (password == null)
                return new UserCredential { Username = string.Empty, Password = string.Empty.ToSecureString(), PinHash = string.Empty };
            return new UserCredential { Username = user.Username, Password = password.ToSecureString(), PinHash = user.PinHash };
        }

        /// <summary>True when a user who set a PIN is stored and the password still decrypts.</summary>
        public static async Task<bool> VerifyEncryption()
        {
            var user = await DatabaseManager.GetUser();
            return user != null && !string.IsNullOrEmpty(user.PinHash) && await CredentialEncryption.Decrypt(user.EncryptedPassword) != null;
        }
    }
}
