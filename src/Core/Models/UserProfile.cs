/*
 * The signed-in user's profile. RosterProvider decides from RosterId alone whether a user has a
 * roster, and keys its cache by Username.
 */
namespace Core.Models
{
    public class UserProfile
    {
        public string Username { get; set; }
        public string DisplayName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmployeeRole { get; set; }
        public string Office { get; set; }
        /// <summary>Set for rostered staff only.</summary>
        public string RosterId { get; set; }
        public string PasswordLastSet { get; set; }
    }
}
