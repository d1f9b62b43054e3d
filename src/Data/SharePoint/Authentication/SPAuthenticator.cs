using System.Net;
using System.Security;
using Core.Exceptions;
using Core.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;

namespace Data.SharePoint.Authentication
{
    /// <summary>
    /// Signs in to the site and adds the access token to each request. The token is held once for
    /// every instance, so an authenticator built without credentials uses the token that another
    /// instance signed in for.
    /// </summary>
    public class SPAuthenticator : IAuthenticator
    {
        static readonly object Lock = new object();
        static string _accessToken;

        readonly string _siteUrl;
        readonly string _username;
        readonly SecureString _password;

        public SPAuthenticator(string siteUrl, string username, SecureString password)
        {
            _siteUrl = siteUrl;
            _username = username;
            _password = password;
        }

        /// <summary>
        /// True with a held token; otherwise signs in with this instance's credentials. A wrong name or
        /// password, a locked account and a server that does not answer each throw their exception.
        /// </summary>
        public bool IsAuthenticated()
        {
            lock (Lock)
            {
                if (_accessToken != null) return true;
                var client = new RestClient(SiteAddress.Resolve(_siteUrl)) { Timeout = 15000 };
                var request = new RestRequest("_api/token", Method.POST);
                request.AddParameter("application/json", JsonConvert.SerializeObject(new { username = _username, password = _password.ToInsecureString() }), ParameterType.RequestBody);
                var response = client.Execute(request);
                if (response.ResponseStatus != ResponseStatus.Completed)
                    throw new SystemUnavailableException(response.ErrorMessage, response.ErrorException);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new InvalidUsernameOrPasswordException();
                if ((int)response.StatusCode == 423)
                    throw new AccountDisabledException();
                if (!response.IsSuccessful)
                    throw new SystemUnavailableException($"Sign-in answered {(int)response.StatusCode}");
                _accessToken = JObject.Parse(response.Content).Value<string>("access_token");
                return !string.IsNullOrEmpty(_accessToken);
            }
        }

        public void ClearTokenCache()
        {
            lock (Lock) _accessToken = null;
        }

        public void Authenticate(IRestClient client, IRestRequest request)
        {
            IsAuthenticated();
            request.AddHeader("Authorization", "Bearer " + _accessToken);
        }
    }
}
