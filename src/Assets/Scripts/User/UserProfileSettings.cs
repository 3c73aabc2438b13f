using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.User
{
    /// <summary>
    /// Keys of the player's client-writable user data. Each name is the backend key and the name of
    /// the matching property; values must run 0, 1, 2 in declaration order.
    /// </summary>
    public enum UserSettingsKey
    {
        Avatar,
        Ball,
        Sound,
        Language,
        MyStatus,
        FriendStatus,
        OneSignalId,
        PushToken,
        FBShownCount,
        IsRateUsUsed,
        RateUsShowTime,
        Session,
        StarterPackShowedTime,
        TransactionCount,
        TutorialEnded,
        PushMessages
    }

    /// <summary>
    /// The player's settings, kept in the backend's user data. Every write is sent to the backend at
    /// once (not while offline). Flags are stored as "True"/"False", times as milliseconds since
    /// 1970 UTC; a missing time reads as 1970-01-01.
    /// </summary>
    public class UserProfileSettings : PlayFabObservableContainer<UserSettingsKey, string>
    {
        public const string DEFAULT_AVATAR = "fb_avatar";

        private Sprite _currentAvatar;

        public event Action<Sprite> onAvatarChanged;
        public event Action<string> onBallChanged;

        static UserProfileSettings()
        {
            RegisterConverter(UserSettingsKey.Sound, ToBool);
            RegisterConverter(UserSettingsKey.MyStatus, ToBool);
            RegisterConverter(UserSettingsKey.FriendStatus, ToBool);
            RegisterConverter(UserSettingsKey.IsRateUsUsed, ToBool);
            RegisterConverter(UserSettingsKey.FBShownCount, value => value.ToInt());
            RegisterConverter(UserSettingsKey.TransactionCount, value => value.ToInt());
            RegisterConverter(UserSettingsKey.TutorialEnded, value => value.ToInt());
            RegisterConverter(UserSettingsKey.RateUsShowTime, value => ToTime(value));
            RegisterConverter(UserSettingsKey.StarterPackShowedTime, value => ToTime(value));
            RegisterConverter(UserSettingsKey.PushMessages, value => ToTime(value));
        }

        public UserProfileSettings(Dictionary<string, UserDataRecord> data) : base(ToValues(data))
        {
            // The sound manager starts muted; the stored choice turns it on.
            ApplySound(Sound);
        }

        #region Properties

        /// <summary>
        /// Item id of the chosen avatar; the Facebook/guest picture until the player picks another.
        /// </summary>
        public string Avatar
        {
            get
            {
                string avatar = this[UserSettingsKey.Avatar];
                return string.IsNullOrEmpty(avatar) ? DEFAULT_AVATAR : avatar;
            }
            set
            {
                this[UserSettingsKey.Avatar] = value;
                LoadAvatar(value);
            }
        }

        public Sprite CurrentAvatar
        {
            get
            {
                // Profiles that never went through LoadAvatar (offline) load the picture on first use.
                if (_currentAvatar == null)
                {
                    _currentAvatar = ResourcesManager.LoadAvatar(Avatar, UseFacebookPicture);
                }
                return _currentAvatar;
            }
        }

        /// <summary>
        /// Item id of the chosen ball. Unset, it is the first ball of the catalog the player owns
        /// (the free starter ball), or empty before the catalog has arrived.
        /// </summary>
        public string Ball
        {
            get
            {
                string ball = this[UserSettingsKey.Ball];
                return string.IsNullOrEmpty(ball) ? DefaultBall : ball;
            }
            set
            {
                this[UserSettingsKey.Ball] = value;
                if (onBallChanged != null)
                {
                    onBallChanged(value);
                }
            }
        }

        public bool Sound
        {
            get { return ReadBool(UserSettingsKey.Sound, true); }
            set
            {
                this[UserSettingsKey.Sound] = value.ToString();
                ApplySound(value);
            }
        }

        /// <summary>
        /// Language abbreviation ("en", "pl", "pt"); null until one is stored.
        /// </summary>
        public string Language
        {
            get { return this[UserSettingsKey.Language]; }
            set { this[UserSettingsKey.Language] = value; }
        }

        /// <summary>
        /// Whether friends are told when this player comes online.
        /// </summary>
        public bool MyStatus
        {
            get { return ReadBool(UserSettingsKey.MyStatus, true); }
            set { this[UserSettingsKey.MyStatus] = value.ToString(); }
        }

        /// <summary>
        /// Whether notices about friends (online, challenges) are shown.
        /// </summary>
        public bool FriendStatus
        {
            get { return ReadBool(UserSettingsKey.FriendStatus, true); }
            set { this[UserSettingsKey.FriendStatus] = value.ToString(); }
        }

        public string OneSignalId
        {
            get { return this[UserSettingsKey.OneSignalId]; }
            set { this[UserSettingsKey.OneSignalId] = value; }
        }

        public string PushToken
        {
            get { return this[UserSettingsKey.PushToken]; }
            set { this[UserSettingsKey.PushToken] = value; }
        }

        public int FBShownCount
        {
            get { return this[UserSettingsKey.FBShownCount].ToInt(); }
            set { this[UserSettingsKey.FBShownCount] = value.ToString(CultureInfo.InvariantCulture); }
        }

        public bool IsRateUsUsed
        {
            get { return ReadBool(UserSettingsKey.IsRateUsUsed, false); }
            set { this[UserSettingsKey.IsRateUsUsed] = value.ToString(); }
        }

        public DateTime RateUsShowTime
        {
            get { return ToTime(this[UserSettingsKey.RateUsShowTime]); }
            set { this[UserSettingsKey.RateUsShowTime] = FromTime(value); }
        }

        public string Session
        {
            get { return this[UserSettingsKey.Session]; }
            set { this[UserSettingsKey.Session] = value; }
        }

        public DateTime StarterPackShowedTime
        {
            get { return ToTime(this[UserSettingsKey.StarterPackShowedTime]); }
            set { this[UserSettingsKey.StarterPackShowedTime] = FromTime(value); }
        }

        public int TransactionCount
        {
            get { return this[UserSettingsKey.TransactionCount].ToInt(); }
            set { this[UserSettingsKey.TransactionCount] = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// 1 once the tutorial was played through, else 0.
        /// </summary>
        public int TutorialEnded
        {
            get { return this[UserSettingsKey.TutorialEnded].ToInt(); }
            set { this[UserSettingsKey.TutorialEnded] = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// When the last "I'm online" push was sent to friends.
        /// </summary>
        public DateTime PushMessages
        {
            get { return ToTime(this[UserSettingsKey.PushMessages]); }
            set { this[UserSettingsKey.PushMessages] = FromTime(value); }
        }

        #endregion

        /// <summary>
        /// Loads the picture of the avatar item; the default avatar shows the Facebook picture when
        /// Facebook is the login method, else the guest one.
        /// </summary>
        public void LoadAvatar(string avatarId)
        {
            _currentAvatar = ResourcesManager.LoadAvatar(avatarId, UseFacebookPicture);

            if (onAvatarChanged != null)
            {
                onAvatarChanged(_currentAvatar);
            }
            NotifyProperty("CurrentAvatar", _currentAvatar);
        }

        protected override void UpdateFieldOnServer(string key, string value)
        {
            // An offline profile belongs to no account, so its settings stay local.
            if (OfflineManager.OfflineMode)
            {
                return;
            }

            var request = new UpdateUserDataRequest
            {
                Data = new Dictionary<string, string> { { key, value } }
            };
            PlayFabClientAPI.UpdateUserData(request, result => { }, PlayFabCalls.OnPlayFabCallbackError);
        }

        #region Helpers

        private static bool UseFacebookPicture
        {
            get { return LoginManager.instance != null && LoginManager.instance.UseFacebookToLogin; }
        }

        private static string DefaultBall
        {
            get
            {
                ShopManager shop = ShopManager.instance;
                if (shop == null || shop.AllItems == null)
                {
                    return string.Empty;
                }

                BaseItem ball = shop.AllItems.FirstOrDefault(item => item.ItemClass == ItemClass.Ball && item.Owned);
                return ball == null ? string.Empty : ball.ItemId;
            }
        }

        private static void ApplySound(bool enabled)
        {
            if (SoundManager.instance != null)
            {
                SoundManager.instance.SoundEnabled = enabled;
            }
        }

        private bool ReadBool(UserSettingsKey key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(this[key], out value) ? value : defaultValue;
        }

        private static object ToBool(string value)
        {
            bool result;
            bool.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// Milliseconds since 1970 UTC; missing or unreadable text gives 1970-01-01.
        /// </summary>
        private static DateTime ToTime(string value)
        {
            long milliseconds;
            long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out milliseconds);
            return milliseconds.FromUnixTime();
        }

        private static string FromTime(DateTime value)
        {
            return ((long)value.ToUnixTime()).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The string values of a backend user data answer; null gives an empty store.
        /// </summary>
        internal static Dictionary<string, string> ToValues(Dictionary<string, UserDataRecord> data)
        {
            var values = new Dictionary<string, string>();
            if (data == null)
            {
                return values;
            }

            foreach (var pair in data)
            {
                values[pair.Key] = pair.Value == null ? null : pair.Value.Value;
            }
            return values;
        }

        #endregion
    }
}
