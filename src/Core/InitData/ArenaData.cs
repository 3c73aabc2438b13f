/*
 * Serializable settings for one arena from the init data: entry fee and prize, unlock level, block
 * health and count ranges, XP rewards and bot tuning. IsVersionAvailable treats a missing Version
 * as available; otherwise it requires CompareVersion of the release version against Version to be
 * non-negative.
 */
using ZenleRix;

namespace Core.InitData
{
    [System.Serializable]
    public class ArenaData
    {
        public ArenaData() { }

        public string Key;
        public string BackId;
        public bool IsEnabled;
        public int EntryFee;
        public int Prize;
        public string GameMode;
        public int UnlockLevel;
        public int InitialBlockHP;
        public int BlockHPPerRound;
        public int BlockCountMin;
        public int BlockCountMax;
        public float MinDoubleHPChance;
        public float MaxDoubleHPChance;
        public int XPWin;
        public int XPLoose;
        public string WeightsData;
        public int BotDifficulty;
        public int BotDifficultyV2;
        public float BotError;
        public string Version;

        public bool IsVersionAvailable
        {
            get
            {
                return string.IsNullOrEmpty(Version) || !(VersionManager.CompareVersion(BuildInfo.instance.ReleaseVersion, Version) < 0);
            }
        }
    }
}
