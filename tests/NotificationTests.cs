using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Managers;
using PlayFab.StandIn;
using Prime31;
using Xunit;

/// <summary>Reminders, push registration and pushes, analytics, the analytics test panel, the debug console and Tapjoy.</summary>
public class NotificationTests : IDisposable
{
	public void Dispose()
	{
		// These variables belong to the whole process, and the tests never run in parallel, so
		// they are cleared after each test.
		Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
		Environment.SetEnvironmentVariable("GAME_FB_USER", null);
		Foundation.LocalizationService.Instance.SetLanguage("en");
	}

	private static string Me { get { return UserProfileManager.instance.CurrentUser.PlayFabId; } }

	[Fact]
	public void Going_to_the_background_schedules_the_six_reminders_and_coming_back_cancels_them()
	{
		Game.StartInMenu();
		Assert.Empty(EtceteraAndroid.Pending);
		Game.Command("pause");
		// Rounded to whole hours, so the few seconds between scheduling and reading do not matter.
		var hours = EtceteraAndroid.Pending.Select(n => Math.Round(n.secondsFromNow / 3600.0)).ToList();
		Assert.Equal(new double[] { 4, 24, 72, 167, 335, 671 }, hours);
		Assert.All(EtceteraAndroid.Pending, n => Assert.False(string.IsNullOrEmpty(n.subtitle)));
		Game.Command("resume");
		Assert.Empty(EtceteraAndroid.Pending);
	}

	[Fact]
	public void Reminder_rules_free_coins_time_follows_the_claim_and_texts_follow_the_language()
	{
		Game.StartInMenu();
		var data = UserProfileManager.instance.CurrentUser.Data;
		// Claimed an hour ago: ready when the 240 min cooldown ends, in 3 h.
		data.FreeGiftClaimedTime = DateTime.UtcNow.AddHours(-1);
		Foundation.LocalizationService.Instance.SetLanguage("pl");
		Game.Command("pause");
		Assert.Equal(3, Math.Round(EtceteraAndroid.Pending[0].secondsFromNow / 3600.0));
		Assert.Contains(EtceteraAndroid.Pending[0].subtitle, Texts("Notification.FREECoinsReady"));
		Game.Command("resume");
		// Claimed long ago: the time has passed, so a full cooldown from now.
		data.FreeGiftClaimedTime = DateTime.UtcNow.AddDays(-2);
		Game.Command("pause");
		Assert.Equal(4, Math.Round(EtceteraAndroid.Pending[0].secondsFromNow / 3600.0));
		Game.Command("resume");
	}

	[Fact]
	public void Push_ids_are_stored_and_registered_once_per_version_and_on_iOS_with_the_iOS_call()
	{
		Game.StartInMenu();
		var settings = UserProfileManager.instance.CurrentUser.Settings;
		Assert.True(Game.RunUntil(() => Backend.GetAccount(Me).PushDeviceToken != null, 5));
		Assert.False(string.IsNullOrEmpty(settings.OneSignalId));
		Assert.Equal("Android", Backend.GetAccount(Me).PushPlatform);
		Assert.Equal(settings.PushToken, Backend.GetAccount(Me).PushDeviceToken);

		// A restart on the same device and backend: the id is logged again, but the registration
		// is not repeated.
		var again = Printed(() => { Game.Start(newDevice: false, newBackend: false); Game.Run(5); });
		Assert.Contains("One Signal Id: " + UserProfileManager.instance.CurrentUser.Settings.OneSignalId, again);
		Assert.DoesNotContain("AndroidDevicePushNotificationRegistration", again);

		Environment.SetEnvironmentVariable("GAME_PLATFORM", "IPhonePlayer");
		Game.Start();
		Assert.True(Game.RunUntil(() => Backend.GetAccount(Me).PushDeviceToken != null));
		Assert.Equal("iOS", Backend.GetAccount(Me).PushPlatform);
		// On iOS the registered token is the stored one with its hyphens removed.
		Assert.Equal(UserProfileManager.instance.CurrentUser.Settings.PushToken.Replace("-", ""), Backend.GetAccount(Me).PushDeviceToken);
	}

	[Fact]
	public void A_challenge_push_from_a_friend_opens_the_challenge_pop_up_and_reminders_greet_a_facebook_player_by_name()
	{
		// Bob joins Alice's backend, so both accounts exist there and can see each other as
		// friends.
		StartAsFacebookUser("Alice", newBackend: true);
		string alice = Me;
		StartAsFacebookUser("Bob", newBackend: false);
		Assert.True(Game.RunUntil(() => FacebookFriendsManager.instance.FriendItems.Any(f => f.PlayFabId == alice) && Backend.GetAccount(Me).PushDeviceToken != null));
		// The push is written straight into Bob's backend account, as if Alice had sent it.
		using (var tx = new BackendTransaction(Backend.Folder))
		{
			tx.Get(Me).PendingPushes.Add(new PendingPush { Message = "Alice challenges you!", Data = { { "FromId", alice }, { "ArenaId", "rookie" } } });
			tx.Commit();
		}
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.ArenaChallengePopUp), 10));
		Assert.Contains("Alice", Game.Window<UIWindowArenaChallengePopUp>(UIWindowId.ArenaChallengePopUp).Text);

		Game.Command("pause");
		Assert.All(EtceteraAndroid.Pending, n => Assert.Contains("Bob", n.subtitle));
		Game.Command("resume");
	}

	[Fact]
	public void Analytics_reach_the_services_dimensions_after_sign_in_and_a_match_end_sends_the_match_events()
	{
		var start = Printed(() => Game.StartInMenu());
		Assert.Contains("[GoogleAnalytics] set &cd1 = " + Me, start);
		Assert.Contains("[Goliath] event init {", start);
		Assert.True(Game.RunUntil(() => Backend.GetAccount(Me).Events.Any(e => e.EventName == "Timing"), 5));

		GameManager.instance.PlayWithBot();
		Assert.True(Game.RunUntil(() => GameManager.instance.gameState == GameManager.GameState.game));
		// Only the output printed during GameOver is captured, so each match event is checked on
		// its own.
		var end = Printed(() => GameManager.instance.GameOver(GameManager.instance.LocalPlayer.Type, GameResultType.Loser));
		Assert.Contains("[Goliath] event match {match_id=BotGame_" + Me, end);
		Assert.Contains("[Goliath] event match_details {", end);
		Assert.Contains("match_result=Loser", end);
		Assert.True(Game.RunUntil(() => Backend.GetAccount(Me).Events.Any(e => e.EventName == "GamePlayGameLoseInSession"), 5));
	}

	[Fact]
	public void A_win_that_reaches_level_five_reports_it_to_adjust()
	{
		Game.StartInMenu();
		// This puts the player close enough that the win's experience reaches level five.
		UserProfileManager.instance.CurrentUser.Data.Experience = 690;
		GameManager.instance.PlayWithBot();
		Assert.True(Game.RunUntil(() => GameManager.instance.gameState == GameManager.GameState.game));
		GameManager.instance.GameOver(GameManager.instance.LocalPlayer.Enemy.Type, GameResultType.Winner);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResultMessage)));
		bool opened = false;
		// The wait runs inside Printed, so the Adjust line printed while the level-up window opens
		// is captured.
		var levelUp = Printed(() => { Game.Command("click UIWindowGameResultMessage.OnCloseButtonClick"); opened = Game.RunUntil(() => Game.IsOpen(UIWindowId.LevelUp), 5); });
		Assert.True(opened);
		Assert.Contains("[Adjust] event level_5_reached", levelUp);
	}

	[Fact]
	public void Currency_filter_only_known_codes_reach_the_transaction_report_the_event_goes_always()
	{
		// Leading space, a symbol or lower case still give a known code; null gives null.
		Assert.Equal("EUR", AnalyticsCurrencyConversion.TryNormalize(" €"));
		Assert.Equal("USD", AnalyticsCurrencyConversion.TryNormalize("usd"));
		Assert.Null(AnalyticsCurrencyConversion.TryNormalize(null));
		Assert.False(AnalyticsAllowedCurrencies.IsAllowedCurrency("XYZ"));
		Assert.False(AnalyticsAllowedCurrencies.IsAllowedCurrency(null));

		Game.StartInMenu();
		var known = Printed(() => AnalyticsManager.LogTransaction("sc_pack_small", 0.99, "zł", "t1"));
		Assert.Contains("[GoogleAnalytics] transaction", known);
		Assert.Contains("PLN", known);
		// An unknown code skips only the transaction report; the Transaction_Real event is still
		// sent.
		var unknown = Printed(() => AnalyticsManager.LogTransaction("sc_pack_small", 0.99, "xyz", "t2"));
		Assert.DoesNotContain("[GoogleAnalytics] transaction", unknown);
		Assert.Contains("Transaction_Real", unknown);
	}

	[Fact]
	public void The_analytics_test_panel_buttons_start_goliath_and_post_an_event_under_the_devices_id()
	{
		Game.StartInMenu();
		var output = Printed(() => { Game.Command("gui StopGoliath"); Game.Command("gui StartGoliath"); Game.Command("gui AddEvent"); });
		Assert.Contains("[Goliath] stop", output);
		// The user id is the device id followed by "_".
		Assert.Contains("[Goliath] event init {country=IT, wallet_nuggets=12, wallet_passes=34, user_id=" + UnityEngine.SystemInfo.deviceUniqueIdentifier + "_", output);
	}

	[Fact]
	public void Debug_console_commands_get_their_arguments_and_reload_reports_scenes_to_tapjoy_once()
	{
		Game.StartInMenu();
		var output = Printed(() =>
		{
			Game.Command("console FindObj NotificationManager");
			Game.Command("console settings app-settings:notifications");
			Game.Command("console replay");
		});
		Assert.Contains("Found: NotificationManager", output);
		Assert.Contains("[OpenURL] app-settings:notifications", output);
		Assert.Contains("Replay not found", output);

		// The extra second gives the reloaded scene time to load and be reported.
		var reload = Printed(() => { Game.Command("console Reload"); Game.Run(1); });
		Assert.Contains("[Tapjoy] scene loaded: \"Main\"", reload);
		Assert.DoesNotContain("[Tapjoy] Android API binding installed", reload);
	}

	// ---- helpers ----

	private static void StartAsFacebookUser(string name, bool newBackend)
	{
		Environment.SetEnvironmentVariable("GAME_FB_USER", name);
		// A new program starts signed out of Facebook; the stand-in keeps the last user in-process.
		Facebook.Unity.FB.LogOut();
		Game.Start(newDevice: true, newBackend: newBackend);
		// Facebook sign-in is clicked only once the loading screen is showing and the game is
		// initialized.
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.Loading && GameManager.instance.IsInitialized));
		Game.Command("click UIScreenLoading.OnLoginWithFacebookClick");
		Assert.True(Game.RunUntil(() => Backend.GetAccount(Me).FacebookId != null && UserProfileManager.instance.CurrentUser.FacebookLinked));
	}

	private static string[] Texts(string key)
	{
		// A reminder text may be any of four variants, key + "0" to key + "3".
		return Enumerable.Range(0, 4).Select(i => Foundation.LocalizationService.Instance.Get(key + i)).ToArray();
	}

	/// <summary>What the game and the stand-ins print (standard output and error) while the action runs.</summary>
	private static string Printed(Action action)
	{
		// Both streams go to one writer, so the two kinds of output stay in the order they were
		// printed.
		TextWriter output = Console.Out, error = Console.Error;
		var writer = new StringWriter();
		Console.SetOut(writer);
		Console.SetError(writer);
		try { action(); }
		finally { Console.SetOut(output); Console.SetError(error); }
		return writer.ToString();
	}
}
