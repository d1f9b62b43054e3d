// Stand-in for the intranet SharePoint server that the app signs in to: sign-in with a token, the
// signed-in user's profile, list items to read and add, and files. Users, lists and files come from
// data.json beside it and are held in memory, so what a run adds or changes is gone at its end.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SharePoint
{
    public sealed class IntranetServer : IAsyncDisposable
    {
        readonly WebApplication _app;
        readonly ConcurrentDictionary<string, string> _tokens = new();
        readonly object _lock = new();

        public string Url { get; private set; }

        /// <summary>Everything the server holds: users, lists and files, as read from data.json.</summary>
        public JsonObject Data { get; }

        IntranetServer(WebApplication app, JsonObject data)
        {
            _app = app;
            Data = data;
        }

        /// <summary>Starts the server on url (port 0 picks a free one); Url then holds the address it listens on.</summary>
        public static async Task<IntranetServer> StartAsync(string url = "http://127.0.0.1:0", string dataFile = null)
        {
            var data = JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var server = new IntranetServer(builder.Build(), data);
            server.MapRoutes();
            await server._app.StartAsync();
            server.Url = server._app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return server;
        }

        public ValueTask DisposeAsync() => _app.DisposeAsync();

        void MapRoutes()
        {
            _app.MapPost("/sites/{site}/_api/token", async (HttpRequest request) =>
            {
                var body = await JsonNode.ParseAsync(request.Body);
                var user = FindUser((string)body["username"]);
                if (user == null || (string)user["Password"] != (string)body["password"])
                    return Results.Unauthorized();
                if ((bool?)user["Locked"] == true)
                    return Results.StatusCode(StatusCodes.Status423Locked);
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = (string)user["Username"];
                return Results.Json(new { access_token = token });
            });

            // What the change-password page does: the old password must be right.
            _app.MapPost("/sites/{site}/_api/changepassword", async (HttpRequest request) =>
            {
                var body = await JsonNode.ParseAsync(request.Body);
                var user = FindUser((string)body["username"]);
                if (user == null || (string)user["Password"] != (string)body["oldPassword"])
                    return Results.Unauthorized();
                lock (_lock) user["Password"] = (string)body["newPassword"];
                Console.WriteLine($"[server] {user["Username"]} changed the password");
                return Results.Ok();
            });

            // SharePoint's GetMyProperties answers with a PersonProperties object whose custom
            // fields sit in a UserProfileProperties key-value list. This stub instead returns the
            // user's Profile from data.json as flat fields, plus Username.
            _app.MapGet("/sites/{site}/_api/SP.UserProfiles.PeopleManager/GetMyProperties", (HttpRequest request) =>
            {
                var user = FindUser(SignedInUser(request));
                if (user == null) return Results.Unauthorized();
                var profile = WithDates(user["Profile"].AsObject());
                profile["Username"] = (string)user["Username"];
                return Results.Text(profile.ToJsonString(), "application/json");
            });

            _app.MapGet("/sites/{site}/_api/web/lists/getbytitle('{list}')/items", (HttpRequest request, string list) =>
            {
                var username = SignedInUser(request);
                if (username == null) return Results.Unauthorized();
                var items = Items(list);
                if (items == null) return Results.NotFound();
                JsonArray visible;
                // SharePoint applies no filter on a Username column and by default returns at most
                // 100 items a request, with a link to the next page. This stub returns every item
                // whose Username is absent or matches the caller's.
                lock (_lock)
                    visible = new JsonArray(items.Select(i => i.AsObject())
                        .Where(i => i["Username"] == null || string.Equals((string)i["Username"], username, StringComparison.OrdinalIgnoreCase))
                        .Select(i => (JsonNode)WithDates(i)).ToArray());
                Console.WriteLine($"[server] {username} read {list} ({visible.Count} items)");
                return Results.Text(new JsonObject { ["value"] = visible }.ToJsonString(), "application/json");
            });

            _app.MapPost("/sites/{site}/_api/web/lists/getbytitle('{list}')/items", async (HttpRequest request, string list) =>
            {
                var username = SignedInUser(request);
                var isPublic = Data["publicLists"].AsArray().Any(l => (string)l == list);
                if (username == null && !isPublic) return Results.Unauthorized();
                var items = Items(list);
                if (items == null) return Results.NotFound();
                var item = await JsonNode.ParseAsync(request.Body);
                lock (_lock) items.Add(item);
                Console.WriteLine($"[server] {username ?? "anonymous"} added to {list}: {item.ToJsonString()}");
                // SharePoint answers a created item with 201 and the new item's JSON; this stub
                // sends 201 with no body.
                return Results.Created();
            });

            _app.MapGet("/sites/{site}/{**path}", (HttpRequest request, string path) =>
            {
                var file = Data["files"].AsArray().FirstOrDefault(f => (string)f["Path"] == path);
                if (file == null) return Results.NotFound();
                if ((bool?)file["Public"] != true && SignedInUser(request) == null) return Results.Unauthorized();
                return Results.Text((string)file["Content"], "text/plain");
            });
        }

        JsonArray Items(string list) => Data["lists"][list]?.AsArray();

        JsonObject FindUser(string username)
            => username == null ? null : Data["users"].AsArray().Select(u => u.AsObject())
                .FirstOrDefault(u => string.Equals((string)u["Username"], username, StringComparison.OrdinalIgnoreCase));

        string SignedInUser(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") && _tokens.TryGetValue(header["Bearer ".Length..], out var username) ? username : null;
        }

        /// <summary>
        /// A copy in which each field named XDaysFromToday becomes X, the date that many days from
        /// today, so that the dates in data.json stay current.
        /// </summary>
        static JsonObject WithDates(JsonObject item)
        {
            var copy = new JsonObject();
            foreach (var (name, value) in item)
            {
                if (name.EndsWith("DaysFromToday"))
                    copy[name[..^"DaysFromToday".Length]] = DateTime.Today.AddDays((int)value).ToString("yyyy-MM-dd");
                else
                    copy[name] = value?.DeepClone();
            }
            return copy;
        }
    }
}
