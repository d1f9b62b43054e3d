/*
 * Holds the password as a SecureString and the PIN only as a hash.
 */
using System.Security;

namespace Core.Models
{
    public class UserCredential
    {
        public string Username { get; set; }
        public SecureString Password { get; set; }
        public string PinHash { get; set; }
    }
}
