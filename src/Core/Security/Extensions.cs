/*
 * Converts between string and SecureString. ToSecureString copies each character, treats null as
 * empty and makes the result read-only. ToInsecureString copies into unmanaged memory, builds a
 * managed string from it and zeroes that memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Core.Security
{
    public static class Extensions
    {
        public static SecureString ToSecureString(this string value)
        {
            var secure = new SecureString();
            foreach (var c in value ?? string.Empty)
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }

        public static string ToInsecureString(this SecureString value)
        {
            if (value == null) return null;
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                // Only the unmanaged copy is zeroed; the returned string stays in managed memory
                // like any other.
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
