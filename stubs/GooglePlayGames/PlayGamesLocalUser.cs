// Stand-in for the Google Play Games plug-in's local user (sign-in service client): the device's Google account signs in with an id derived from the device id.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public string id { get; private set; }
        public string userName { get; private set; }
        public bool authenticated { get; private set; }
        public bool underage { get { return false; } }
        public IUserProfile[] friends { get; private set; }
        public Texture2D image { get { return null; } }
        public bool isFriend { get { return false; } }
        public UserState state { get { return default(UserState); } }

        public PlayGamesLocalUser()
        {
            id = string.Empty;
            userName = string.Empty;
            friends = new IUserProfile[0];
        }

        /// <summary>Signs in on the next frame; the player id is stable for the device.</summary>
        public void Authenticate(Action<bool> callback)
        {
            Console.WriteLine("[GooglePlayGames] Authenticate");
            EngineLoop.NextFrame(() =>
            {
                // The Google account of the device: a Play Games player id ("g" and 20 digits)
                // and a gamer name, both derived from the device id.
                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier ?? string.Empty));
                    var digits = new StringBuilder("g");
                    for (int i = 0; digits.Length < 21; i++) digits.Append(hash[i % hash.Length] % 10);
                    id = digits.ToString();
                    userName = "Player" + id.Substring(id.Length - 4);
                }
                authenticated = true;
                Console.WriteLine("[GooglePlayGames] signed in as " + id + " (" + userName + ")");
                if (callback != null) callback(true);
            });
        }

        public void Authenticate(Action<bool, string> callback)
        {
            Authenticate(success => { if (callback != null) callback(success, string.Empty); });
        }

        public void LoadFriends(Action<bool> callback)
        {
            EngineLoop.NextFrame(() => { if (callback != null) callback(authenticated); });
        }

        internal void SignOut()
        {
            authenticated = false;
            id = string.Empty;
            userName = string.Empty;
        }
    }
}
