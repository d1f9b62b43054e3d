/*
 * Encrypt fetches or creates a 256-bit key in SecureStorage, encrypts the UTF-8 text under a fresh
 * IV and returns IV plus ciphertext as Base64. Decrypt reads that IV back off and reverses the
 * steps. Decrypt never creates a key, so once the stored key is gone every earlier text decrypts
 * to null rather than throwing.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Core.Security
{
    /// <summary>
    /// Encrypts the stored password with AES under a key made on first use and kept in the device's
    /// secure storage.
    /// </summary>
    public static class CredentialEncryption
    {
        const string KeyName = "credential_key";

        public static async Task<string> Encrypt(string plainText)
        {
            using (var aes = Aes.Create())
            {
                // The key is set first, and the IV read below is the random one Aes.Create
                // supplies. The default CBC mode with PKCS7 padding is what Decrypt relies on too.
                aes.Key = await GetKey(true);
                using (var encryptor = aes.CreateEncryptor())
                {
                    // Null is encrypted as the empty string, so it comes back from Decrypt as ""
                    // and not null.
                    var plain = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    // Layout is 16 bytes of IV, then the ciphertext padded up to a multiple of 16.
                    // For 5 bytes of text that is 16 + 16 = 32 bytes, or 44 Base64 characters.
                    var stored = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(stored, 0);
                    cipher.CopyTo(stored, aes.IV.Length);
                    return Convert.ToBase64String(stored);
                }
            }
        }

        /// <summary>The plain text, or null when there is no key or the text does not decrypt with it.</summary>
        public static async Task<string> Decrypt(string cipherText)
        {
            var key = await GetKey(false);
            if (key == null || string.IsNullOrEmpty(cipherText)) return null;
            try
            {
                var stored = Convert.FromBase64String(cipherText);
                using (var aes = Aes.Create())
                {
                    // BlockSize is 128 bits, so the first 16 bytes are the IV. Input shorter than
                    // that makes Array.Copy throw ArgumentException, which the catch turns into
                    // null.
                    var iv = new byte[aes.BlockSize / 8];
                    Array.Copy(stored, iv, iv.Length);
                    using (var decryptor = aes.CreateDecryptor(key, iv))
                        return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(stored, iv.Length, stored.Length - iv.Length));
                }
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentException)
            {
                // A wrong key or damaged data normally fails padding with CryptographicException,
                // and bad Base64 gives FormatException; each becomes null.
                return null;
            }
        }

        static async Task<byte[]> GetKey(bool create)
        {
            var stored = await SecureStorage.GetAsync(KeyName);
            if (stored != null) return Convert.FromBase64String(stored);
            if (!create) return null;
            // Only Encrypt passes create as true, so the key first appears at the first encryption
            // and Decrypt never writes to storage.
            var key = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(key);
            await SecureStorage.SetAsync(KeyName, Convert.ToBase64String(key));
            return key;
        }
    }
}
