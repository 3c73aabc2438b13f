/*
 * Holds process-wide offline flags and decides whether offline play is possible. OfflineSupported
 * is true only when PlayerPrefs holds an entry under every DataSetKey name, so each cached data
 * set must have been saved at least once during an online session.
 */
using UnityEngine;
using ZenleRix;
using Assets.Scripts.Tools;
using Assets.Scripts.User;

namespace Assets.Scripts.Managers
{
    public static class OfflineManager
    {
        public static bool OfflineMode = false;
        public static bool IsOutdated = false; // is data from file outdated

        public static void ShowOfflineWindow(bool showProgressDesc = false)
        {
            Debug.LogError("show info with playing offline");
        }

        /// <summary>
        /// Each member's ToString name is its PlayerPrefs key, so renaming a member loses the data
        /// cached under the old name.
        /// </summary>
        public enum DataSetKey
        {
            InitData,
            ShopCatalog,
            UserProfile1,
            UserProfileStats,
            BasicStore,
        }

        public static bool OfflineSupported
        {
            get
            {
                return PlayerPrefs.HasKey(DataSetKey.InitData.ToString()) &&
                        PlayerPrefs.HasKey(DataSetKey.ShopCatalog.ToString()) && PlayerPrefs.HasKey(DataSetKey.UserProfile1.ToString())
                        && PlayerPrefs.HasKey(DataSetKey.UserProfileStats.ToString()) && PlayerPrefs.HasKey(DataSetKey.BasicStore.ToString());
            }
        }
    }
}
