/*
 * Wraps a RestClient for one SharePoint site. List reads and adds go through Execute, which turns
 * transport failures into SystemUnavailableException and non-success status codes into
 * InvalidOperationException. DownloadFile instead reports failure as false. T is the type that
 * list JSON is read into and written from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;

namespace Data.SharePoint.Clients
{
    /// <summary>Reads and adds items of the site's lists, and downloads its files.</summary>
    public class ClientBase<T>
    {
        protected readonly RestClient Client;

        /// <summary>A null authenticator sends requests without a token.</summary>
        public ClientBase(string siteUrl, IAuthenticator authenticator)
        {
            // Timeout is in milliseconds, so each request gets 15 seconds; the base address comes
            // from SiteAddress.Resolve.
            Client = new RestClient(SiteAddress.Resolve(siteUrl)) { Authenticator = authenticator, Timeout = 15000 };
        }

        /// <summary>
        /// Only the response's top-level "value" array is read into List&lt;T&gt;.
        /// </summary>
        public List<T> GetListItems(string listTitle)
            => JObject.Parse(Execute(new RestRequest(ListItemsPath(listTitle), Method.GET)))["value"].ToObject<List<T>>();

        public void AddListItem(string listTitle, T item)
        {
            var request = new RestRequest(ListItemsPath(listTitle), Method.POST);
            request.AddParameter("application/json", JsonConvert.SerializeObject(item), ParameterType.RequestBody);
            Execute(request);
        }

        /// <summary>False when the server refuses the file or does not answer.</summary>
        public bool DownloadFile(string url, string filePath)
        {
            // A refused or unanswered request returns false without touching filePath, but errors
            // from File.WriteAllBytes still throw.
            var response = Client.Execute(new RestRequest(new Uri(SiteAddress.Resolve(url)), Method.GET));
            if (!response.IsSuccessful) return false;
            File.WriteAllBytes(filePath, response.RawBytes);
            return true;
        }

        protected string Execute(IRestRequest request)
        {
            var response = Client.Execute(request);
            // Completed means an HTTP answer arrived, whatever its status, so timeouts and network
            // errors are caught here first.
            if (response.ResponseStatus != ResponseStatus.Completed)
                throw new SystemUnavailableException(response.ErrorMessage, response.ErrorException);
            // For example, a missing list gives "GET _api/web/lists/getbytitle('Roster')/items
            // answered 404".
            if (!response.IsSuccessful)
                throw new InvalidOperationException($"{request.Method} {request.Resource} answered {(int)response.StatusCode}");
            return response.Content;
        }

        static string ListItemsPath(string listTitle) => $"_api/web/lists/getbytitle('{listTitle}')/items";
    }
}
