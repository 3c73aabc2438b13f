// Stand-in for Unity's Social API and SocialPlatforms interfaces (engine): Social forwards to Active; the default Active is a local platform with no service behind it (its user never signs in), answering on the next frame. Impl.Achievement is Unity's plain IAchievement.
using System;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; set; }
		string title { get; }
		string achievedDescription { get; }
		string unachievedDescription { get; }
	}

	public interface IScore
	{
		string leaderboardID { get; set; }
		long value { get; set; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		bool loading { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
		void Authenticate(ILocalUser user, Action<bool, string> callback);
		void LoadFriends(ILocalUser user, Action<bool> callback);
		void LoadScores(ILeaderboard board, Action<bool> callback);
		bool GetLoading(ILeaderboard board);
	}

	/// <summary>The platform when no other is active: nothing to sign in to, so sign-in fails; lists are empty; reports fail.</summary>
	public class Local : ISocialPlatform
	{
		sealed class LocalUser : ILocalUser
		{
			public string userName => "Local user";
			public string id => "0";
			public bool isFriend => false;
			public UserState state => UserState.Offline;
			public Texture2D image => null;
			public IUserProfile[] friends => new IUserProfile[0];
			public bool authenticated => false;
			public bool underage => false;
			/// <summary>
			/// Sign-in always fails here, while Unity's own Local platform signs its local user in
			/// and answers true.
			/// </summary>
			public void Authenticate(Action<bool> callback) => Answer("Authenticate", () => callback?.Invoke(false));
			public void Authenticate(Action<bool, string> callback) => Answer("Authenticate", () => callback?.Invoke(false, "No social platform"));
			public void LoadFriends(Action<bool> callback) => Answer("LoadFriends", () => callback?.Invoke(false));
		}

		sealed class Achievement : IAchievement
		{
			public string id { get; set; } = string.Empty;
			public double percentCompleted { get; set; }
			public bool completed => percentCompleted >= 100.0;
			public bool hidden => false;
		}

		sealed class Leaderboard : ILeaderboard
		{
			public string id { get; set; } = string.Empty;
			public bool loading => false;
		}

		readonly LocalUser m_user = new LocalUser();

		static void Answer(string call, Action answer)
		{
			Console.WriteLine("[Social] " + call + " (no social platform)");
			EngineLoop.NextFrame(answer);
		}

		public ILocalUser localUser => m_user;
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => Answer("LoadUsers", () => callback?.Invoke(new IUserProfile[0]));
		/// <summary>
		/// The report is dropped and the answer is false here, while Unity's Local platform keeps
		/// reported progress in memory and answers true.
		/// </summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) => Answer("ReportProgress " + achievementID + " " + progress, () => callback?.Invoke(false));
		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => Answer("LoadAchievementDescriptions", () => callback?.Invoke(new IAchievementDescription[0]));
		public void LoadAchievements(Action<IAchievement[]> callback) => Answer("LoadAchievements", () => callback?.Invoke(new IAchievement[0]));
		public IAchievement CreateAchievement() => new Achievement();
		/// <summary>
		/// The score is dropped and the answer is false here, while Unity's Local platform keeps
		/// reported scores in memory.
		/// </summary>
		public void ReportScore(long score, string board, Action<bool> callback) => Answer("ReportScore " + board + " " + score, () => callback?.Invoke(false));
		public void LoadScores(string leaderboardID, Action<IScore[]> callback) => Answer("LoadScores " + leaderboardID, () => callback?.Invoke(new IScore[0]));
		public ILeaderboard CreateLeaderboard() => new Leaderboard();
		public void ShowAchievementsUI() => Console.WriteLine("[Social] ShowAchievementsUI (no social platform)");
		public void ShowLeaderboardUI() => Console.WriteLine("[Social] ShowLeaderboardUI (no social platform)");
		public void Authenticate(ILocalUser user, Action<bool> callback) => user.Authenticate(callback);
		public void Authenticate(ILocalUser user, Action<bool, string> callback) => user.Authenticate(callback);
		public void LoadFriends(ILocalUser user, Action<bool> callback) => user.LoadFriends(callback);
		public void LoadScores(ILeaderboard board, Action<bool> callback) => Answer("LoadScores", () => callback?.Invoke(false));
		public bool GetLoading(ILeaderboard board) => false;
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	/// <summary>An achievement's id and progress, as Unity's own implementation of IAchievement.</summary>
	public class Achievement : IAchievement
	{
		public Achievement(string id, double percentCompleted)
		{
			this.id = id;
			this.percentCompleted = percentCompleted;
		}

		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed => false;
		public bool hidden => false;
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>Game Center (iOS): nothing here.</summary>
	public class GameCenterPlatform : Local
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value) { }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static ISocialPlatform s_active;

		public static ISocialPlatform Active
		{
			get => s_active ?? (s_active = new Local());
			set => s_active = value;
		}

		public static ILocalUser localUser => Active.localUser;
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => Active.LoadUsers(userIDs, callback);
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => Active.LoadAchievementDescriptions(callback);
		public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => Active.LoadScores(leaderboardID, callback);
		public static ILeaderboard CreateLeaderboard() => Active.CreateLeaderboard();
		public static IAchievement CreateAchievement() => Active.CreateAchievement();
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();

		internal static void Reset() { s_active = null; }
	}
}
