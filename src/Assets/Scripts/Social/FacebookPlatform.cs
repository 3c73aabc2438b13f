/*
 * Wraps the Facebook SDK as a Unity social platform. A single persistent component is created on
 * demand, Facebook initialisation and read-permission login are polled from coroutines, and
 * results reach callers through Action<bool> delegates. Activate installs the platform as
 * UnityEngine.Social.Active, and Authenticate needs a FacebookLocalUser, which loads the profile
 * once login succeeds. Achievements come from a Graph API call, and loaded friends are sent to
 * PlayFab, which maps Facebook ids to PlayFab ids so each match can be added as a friend. Most
 * leaderboard, score and UI members throw NotImplementedException.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using Facebook.Unity;
using System.Collections;
using System;
using Socials;

using System.Linq; // using to help convert List<string> into String array for Facebook
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;

namespace Assets.Scripts.Social {
    public class FacebookPlatform : MonoBehaviour, ISocialPlatform {
        /// <summary>
        /// Backing field for Instance and set only by InitializeInstance, so the component on the
        /// persistent GameObject is the one that callers get back.
        /// </summary>
        static FacebookPlatform sInstance = null;
        /// <summary>
        /// Replaced by Authenticate with the user passed in; RefreshUser, RefreshFriends and
        /// OnGetFriends all read it through the singleton.
        /// </summary>
        public FacebookLocalUser fbLocalUser;

        public FacebookPlatform() {
            fbLocalUser = new FacebookLocalUser(this);
        }

        /// <summary>
        /// Creates the singleton on first read, so callers need not call InitializeInstance first.
        /// </summary>
        public static FacebookPlatform Instance {
            get {
                if (sInstance == null) {
                    InitializeInstance();
                }
                return sInstance;
            }
        }

        public ILocalUser localUser {
            get {
                return fbLocalUser;
            }
        }

        #region custom deleages

        /// <summary>
        /// Calls FB.Init only when the SDK is not yet initialised and reports completion later from
        /// a coroutine. If the SDK is already initialised, the delegate runs synchronously before
        /// this returns. In both cases the singleton is returned at once.
        /// </summary>
        public static ISocialPlatform Init(Action<bool> initDelegate) {
            FacebookPlatform platform = Instance;
            if (!FB.IsInitialized) {
                FB.Init(null, null);

                platform.Init_Internal(initDelegate);
            } else {
                initDelegate(true);
            }

            return platform;
        }

        void Init_Internal(Action<bool> initDelegate) {
            StartCoroutine(Init_Coroutine(initDelegate));
        }

        /// <summary>
        /// Polls every quarter second until the SDK reports initialised, then calls the delegate
        /// with true. Unlike the login wait, this loop has no time limit.
        /// </summary>
        IEnumerator Init_Coroutine(Action<bool> initDelegate) {
            while (!FB.IsInitialized) {
                yield return new WaitForSeconds(0.25f);
            }

            if (FB.IsInitialized) {
                initDelegate(true);
            } else {
                initDelegate(false);
            }
        }
        #endregion
        /// <summary>
        /// Social.Active is assigned before initialisation finishes, so Unity Social calls route
        /// here at once. The wrapper only adds logging around the caller's delegate.
        /// </summary>
        public static ISocialPlatform Activate(Action<bool> initDelegate) {
            Debug.Log("Activating FacebookPlatform...");
            UnityEngine.Social.Active = Init((bool initialized) => {
                if (initialized) {
                    Debug.Log("FacebookPlatform activated");
                    initDelegate(true);
                } else {
                    Debug.LogError("FacebookPlatform failed to init");
                    initDelegate(false);
                }
            });

            return UnityEngine.Social.Active;
        }

        /// <summary>
        /// The new GameObject is marked DontDestroyOnLoad so the singleton survives scene loads. A
        /// second call only logs a warning and keeps the existing instance.
        /// </summary>
        public static void InitializeInstance() {
            if (sInstance != null) {
                Debug.LogWarning("PlayGamesPlatform already initialized. Ignoring this call.");
                return;
            }

            GameObject gameObj = new GameObject("FacebookPlatform");
            sInstance = gameObj.AddComponent<FacebookPlatform>();
            DontDestroyOnLoad(gameObj);
        }

        /// <summary>
        /// Only a FacebookLocalUser is accepted. Any other ILocalUser returns without starting
        /// login, and the callback is never invoked.
        /// </summary>
        public void Authenticate(ILocalUser user, Action<bool> callback) {
            if (user is FacebookLocalUser) {
                fbLocalUser = user as FacebookLocalUser;
                Debug.Log("LogInWithReadPermissions");
                StartCoroutine(Login_Coroutine(fbLocalUser, callback));
            }
        }

        /// <summary>
        /// Adapts a two-argument callback; the message string passed to it is always empty.
        /// </summary>
        public void Authenticate(ILocalUser user, Action<bool, string> callback) {
            Authenticate(user, (success) => {
                callback(success, string.Empty);
            });
        }

        /// <summary>
        /// Requests public_profile, email and user_friends, then polls FB.IsLoggedIn every 0.25 s
        /// for up to 60 s instead of reading the login result. For example, if login completes
        /// after 3 s, the next poll exits the loop and LoadMe takes over. If 60 s pass without
        /// login, the callback gets false.
        /// </summary>
        private IEnumerator Login_Coroutine(FacebookLocalUser fbLocalUser, Action<bool> callback) {
            FB.LogInWithReadPermissions(new string[] { "public_profile", "email", "user_friends" }, fbResult => {
            });


            float loginStartTime = Time.time;
            while (!FB.IsLoggedIn) {
                if (Time.time - loginStartTime > 60) { break; }

                yield return new WaitForSeconds(0.25f);
            }

            if (FB.IsLoggedIn) {
                Debug.Log("Login success");
                // LoadMe is handed the caller's callback, so completion on success is reported
                // from there, not here.
                fbLocalUser.LoadMe(callback);
            } else {
                Debug.Log("Login failed");
                callback(false);
            }
        }

        //The following are methods that are required for an implementation of ISocialPlatform
        //but that we don't need to support here, so we just throw a NotImplementedException()
        public IAchievement CreateAchievement() {
            throw new NotImplementedException();
        }

        public ILeaderboard CreateLeaderboard() {
            throw new NotImplementedException();
        }

        public bool GetLoading(ILeaderboard board) {
            throw new NotImplementedException();
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) {
            throw new NotImplementedException();
        }

        public void LoadAchievements(Action<IAchievement[]> callback) {
            // Graph API request for this app's achievements. On success the callback gets one
            // achievement per id, with no progress; on error it gets null.
            FB.API("/" + FB.AppId + "/achievements", HttpMethod.GET, fbResult => {
                if (fbResult.Error == null) //no errors
                {
                    var resultDict = fbResult.ResultDictionary;
                    // Graph responses arrive as nested List<object> and Dictionary<string,
                    // object>, so data and each entry are cast to those types. An entry such as
                    // {"id": "123"} becomes Achievement("123", 0).
                    List<object> resultDataArray = resultDict["data"] as List<object>;
                    Debug.Log("Achievements: " + resultDataArray.Count);
                    var achievements = new List<IAchievement>();
                    foreach (var item in resultDataArray) {
                        var itemDict = item as Dictionary<string, object>;
                        // Entries without an id key are skipped, so the array can be shorter than
                        // data.
                        if (itemDict.ContainsKey("id")) {
                            Debug.Log("Ach:" + itemDict["id"].ToString());
                            achievements.Add(new UnityEngine.SocialPlatforms.Impl.Achievement(itemDict["id"].ToString(), 0));
                            continue;
                        }
                    }
                    callback(achievements.ToArray());
                } else {
                    callback(null);
                }
            });
        }

        /// <summary>
        /// Retrieves FB friends
        /// </summary>
        /// <param name="user"></param>
        /// <param name="callback"></param>
        public void LoadFriends(ILocalUser user, Action<bool> callback) {
            // Uses the user argument, not the stored fbLocalUser.
            user.LoadFriends(callback);
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback) {
            throw new NotImplementedException("LoadScores");
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback) {
            throw new NotImplementedException("LoadScores");
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) {
            throw new NotImplementedException("LoadUsers");
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            throw new NotImplementedException("ReportProgress");
        }

        public void ReportScore(long score, string board, Action<bool> callback) {
            throw new NotImplementedException("ReportScore");
        }

        public void ShowAchievementsUI() {
            throw new NotImplementedException("ShowAchievementsUI");
        }

        public void ShowLeaderboardUI() {
            throw new NotImplementedException("ShowLeaderboardUI");
        }

        /// <summary>
        /// Reads the SDK's session state directly, not any flag on the local user.
        /// </summary>
        public bool IsAuthenticated() {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// Used to refresh FB.Me
        /// </summary>
        public static void RefreshUser() {
            // Runs authentication again on the stored local user. The handler only logs, so
            // callers get no result.
            Instance.fbLocalUser.Authenticate(Instance.OnUserAuthenticated);
        }

        void OnUserAuthenticated(bool success) {
            Debug.Log("FB user authenticated");
        }

        /// <summary>
        /// Used to fethc FB friends. Used once person logs into FB
        /// </summary>
        public static void RefreshFriends() {
            // Makes sure the persistent instance exists; if it already does, this only logs a
            // warning.
            InitializeInstance();
            Instance.fbLocalUser.LoadFriends(Instance.OnGetFriends);
        }

        /// <summary>
        /// Runs after friends have loaded. If loading failed or the list is empty, nothing is sent
        /// to PlayFab.
        /// </summary>
        private void OnGetFriends(bool status) {
            if (status) {
                Debug.Log(string.Format("You have {0} friends on FB", fbLocalUser.friends.Length));

                // All Facebook ids go into one PlayFab lookup, in friend-list order.
                List<string> friendIds = fbLocalUser.friends.Select(s => s.id).ToList();

                if (friendIds.Count > 0) {
                    // get PlayFab IDs based on the list of FB IDs.
                    GetPlayFabIDsFromFacebookIDsRequest request = new GetPlayFabIDsFromFacebookIDsRequest();
                    request.FacebookIDs = friendIds;

                    PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(request, GetPlayFabIDsFromFacebookIDsCallback,
                        PlayFabCalls.OnPlayFabCallbackError);
                }
            }
        }

        /// <summary>
        /// Sends one AddFriend request for each returned entry without waiting for replies. The
        /// final log line therefore runs before any reply, and replies are handled one by one by
        /// ResultCallback or the shared error handler.
        /// </summary>
        private void GetPlayFabIDsFromFacebookIDsCallback(GetPlayFabIDsFromFacebookIDsResult result) {
            Debug.Log(String.Format("You have {0} friends on FB that plays this game", result.Data.Count));

            foreach (var linkedFriend in result.Data) {
                AddFriendRequest request = new AddFriendRequest();
                request.FriendPlayFabId = linkedFriend.PlayFabId;
                PlayFabClientAPI.AddFriend(request, ResultCallback, PlayFabCalls.OnPlayFabCallbackError);
            }

            Debug.Log("show invite friends result");
        }

        private void ResultCallback(AddFriendResult result) {
            Debug.Log("Added friend to frinedlist");
        }
    }
}
