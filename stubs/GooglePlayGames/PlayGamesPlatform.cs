// Stand-in for the Google Play Games plug-in's PlayGamesPlatform (sign-in service client): the Social platform of the device's Google account; achievements kept for the run.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform sInstance;
        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        private readonly Dictionary<string, PlayGamesAchievement> achievements = new Dictionary<string, PlayGamesAchievement>();

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (sInstance == null)
                    sInstance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
                return sInstance;
            }
        }

        /// <summary>Only the first call takes effect.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (sInstance != null)
            {
                Console.WriteLine("[GooglePlayGames] already initialized, ignoring InitializeInstance");
                return;
            }
            sInstance = new PlayGamesPlatform(configuration);
            Console.WriteLine("[GooglePlayGames] InitializeInstance");
        }

        /// <summary>Makes Play Games the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Console.WriteLine("[GooglePlayGames] Activate");
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public bool IsAuthenticated()
        {
            return user.authenticated;
        }

        public void SignOut()
        {
            Console.WriteLine("[GooglePlayGames] SignOut" + (user.authenticated ? " " + user.id : string.Empty));
            user.SignOut();
        }

        public void Authenticate(ILocalUser unused, Action<bool> callback)
        {
            user.Authenticate(callback);
        }

        public void Authenticate(ILocalUser unused, Action<bool, string> callback)
        {
            user.Authenticate(callback);
        }

        public void LoadFriends(ILocalUser unused, Action<bool> callback)
        {
            user.LoadFriends(callback);
        }

        public IAchievement CreateAchievement()
        {
            return new PlayGamesAchievement(this);
        }

        public ILeaderboard CreateLeaderboard()
        {
            // Throws here, while the real platform returns a leaderboard object.
            throw new NotImplementedException("CreateLeaderboard");
        }

        public bool GetLoading(ILeaderboard board)
        {
            return false;
        }

        /// <summary>No achievements are configured for the app here, so the list is empty.</summary>
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            EngineLoop.NextFrame(() => { if (callback != null) callback(new IAchievementDescription[0]); });
        }

        /// <summary>The achievements reported this run.</summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            var list = achievements.Values.Cast<IAchievement>().ToArray();
            EngineLoop.NextFrame(() => { if (callback != null) callback(list); });
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            Console.WriteLine("[GooglePlayGames] ReportProgress " + achievementID + " " + progress + "%" + (ok ? string.Empty : " (not signed in)"));
            if (ok)
            {
                PlayGamesAchievement achievement;
                if (!achievements.TryGetValue(achievementID, out achievement))
                    achievements[achievementID] = achievement = new PlayGamesAchievement(this) { id = achievementID };
                achievement.Store(Math.Max(achievement.percentCompleted, progress));
            }
            EngineLoop.NextFrame(() => { if (callback != null) callback(ok); });
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            Console.WriteLine("[GooglePlayGames] ReportScore " + score + " to " + board + (ok ? string.Empty : " (not signed in)"));
            EngineLoop.NextFrame(() => { if (callback != null) callback(ok); });
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            // Always reports failure, where the real platform loads the board's scores.
            EngineLoop.NextFrame(() => { if (callback != null) callback(false); });
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            // Always gives an empty set, where the real platform fetches the leaderboard's scores.
            EngineLoop.NextFrame(() => { if (callback != null) callback(new IScore[0]); });
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            // Gives no profiles whatever ids are asked for, where the real platform looks the
            // users up.
            EngineLoop.NextFrame(() => { if (callback != null) callback(new IUserProfile[0]); });
        }

        public void ShowAchievementsUI()
        {
            Console.WriteLine("[GooglePlayGames] ShowAchievementsUI (" + achievements.Count + " achievement(s) reported)");
        }

        public void ShowLeaderboardUI()
        {
            Console.WriteLine("[GooglePlayGames] ShowLeaderboardUI");
        }
    }

    /// <summary>An achievement's reported progress.</summary>
    public class PlayGamesAchievement : IAchievement
    {
        private readonly PlayGamesPlatform platform;

        public PlayGamesAchievement(PlayGamesPlatform platform)
        {
            this.platform = platform;
            id = string.Empty;
        }

        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100.0; } }
        public bool hidden { get { return false; } }
        public DateTime lastReportedDate { get; private set; }

        public void ReportProgress(Action<bool> callback)
        {
            platform.ReportProgress(id, percentCompleted, callback);
        }

        internal void Store(double progress)
        {
            percentCompleted = progress;
            lastReportedDate = DateTime.Now;
        }
    }
}
