using Assets.Scripts.Items;
using UnityEngine;

/// <summary>
/// Turns game events into achievement progress on the active social platform. Without a signed-in
/// platform user the achievement is only logged.
/// </summary>
public static class AchievementManager
{
    /// <summary>
    /// Thresholds are checked in ascending order, so each listed id below is one achievement id.
    /// </summary>
    private static readonly int[] WinSteps = { 1, 10, 50, 100 };
    private static readonly int[] LevelSteps = { 5, 10, 20 };

    public static void OnWin(string arenaId, int totalWins)
    {
        Report("win_arena_" + arenaId);

        // Every step at or below totalWins is reported on each win. For example, 12 wins reports
        // wins_1 and wins_10.
        foreach (int step in WinSteps)
        {
            if (totalWins >= step)
                Report("wins_" + step);
        }
    }

    public static void OnLevelGain(int level)
    {
        foreach (int step in LevelSteps)
        {
            if (level >= step)
                Report("level_" + step);
        }
    }

    public static void OnPurchase(ItemClass itemClass)
    {
        Report("purchase_" + itemClass);
    }

    private static void Report(string achievementId)
    {
        if (Social.Active == null || !Social.localUser.authenticated)
        {
            Debug.Log("[AchievementManager] " + achievementId + " reached (no signed-in social user, not reported)");
            return;
        }

        // A progress of 100.0 marks the achievement as fully reached. The callback arrives later,
        // so a failure is only logged.
        Social.Active.ReportProgress(achievementId, 100.0, success =>
        {
            Debug.Log("[AchievementManager] " + achievementId + " reported: " + success);
        });
    }
}
