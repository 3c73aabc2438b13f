/*
 * Global game tuning carried in the init data: rewards, gift cooldowns, matchmaking timings,
 * popup, ad, rate-us and starter-pack rules. Fields with initializers keep those values unless the
 * loaded data overwrites them; the other fields start at zero or false.
 */
using System;

namespace Core.InitData
{
    [System.Serializable]
    public class GameConfig
    {
        public int DefaultBallCount;
        public float DefaultBallSpeed;
        public int DailyGiftCooldown;
        public int FreeGiftCooldown;
        public int HCLevelReward;
        public int FreeSCReward;
        public int VideoAdReward;
        public float BlockSpacing;

        public int FBLoginReward = 5;
        public int FBLoginForceOpenCount = 7;
        public int FBAfterWinningStreak = 4;

        public float MMTime = 10f; //Matchmaking before expansion (seconds)
        public float MMLevelTime = 6f; //Matchmaking per level (seconds)
        public float MMExtraTime = 10f; //Matchmaking after expansion (seconds)
        public int MaxPopups = 10;
        public float PopupTime = 1.0f;
        /// <summary>
        /// An interval in hours, so the default of 24 means once a day.
        /// </summary>
        public float OnlinePushIntervalH = 24f;
        public int NotificationTurnOnAttempts = 5;

        public int InterstitialsMinLev = 2;
        public int InterstitialsEveryGames = 1;

        public int StarterPackAfterNGame = 3;
        /// <summary>
        /// The default of 1440 minutes is 24 hours.
        /// </summary>
        public int StarterPackVisibilityTimeInMinutes = 1440;

        public bool iOSRateUsActive = true;
        public bool AndroidRateUsActive = true;
        public int RateUsAfterXVictories = 5;
        public int RateUsAfterZDays = 5;

        public float InvitationTimeout = 180f; //3 minutes

        public bool HelpersEnabled = true;

        public GameConfig() { }
    }
}
