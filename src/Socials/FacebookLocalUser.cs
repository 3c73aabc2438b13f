using System;
using System.Collections.Generic;
using Assets.Scripts.Social;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Socials {
    /// <summary>
    /// The signed-in Facebook user as UnityEngine.Social sees it. Sign-in goes through the
    /// platform's login coroutine; the profile (me) and the friends who play (me/friends) come
    /// from the Graph API.
    /// </summary>
    public class FacebookLocalUser : FacebookUserProfile, ILocalUser {
        private readonly FacebookPlatform platform;
        private bool loaded;

        /// <summary>
        /// Raised each time LoadMe fills the profile, so listeners may see it more than once.
        /// </summary>
        public event Action OnUserLoaded;

        public FacebookLocalUser(FacebookPlatform platform) {
            this.platform = platform;
            id = string.Empty;
            userName = string.Empty;
            token_for_business = string.Empty;
            friends = new IUserProfile[0];
        }

        /// <summary>
        /// Facebook's per-business id of the user, sent to analytics with the user id.
        /// </summary>
        public string token_for_business { get; private set; }

        public IUserProfile[] friends { get; private set; }

        /// <summary>
        /// True once the profile has loaded, until Facebook is logged out.
        /// </summary>
        public bool authenticated {
            get { return loaded && FB.IsLoggedIn; }
        }

        public bool underage {
            get { return false; }
        }

        public void Authenticate(Action<bool> callback) {
            platform.Authenticate(this, callback);
        }

        public void Authenticate(Action<bool, string> callback) {
            platform.Authenticate(this, callback);
        }

        /// <summary>
        /// Reads the profile of the logged-in user. authenticated turns true only when it loads.
        /// </summary>
        public void LoadMe(Action<bool> callback) {
            FB.API("me?fields=id,name,token_for_business", HttpMethod.GET, result => {
                if (!string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null) {
                    Debug.LogError("Loading FB user failed: " + result.Error);
                    if (callback != null) callback(false);
                    return;
                }

                var me = result.ResultDictionary;
                id = ReadString(me, "id");
                userName = ReadString(me, "name");
                token_for_business = ReadString(me, "token_for_business");
                loaded = true;

                if (OnUserLoaded != null) OnUserLoaded();
                if (callback != null) callback(true);
            });
        }

        /// <summary>
        /// Facebook lists only the friends who also use the game. On error the old list stays.
        /// </summary>
        public void LoadFriends(Action<bool> callback) {
            FB.API("me/friends?fields=id,name", HttpMethod.GET, result => {
                if (!string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null) {
                    Debug.LogError("Loading FB friends failed: " + result.Error);
                    if (callback != null) callback(false);
                    return;
                }

                var loadedFriends = new List<IUserProfile>();
                var data = result.ResultDictionary.ContainsKey("data") ? result.ResultDictionary["data"] as List<object> : null;
                if (data != null) {
                    foreach (var entry in data) {
                        var friend = entry as Dictionary<string, object>;
                        if (friend == null) continue;
                        loadedFriends.Add(new FacebookUserProfile {
                            id = ReadString(friend, "id"),
                            userName = ReadString(friend, "name"),
                            isFriend = true
                        });
                    }
                }
                friends = loadedFriends.ToArray();

                if (callback != null) callback(true);
            });
        }

        private static string ReadString(IDictionary<string, object> dict, string key) {
            object value;
            return dict.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
        }
    }
}
