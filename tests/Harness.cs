using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Managers;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, in fresh device and backend folders, and runs its frames
/// with the wall clock kept in step with game time.
/// </summary>
public static class Game
{
	public static string DeviceDir, BackendDir;
	private static Commands _commands;
	private static double _clock;

	public static void Start(bool newDevice = true, bool newBackend = true)
	{
		// A folder is reused only when asked for and already set, so the first Start in a process
		// always makes both.
		if (newBackend || BackendDir == null)
			BackendDir = NewFolder();
		if (newDevice || DeviceDir == null)
			DeviceDir = NewFolder();
		Environment.SetEnvironmentVariable("GAME_DEVICE_DIR", DeviceDir);
		Environment.SetEnvironmentVariable("GAME_BACKEND_DIR", BackendDir);
		EngineLoop.Reset();
		PlayFab.StandIn.Backend.Reset();
		// What a new process starts with.
		OfflineManager.OfflineMode = OfflineManager.IsOutdated = false;
		Facebook.Unity.FB.LogOut();
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		DragHandler.InputEnabled = true;
		_commands = new Commands();
		// The clock starts at real time, so Frame can measure how far game time has run ahead of
		// the wall clock.
		_clock = Time.realtimeSinceStartup;
		Scene.Start();
	}

	/// <summary>A fresh player who has signed in, passed the tutorial and reached the main menu.</summary>
	public static void StartInMenu(bool newBackend = true)
	{
		Start(newBackend: newBackend);
		Assert(RunUntil(() => GameManager.instance.IsInitialized), "signed in");
		LoginManager.instance.UseGuestToLogin = true;
		UserProfileManager.instance.CurrentUser.Settings.TutorialEnded = 1;
		GameManager.instance.CheckIfGoToMainMenu();
		Assert(RunUntil(() => Screen() == UIScreenId.MainMenu), "in the menu");
		Run(1);
	}

	/// <summary>Typed as a player would: once the windows have stopped sliding.</summary>
	public static void Command(string line)
	{
		Frame();
		// Waits at most 2 s (120 frames) and ignores the result, so a window still sliding after
		// that does not block the command.
		RunUntil(() => UIWindowManager.instance == null || !UIWindowManager.instance.GetComponentsInChildren<UIWindow>(true).Any(w => w.IsTweening), 2);
		_commands.Run(line);
		while (!_commands.Idle)
			Frame();
	}

	public static void Run(float seconds)
	{
		// Sixty frames per second of game time: Run(0.5f) runs 30 frames, Run(0.1f) runs 6.
		for (int i = 0; i < seconds * 60; i++)
			Frame();
	}

	public static bool RunUntil(Func<bool> done, float seconds = 30)
	{
		for (int i = 0; i < seconds * 60; i++)
		{
			if (Safe(done))
				return true;
			Frame();
		}
		// One last check after the final frame, so a condition that turns true on that frame still
		// counts.
		return Safe(done);
	}

	public static UIScreenId Screen()
	{
		var screen = UIScreenManager.instance == null ? null : UIScreenManager.instance.CurrentScreen;
		return screen == null ? UIScreenId.Top : screen.Id;
	}

	public static bool IsOpen(UIWindowId id)
	{
		return UIWindowManager.instance.GetWindow(id).gameObject.activeSelf;
	}

	public static T Window<T>(UIWindowId id) where T : UIWindow
	{
		return UIWindowManager.instance.GetWindow<T>(id);
	}

	private static void Frame()
	{
		_clock += Program.FrameTime;
		// Only a lead is made up: when frames run slower than real time, nothing slows the wall
		// clock back down.
		double behind = _clock - Time.realtimeSinceStartup;
		if (behind > 0)
			EngineLoop.SkipRealtime((float)behind);
		_commands.BeforeFrame();
		EngineLoop.RunFrame(Program.FrameTime);
	}

	/// <summary>
	/// A NullReferenceException counts as "not yet", since the managers the condition reads may not
	/// exist early in the start.
	/// </summary>
	private static bool Safe(Func<bool> done)
	{
		try { return done(); }
		catch (NullReferenceException) { return false; }
	}

	private static void Assert(bool ok, string what)
	{
		if (!ok)
			throw new Exception("the game did not get " + what);
	}

	private static string NewFolder()
	{
		// The "N" format gives 32 hex digits, so every run gets a folder of its own under the temp
		// path.
		var path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}
}
