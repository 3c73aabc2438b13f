/*
 * Holds the signed-in player's profile: the inventory, statistics, settings and data objects, plus
 * linked-account flags, display name and email. Each settable property stores its value and raises
 * a binding notification named after itself. The static Current instance is what other code reads,
 * such as the tutorial's passed flag.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation.Databinding;
using PlayFab.ClientModels;

namespace Assets.Scripts.User
{
    [Serializable]
    public class UserProfile : ObservableObject
    {
        public static UserProfile Current;

        //Inventory
        public UserProfileInventory Inventory;

        //Statistics
        public UserProfileStats Statistics;

        //Settings
        public UserProfileSettings Settings;

        public UserProfileData Data;

        private bool _gameCenterLinked;
        private bool _googlePlayLinked;
        private bool _facebookLinked;
        private string _displayName;
        private string _email;

        public GetPhotonAuthenticationTokenResult token;

 
        #region RANDOM

        public bool GameCenterLinked
        {
            get { return _gameCenterLinked; }
            set
            {
                _gameCenterLinked = value;
                NotifyProperty("GameCenterLinked", value);
            }
        }

        public bool GooglePlayLinked
        {
            get { return _googlePlayLinked; }
            set
            {
                _googlePlayLinked = value;
                NotifyProperty("GooglePlayLinked", value);
            }
        }

        public bool FacebookLinked
        {
            get { return _facebookLinked; }
            set
            {
                _facebookLinked = value;
                NotifyProperty("FacebookLinked", value);
            }
        }
        public string DisplayName
        {
            // A null or empty name reads back as "Guest", while the notification carries the raw
            // value that was set.
            get { return string.IsNullOrEmpty(_displayName) ? "Guest" : _displayName; }
            set
            {
                _displayName = value;
                NotifyProperty("DisplayName", value);

            }
        }

        public string FullFBName
        {
            // Read live from the Facebook platform's local user; nothing is stored here.
            get { return Social.FacebookPlatform.Instance.localUser.userName; }
        }
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                NotifyProperty("Email", value);
            }
        }

        public string PlayFabId { get; set; }

        public float TestABId
        {
            // Reads the last two characters of PlayFabId as hex and divides by 256, giving a value
            // from 0 up to but not including 1. For example, an id ending in "80" gives 128/256 =
            // 0.5.
            get { return Convert.ToInt32(PlayFabId.Substring(PlayFabId.Length - 2, 2), 16) / 256f;}
        }

        #endregion
    }
}
