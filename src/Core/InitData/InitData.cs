/*
 * The root of the init data: game config, the per-level table, the arena list and ball stats, plus
 * the store version strings. ToJson serializes the whole object with PlayFab's JSON helper.
 */
using System.Collections.Generic;

namespace Core.InitData
{
    [System.Serializable]
    public class InitData
    {
        /// <summary>
        /// Currency codes that the items' Currency values are compared against.
        /// </summary>
        public const string SOFT_CURRENCY = "SC";
        public const string HARD_CURRENCY = "HC";
        public const string NOT_AVAILABLE = "NA";
        public const string REAL_MONEY_CURRENCY = "RM";

        public GameConfig GameConfig;
        public List<PlayerLevel> PlayerLevel;
        public List<ArenaData> ArenaConfig;
        public List<BallInfo> BallInfos;

        [UnityEngine.HideInInspector]
        public int version;

        public string iOSStoreAppversion;
        public string androidStoreAppversion;

        public InitData()
        {
            version = -1;
        }

        public string ToJson()
        {
            return PlayFab.Json.PlayFabSimpleJson.SerializeObject(this);
        }
    }
}
