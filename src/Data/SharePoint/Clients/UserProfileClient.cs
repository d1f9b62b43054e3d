/*
 * Reads the GetMyProperties response body straight into UserProfile, matching fields by name;
 * failures surface as the exceptions ClientBase.Execute throws.
 */
using Core.Models;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;

namespace Data.SharePoint.Clients
{
    public class UserProfileClient : ClientBase<UserProfile>
    {
        public UserProfileClient(string siteUrl, IAuthenticator authenticator) : base(siteUrl, authenticator)
        {
        }

        /// <summary>The profile of the user whose token signs the request.</summary>
        public UserProfile GetCurrentUserProfile()
            => JsonConvert.DeserializeObject<UserProfile>(Execute(new RestRequest("_api/SP.UserProfiles.PeopleManager/GetMyProperties", Method.GET)));
    }
}
