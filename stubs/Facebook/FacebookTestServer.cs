// Stand-in for Facebook's servers (sign-in and Graph API service): test users and friends from stubs/Facebook/users.json, app requests shared through the backend folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    /// <summary>One test user of users.json. Friends are ids of other users who use the game.</summary>
    public class FacebookTestUser
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("name")] public string Name;
        [JsonProperty("first_name")] public string FirstName;
        [JsonProperty("email")] public string Email;
        [JsonProperty("picture")] public string Picture;
        [JsonProperty("token_for_business")] public string TokenForBusiness;
        [JsonProperty("friends")] public List<string> Friends = new List<string>();
        [JsonProperty("invitable")] public List<FacebookInvitableFriend> Invitable = new List<FacebookInvitableFriend>();
    }

    /// <summary>A friend who does not use the game; the id is an invite token.</summary>
    public class FacebookInvitableFriend
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("name")] public string Name;
        [JsonProperty("picture")] public string Picture;
    }

    /// <summary>
    /// The Facebook side of the sign-in stand-in: who the test users are, which token belongs to
    /// whom, the Graph paths the game asks for, and the app requests (invites) users send.
    /// The PlayFab stand-in may use FindUser / UserIdFromToken to check a Facebook token.
    /// </summary>
    public static class FacebookTestServer
    {
        private class UsersFile
        {
            [JsonProperty("appId")] public string AppId;
            [JsonProperty("users")] public List<FacebookTestUser> Users = new List<FacebookTestUser>();
        }

        private class AppRequestRecord
        {
            public string id;
            public string to;
            public string from_id;
            public string from_name;
            public string message;
            public string data;
            public string title;
            public string created_time;
        }

        private const string TokenPrefix = "FBTEST_";
        private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "stubs", "Facebook");
        private static UsersFile file;

        private static UsersFile File
        {
            get
            {
                if (file == null)
                {
                    var path = Path.Combine(Folder, "users.json");
                    file = System.IO.File.Exists(path)
                        ? JsonConvert.DeserializeObject<UsersFile>(System.IO.File.ReadAllText(path))
                        : new UsersFile { AppId = "0" };
                    if (file.Users == null) file.Users = new List<FacebookTestUser>();
                }
                return file;
            }
        }

        public static string AppId { get { return File.AppId; } }

        public static IReadOnlyList<FacebookTestUser> Users { get { return File.Users; } }

        /// <summary>A user by id, or by first name ignoring case; null when there is none.</summary>
        public static FacebookTestUser FindUser(string idOrFirstName)
        {
            if (string.IsNullOrEmpty(idOrFirstName)) return null;
            return File.Users.FirstOrDefault(u => u.Id == idOrFirstName)
                ?? File.Users.FirstOrDefault(u => string.Equals(u.FirstName, idOrFirstName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Access tokens name their user: FBTEST_{userId}_{random}.</summary>
        public static string IssueToken(FacebookTestUser user)
        {
            // Real Facebook access tokens are opaque strings. These carry the user id so that
            // UserIdFromToken can read it back without keeping a list of issued tokens.
            return TokenPrefix + user.Id + "_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>The user id an access token was issued to, or null for a token not issued here.</summary>
        public static string UserIdFromToken(string token)
        {
            if (token == null || !token.StartsWith(TokenPrefix)) return null;
            var rest = token.Substring(TokenPrefix.Length);
            var end = rest.LastIndexOf('_');
            if (end <= 0) return null;
            var id = rest.Substring(0, end);
            // Any token of this shape passes while its user is still in users.json, however old it
            // is. Real tokens expire and can be revoked.
            return File.Users.Any(u => u.Id == id) ? id : null;
        }

        #region Graph API

        /// <summary>
        /// Answers one Graph call for the signed-in user (null when nobody is signed in).
        /// Returns the result object (Dictionary/List/string/long), or sets error.
        /// </summary>
        internal static Dictionary<string, object> Graph(string query, HttpMethod method, FacebookTestUser me, out string error)
        {
            error = null;
            string path = query ?? string.Empty;
            string queryString = string.Empty;
            int q = path.IndexOf('?');
            if (q >= 0)
            {
                queryString = path.Substring(q + 1);
                path = path.Substring(0, q);
            }
            path = path.Trim('/');
            var fields = ParseFields(queryString);

            if (path == "me" || path.StartsWith("me/"))
            {
                if (me == null)
                {
                    error = "An active access token must be used to query information about the current user.";
                    return null;
                }
                if (method == HttpMethod.GET)
                {
                    switch (path)
                    {
                        case "me":
                            return UserObject(me, fields, new[] { "id", "name" });
                        case "me/friends":
                            var friends = me.Friends.Select(id => FindUserById(id)).Where(u => u != null)
                                .Select(u => (object)UserObject(u, fields, new[] { "id", "name" })).ToList();
                            return new Dictionary<string, object>
                            {
                                { "data", friends },
                                { "summary", new Dictionary<string, object> { { "total_count", (long)friends.Count } } }
                            };
                        case "me/invitable_friends":
                            return new Dictionary<string, object>
                            {
                                { "data", me.Invitable.Select(f => (object)InvitableObject(f, fields)).ToList() }
                            };
                        case "me/apprequests":
                            return new Dictionary<string, object>
                            {
                                { "data", ReadRequests().Where(r => r.to == me.Id).Select(r => (object)RequestObject(r)).ToList() }
                            };
                    }
                }
            }
            else if (path == AppId + "/achievements" && method == HttpMethod.GET)
            {
                // No achievements are registered for the test app.
                return new Dictionary<string, object> { { "data", new List<object>() } };
            }
            else if (method == HttpMethod.DELETE && me != null)
            {
                // An app request id, "{request}_{recipient}": only its recipient may delete it.
                bool deleted = false;
                UpdateRequests(list => { deleted = list.RemoveAll(r => r.id == path && r.to == me.Id) > 0; });
                if (deleted)
                    return new Dictionary<string, object> { { "success", true } };
            }

            error = "(#803) Some of the aliases you requested do not exist: " + path;
            return null;
        }

        private static FacebookTestUser FindUserById(string id)
        {
            return File.Users.FirstOrDefault(u => u.Id == id);
        }

        /// <summary>Field names of "fields=a,b.width(1),c{d}"; limit and other parameters are ignored.</summary>
        private static List<string> ParseFields(string queryString)
        {
            var result = new List<string>();
            foreach (var part in queryString.Split('&'))
            {
                if (!part.StartsWith("fields=")) continue;
                var value = Uri.UnescapeDataString(part.Substring("fields=".Length));
                int depth = 0;
                var current = new System.Text.StringBuilder();
                foreach (var c in value + ",")
                {
                    if (c == '(' || c == '{') depth++;
                    if (c == ')' || c == '}') depth--;
                    if (c == ',' && depth == 0)
                    {
                        var name = current.ToString();
                        int cut = name.IndexOfAny(new[] { '.', '(', '{' });
                        if (cut >= 0) name = name.Substring(0, cut);
                        if (name.Length > 0 && !name.Contains("=")) result.Add(name);
                        current.Clear();
                    }
                    else
                    {
                        current.Append(c);
                    }
                }
            }
            return result;
        }

        private static Dictionary<string, object> UserObject(FacebookTestUser user, List<string> fields, string[] defaults)
        {
            var result = new Dictionary<string, object>();
            foreach (var field in fields.Count > 0 ? fields : defaults.ToList())
            {
                switch (field)
                {
                    case "id": result["id"] = user.Id; break;
                    case "name": result["name"] = user.Name; break;
                    case "first_name": result["first_name"] = user.FirstName; break;
                    case "email": result["email"] = user.Email; break;
                    case "token_for_business": result["token_for_business"] = user.TokenForBusiness; break;
                    case "picture": result["picture"] = PictureObject(user.Picture); break;
                }
            }
            // Graph always answers the id of an object.
            result["id"] = user.Id;
            return result;
        }

        private static Dictionary<string, object> InvitableObject(FacebookInvitableFriend friend, List<string> fields)
        {
            var result = new Dictionary<string, object> { { "id", friend.Id } };
            if (fields.Count == 0 || fields.Contains("name")) result["name"] = friend.Name;
            if (fields.Count == 0 || fields.Contains("picture")) result["picture"] = PictureObject(friend.Picture);
            return result;
        }

        /// <summary>A user's picture: the servers here answer the blank placeholder beside users.json, which loads on this machine.</summary>
        private static Dictionary<string, object> PictureObject(string url)
        {
            if (!string.IsNullOrEmpty(url))
                url = "file://" + Path.Combine(Folder, "picture.png");
            return new Dictionary<string, object>
            {
                { "data", new Dictionary<string, object>
                    {
                        { "height", 100L }, { "width", 100L }, { "is_silhouette", string.IsNullOrEmpty(url) }, { "url", url ?? string.Empty }
                    }
                }
            };
        }

        private static Dictionary<string, object> RequestObject(AppRequestRecord r)
        {
            return new Dictionary<string, object>
            {
                { "id", r.id },
                { "from", new Dictionary<string, object> { { "id", r.from_id }, { "name", r.from_name } } },
                { "to", new Dictionary<string, object> { { "id", r.to } } },
                { "message", r.message ?? string.Empty },
                { "data", r.data ?? string.Empty },
                { "created_time", r.created_time },
                { "application", new Dictionary<string, object> { { "id", AppId } } }
            };
        }

        #endregion

        #region App requests

        /// <summary>Stores one request per recipient; returns the request id.</summary>
        internal static string SendAppRequest(FacebookTestUser from, IList<string> to, string message, string data, string title)
        {
            string requestId = DateTime.UtcNow.Ticks.ToString();
            string now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss+0000");
            UpdateRequests(list =>
            {
                foreach (var recipient in to)
                {
                    list.Add(new AppRequestRecord
                    {
                        id = requestId + "_" + recipient, to = recipient, from_id = from.Id, from_name = from.Name,
                        message = message, data = data, title = title, created_time = now
                    });
                }
            });
            return requestId;
        }

        private static string RequestsPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_BACKEND_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "backend");
                return Path.Combine(dir, "facebook", "apprequests.json");
            }
        }

        private static List<AppRequestRecord> ReadRequests()
        {
            List<AppRequestRecord> result = null;
            UpdateRequests(list => result = list.ToList(), false);
            return result;
        }

        /// <summary>Read-modify-write under an exclusive file lock, so running copies share the requests.</summary>
        private static void UpdateRequests(Action<List<AppRequestRecord>> change, bool write = true)
        {
            var path = RequestsPath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (var stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    {
                        var reader = new StreamReader(stream);
                        var text = reader.ReadToEnd();
                        var list = string.IsNullOrWhiteSpace(text)
                            ? new List<AppRequestRecord>()
                            : JsonConvert.DeserializeObject<List<AppRequestRecord>>(text) ?? new List<AppRequestRecord>();
                        change(list);
                        if (!write) return;
                        stream.SetLength(0);
                        var writer = new StreamWriter(stream);
                        writer.Write(JsonConvert.SerializeObject(list, Formatting.Indented));
                        writer.Flush();
                        return;
                    }
                }
                catch (IOException) when (attempt < 200)
                {
                    Thread.Sleep(10);
                }
            }
        }

        #endregion
    }
}
