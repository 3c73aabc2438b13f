using System;
using System.Collections.Generic;
using System.Globalization;
using Core.InitData;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.User
{
    /// <summary>
    /// Keys of the player's read-only user data, written by the backend's cloud scripts. Each name is
    /// the backend key and the name of the matching property; values must run 0, 1, 2 in order.
    /// </summary>
    public enum UserDataKey
    {
        Level,
        Experience,
        DailyGiftClaimedTime,
        FreeGiftClaimedTime,
        FBRewardUsed,
        Country,
        Challenges
    }

    /// <summary>
    /// The player's progress as the backend keeps it (level, experience, gift claim times). The
    /// client may not write this data: local writes only mirror what the cloud scripts do on the
    /// server, so the client shows the result at once.
    /// </summary>
    public class UserProfileData : PlayFabObservableContainer<UserDataKey, string>
    {
        public event Action<int> onPlayerLevelChanged;

        static UserProfileData()
        {
            RegisterConverter(UserDataKey.Level, value => value.ToInt());
            RegisterConverter(UserDataKey.Experience, value => value.ToInt());
            RegisterConverter(UserDataKey.DailyGiftClaimedTime, value => ToTime(value));
            RegisterConverter(UserDataKey.FreeGiftClaimedTime, value => ToTime(value));
        }

        public UserProfileData(Dictionary<string, UserDataRecord> data) : base(UserProfileSettings.ToValues(data))
        {
        }

        #region Properties

        /// <summary>
        /// Player level, 1 for a new player.
        /// </summary>
        public int Level
        {
            get
            {
                int level = this[UserDataKey.Level].ToInt();
                return level < 1 ? 1 : level;
            }
            set
            {
                this[UserDataKey.Level] = value.ToString(CultureInfo.InvariantCulture);
                if (onPlayerLevelChanged != null)
                {
                    onPlayerLevelChanged(value);
                }
            }
        }

        /// <summary>
        /// Experience gathered since the start, compared with PlayerLevel[n].Experience, the total
        /// needed to reach level n + 1.
        /// </summary>
        public int Experience
        {
            get { return this[UserDataKey.Experience].ToInt(); }
            set { this[UserDataKey.Experience] = value.ToString(CultureInfo.InvariantCulture); }
        }

        public DateTime DailyGiftClaimedTime
        {
            get { return ToTime(this[UserDataKey.DailyGiftClaimedTime]); }
            set { this[UserDataKey.DailyGiftClaimedTime] = value.ToPlayFabString(); }
        }

        /// <summary>
        /// UTC time of the last free coins claim; never claimed reads as long ago.
        /// </summary>
        public DateTime FreeGiftClaimedTime
        {
            get { return ToTime(this[UserDataKey.FreeGiftClaimedTime]); }
            set { this[UserDataKey.FreeGiftClaimedTime] = value.ToPlayFabString(); }
        }

        public bool FBRewardUsed
        {
            get
            {
                bool used;
                return bool.TryParse(this[UserDataKey.FBRewardUsed], out used) && used;
            }
            set { this[UserDataKey.FBRewardUsed] = value.ToString(); }
        }

        public string Country
        {
            get { return this[UserDataKey.Country]; }
        }

        /// <summary>
        /// Challenges friends sent while this player was away; null when the backend keeps none.
        /// </summary>
        public IEnumerable<ChallengeRecord> Challenges
        {
            get
            {
                string json = this[UserDataKey.Challenges];
                if (string.IsNullOrEmpty(json))
                {
                    return null;
                }

                try
                {
                    return PlayFabSimpleJson.DeserializeObject<List<ChallengeRecord>>(json);
                }
                catch (Exception e)
                {
                    Debug.LogError("[UserProfileData] Can't read challenges: " + e.Message);
                    return null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Adds experience locally and raises Level for every threshold passed, as the backend does
        /// when the game ends.
        /// </summary>
        public void SimulateAddExperience(int experience)
        {
            Experience += experience;

            List<PlayerLevel> levels = InitDataManager.instance.initData.PlayerLevel;
            if (levels == null)
            {
                return;
            }

            // levels[Level] is the next level's entry, since the list starts at level 1.
            while (Level < levels.Count && Experience >= levels[Level].Experience)
            {
                Level++;
            }
        }

        public bool CanClaimDailyGift()
        {
            int cooldown = InitDataManager.instance.initData.GameConfig.DailyGiftCooldown;
            return DailyGiftClaimedTime.AddMinutes(cooldown) <= DateTime.UtcNow;
        }

        protected override void UpdateFieldOnServer(string key, string value)
        {
            // Read-only on the client: the cloud scripts make the same change on the server.
        }

        /// <summary>
        /// Reads an ISO 8601 time, or milliseconds since 1970; missing text gives DateTime.MinValue.
        /// </summary>
        private static DateTime ToTime(string value)
        {
            long milliseconds;
            if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out milliseconds))
            {
                return milliseconds.FromUnixTime();
            }
            return value.ToDateTime();
        }
    }
}
