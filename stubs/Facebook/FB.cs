// Stand-in for the Facebook Unity SDK's FB class (sign-in service client): signs in the test user named by GAME_FB_USER and answers the Graph API from stubs/Facebook/users.json.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    /// <summary>
    /// Every answer comes on a later frame, never inside the call. Without GAME_FB_USER the
    /// login dialog is cancelled; with it, that test user (id or first name) signs in.
    /// </summary>
    public static class FB
    {
        private static FacebookTestUser currentUser;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return currentUser != null && AccessToken.CurrentAccessToken != null; }
        }

        public static string AppId
        {
            get { return FacebookTestServer.AppId; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Console.WriteLine("[Facebook] Init (app " + AppId + ")");
            EngineLoop.NextFrame(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// In this stub no login dialog opens and the user is taken from GAME_FB_USER, unlike the
        /// SDK, which asks the person to sign in.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var perms = permissions == null ? new List<string>() : permissions.ToList();
            var wanted = Environment.GetEnvironmentVariable("GAME_FB_USER");
            Console.WriteLine("[Facebook] LogInWithReadPermissions [" + string.Join(", ", perms) + "]");

            EngineLoop.NextFrame(() =>
            {
                FacebookLoginResult result;
                if (!IsInitialized)
                {
                    result = new FacebookLoginResult(null, null, "FB.Init() has not been called", false);
                }
                else if (string.IsNullOrEmpty(wanted))
                {
                    Console.WriteLine("[Facebook] login cancelled (GAME_FB_USER is not set)");
                    result = new FacebookLoginResult(null, null, null, true);
                }
                else
                {
                    var user = FacebookTestServer.FindUser(wanted);
                    if (user == null)
                    {
                        Console.WriteLine("[Facebook] login failed: no test user '" + wanted + "' in users.json");
                        result = new FacebookLoginResult(null, null, "Unknown test user: " + wanted, false);
                    }
                    else
                    {
                        var token = new AccessToken(FacebookTestServer.IssueToken(user), user.Id, DateTime.UtcNow.AddDays(60), perms);
                        currentUser = user;
                        AccessToken.CurrentAccessToken = token;
                        Console.WriteLine("[Facebook] logged in as " + user.Id + " (" + user.Name + ")");
                        result = new FacebookLoginResult(token, new Dictionary<string, object>
                        {
                            { "access_token", token.TokenString },
                            { "user_id", user.Id },
                            { "expiration_timestamp", new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds() },
                            { "granted_permissions", perms.Cast<object>().ToList() },
                            { "declined_permissions", new List<object>() }
                        }, null, false);
                    }
                }
                if (callback != null) callback(result);
            });
        }

        public static void LogOut()
        {
            Console.WriteLine("[Facebook] LogOut" + (currentUser != null ? " " + currentUser.Id : string.Empty));
            currentUser = null;
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Console.WriteLine("[Facebook] API " + method + " " + query);
            var user = IsLoggedIn ? currentUser : null;
            EngineLoop.NextFrame(() =>
            {
                string error;
                var answer = FacebookTestServer.Graph(query, method, user, out error);
                if (error != null) Console.WriteLine("[Facebook] API " + method + " " + query + " failed: " + error);
                if (callback != null) callback(new FacebookGraphResult(answer, error));
            });
        }

        /// <summary>
        /// Sends the invite to the listed recipients (at most maxRecipients); with nobody listed
        /// the dialog is closed, i.e. cancelled.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            // In this stub filters is ignored and no friend selector opens, so the request goes
            // straight to the given ids, unlike the SDK, which shows the request dialog.
            var recipients = (to ?? Enumerable.Empty<string>()).Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
            if (excludeIds != null) recipients = recipients.Except(excludeIds).ToList();
            if (maxRecipients.HasValue) recipients = recipients.Take(maxRecipients.Value).ToList();
            var sender = IsLoggedIn ? currentUser : null;

            Console.WriteLine("[Facebook] AppRequest \"" + title + "\": \"" + message + "\" to [" + string.Join(", ", recipients) + "]"
                + (string.IsNullOrEmpty(data) ? string.Empty : " data " + data));

            EngineLoop.NextFrame(() =>
            {
                FacebookAppRequestResult result;
                if (sender == null)
                    result = new FacebookAppRequestResult(null, recipients, "The user is not logged in", false);
                else if (recipients.Count == 0)
                    result = new FacebookAppRequestResult(null, recipients, null, true);
                else
                {
                    var requestId = FacebookTestServer.SendAppRequest(sender, recipients, message, data, title);
                    Console.WriteLine("[Facebook] app request " + requestId + " sent by " + sender.Id + " to " + recipients.Count + " recipient(s)");
                    result = new FacebookAppRequestResult(requestId, recipients, null, false);
                }
                if (callback != null) callback(result);
            });
        }
    }
}
