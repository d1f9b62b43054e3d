/*
 * Separate exception types let callers tell sign-in and availability failures apart by type.
 * SystemUnavailableException can carry the underlying error, as ClientBase does when a request
 * does not complete.
 */
using System;

namespace Core.Exceptions
{
    public class InvalidUsernameOrPasswordException : Exception
    {
        public InvalidUsernameOrPasswordException(string message = null) : base(message) { }
    }

    public class AccountDisabledException : Exception
    {
        public AccountDisabledException(string message = null) : base(message) { }
    }

    public class SystemUnavailableException : Exception
    {
        public SystemUnavailableException(string message = null, Exception inner = null) : base(message, inner) { }
    }

    public class InsecureDeviceException : Exception
    {
        public InsecureDeviceException(string message) : base(message) { }
    }
}
