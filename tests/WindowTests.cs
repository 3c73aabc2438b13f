using System;
using System.IO;
using System.Linq;
using Assets.Scripts.GameModels;
using Assets.Scripts.User;
using Foundation;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Screens, windows and prompts of issue 5, through the scene as the start builds it.</summary>
public class WindowTests
{
	static UserProfile User => UserProfileManager.instance.CurrentUser;
	static UIScreenMainMenu Menu => UIScreenManager.instance.GetScreen<UIScreenMainMenu>(UIScreenId.MainMenu);

	[Fact]
	public void The_back_button_cancels_the_search_closes_the_top_window_asks_to_quit_and_in_a_match_asks_to_leave()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		Assert.Equal(UIScreenId.SearchingOpponent, Game.Screen());
		// On the search screen, back cancels the search.
		Back();
		// Back in the menu a second time: the daily gift is offered and back closes it first.
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu && Game.IsOpen(UIWindowId.DailyGift), 5));
		Back();
		Assert.True(Game.RunUntil(() => !Game.IsOpen(UIWindowId.DailyGift), 2));
		// With no window left, back asks whether to quit.
		Back();
		var dialog = Game.Window<UIWindowConfirmation>(UIWindowId.Confirmation);
		Assert.True(Game.IsOpen(UIWindowId.Confirmation));
		Assert.Equal(LocalizationService.Instance.Get("Text.Long.AreYouSureQuitGame"), dialog.MessageText);
		// Later than 2 s the second press only closes the question (within 2 s it quits the program).
		Game.Run(2.2f);
		Back();
		Assert.False(Game.IsOpen(UIWindowId.Confirmation));

		GameManager.instance.PlayWithBot();
		// Up to 20 s is allowed for the bot match to reach play.
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.InGame && GameManager.instance.gameState == GameManager.GameState.game, 20));
		Back();
		Assert.True(Game.IsOpen(UIWindowId.Confirmation));
		// The same dialog instance is reused with the leave-match message.
		Assert.Equal(LocalizationService.Instance.Get("Text.Long.AreYouSureExitMenu"), dialog.MessageText);
		// A second back in a match confirms leaving.
		Back();
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu, 5));
		// The window the menu opens takes the answered question's place; closing it doesn't bring the question back.
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.DailyGift), 2));
		// Only the daily gift closes; the answered question stays gone.
		Back();
		Assert.False(Game.IsOpen(UIWindowId.Confirmation));
	}

	[Fact]
	public void The_menu_binds_the_header_pages_the_arenas_refuses_a_locked_one_and_shows_ball_arrows_and_the_gift_badge()
	{
		Game.StartInMenu();
		Assert.Same(User, Menu.UserProfile);
		Assert.Equal(User.Settings.Ball, Menu.CurrentBall.ItemId);
		Assert.True(Menu.IsFreeGiftAvailable);
		var pages = Menu.GetComponentInChildren<ScrollSnapRect>();
		// The menu has one page per arena.
		Assert.Equal(Menu.Arenas.Count, pages.PageCount);
		Game.Command("click ScrollSnapRect.SetPage 1");
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		// A second click on a locked arena still leaves a single float text.
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		Assert.Equal(UIScreenId.MainMenu, Game.Screen());
		Assert.Equal(new[] { LocalizationService.Instance.Get("Play.LevelUpPlease") }, FloatTexts());
		// 2.5 s is enough for the float text to expire.
		Game.Run(2.5f);
		Assert.Empty(FloatTexts());

		// With one owned ball the arrows are hidden; buying a second shows them.
		Assert.False(Menu.AreBallSelectionArrowsVisible);
		ShopManager.instance.AllItemsDictionary["ball_fire"].Buy();
		Assert.True(Game.RunUntil(() => Menu.AreBallSelectionArrowsVisible, 5));
		var ball = Menu.CurrentBall.ItemId;
		Game.Command("click UIScreenMainMenu.OnSwitchBall true");
		Assert.NotEqual(ball, Menu.CurrentBall.ItemId);
		Assert.Equal(Menu.CurrentBall.ItemId, User.Settings.Ball);

		UserProfileManager.instance.ClaimFreeGift();
		Assert.True(Game.RunUntil(() => !Menu.IsFreeGiftAvailable, 2));
	}

	[Fact]
	public void After_wins_the_menu_prompts_rate_us_once_then_the_Facebook_login_at_a_winning_streak_once()
	{
		Game.StartInMenu();
		User.Statistics.Total_Wins = 4;
		// Claiming the daily gift now keeps it from opening over the prompts this test expects.
		User.Data.DailyGiftClaimedTime = DateTime.UtcNow;
		GameManager.instance.PlayWithBot();
		Assert.True(Game.RunUntil(() => GameManager.instance.gameState == GameManager.GameState.game, 20));
		// The enemy's side is given GameResultType.Loser.
		GameManager.instance.GameOver(GameManager.instance.LocalPlayer.Enemy.Type, GameResultType.Loser);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResult), 20));
		// The XP text starts where its From mark is and moves to its To mark.
		var result = Game.Window<UIWindowGameResult>(UIWindowId.GameResult);
		Game.Run(0.1f);
		// After 0.1 s the XP text is still within the first half of its path from From to To.
		Assert.InRange(Distance(result, "_xpRect", "_xpRectFrom"), 0f, Distance(result, "_xpRectFrom", "_xpRectTo") / 2);
		Back();
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu && Game.IsOpen(UIWindowId.RateUs), 20));
		// Rate us is pushed more than four days ahead once shown.
		Assert.True(User.Settings.RateUsShowTime > DateTime.UtcNow.AddDays(4));
		Assert.False(Game.IsOpen(UIWindowId.FacebookLogin));

		// Four more wins: rate us waits its days, and the login prompt comes once at this total.
		User.Statistics.Total_Wins = 8;
		// The first entry shows the login prompt; the second shows neither prompt.
		for (int i = 0; i < 2; i++)
		{
			ReenterMenu();
			Assert.Equal(i == 0, Game.IsOpen(UIWindowId.FacebookLogin));
			Assert.False(Game.IsOpen(UIWindowId.RateUs));
		}
		Assert.True(Game.Window<UIWindowFacebookLogin>(UIWindowId.FacebookLogin).IsWinningStreak);
		Assert.Equal(1, User.Settings.FBShownCount);
	}

	[Fact]
	public void Settings_switch_the_language_at_once_and_write_the_toggles_back_when_closed_and_replay_the_tutorial()
	{
		Game.StartInMenu();
		try
		{
			Game.Command("click UIScreenMainMenu.OnSettingsClick");
			string arena = Menu.Arenas[0].Name;
			Game.Command("click UIWindowSettings.OnSoundButtonClick");
			// true steps to the next language, Polish here, and bound texts such as the arena name
			// change at once.
			Game.Command("click UIWindowSettings.OnChangeLanguageClick true");
			Assert.Equal("pl", LocalizationService.Instance.Language.Abbreviation);
			Assert.NotEqual(arena, Menu.Arenas[0].Name);
			// The sound toggle is written back only when the window closes, so the setting is
			// unchanged until then.
			Assert.True(User.Settings.Sound);
			// The open-URL call is checked through console output.
			var output = Capture(() => Game.Command("click UIWindowSettings.OnPrivacyPolicyClick"));
			Assert.Contains("[OpenURL] http://m.legal.example/privacy", output);
			Back();
			Assert.False(Game.IsOpen(UIWindowId.Settings));
			Assert.False(User.Settings.Sound);
			// The backend stores the settings as strings.
			Assert.True(Game.RunUntil(() => Account().UserData.TryGetValue("Sound", out var v) && v == "False" && Account().UserData["Language"] == "pl", 2));

			Game.Command("click UIScreenMainMenu.OnSettingsClick");
			Game.Command("click UIWindowSettings.OnTutorialReplayClick");
			Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.InGame && GameManager.instance.IsFTUEActive, 10));
		}
		finally { LocalizationService.Instance.SetLanguage("en"); }
	}

	[Fact]
	public void The_user_profile_shows_the_player_and_version_opens_the_avatar_shop_and_signs_out_of_Google_Play()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnAvatarClick");
		var profile = Game.Window<UIWindowUserProfile>(UIWindowId.UserProfile);
		Assert.True(Game.IsOpen(UIWindowId.UserProfile));
		Assert.Same(User, profile.UserProfile);
		Assert.Equal(BuildInfo.instance.ReleaseVersion, profile.GameVersion);
		Assert.True(profile.IsSignedToGooglePlay);
		Game.Command("click UIWindowUserProfile.OnGooglePlaySignOutClick");
		Assert.False(profile.IsSignedToGooglePlay);
		// After sign-out the menu offers the sign-in button again.
		Assert.True(Menu.PlayServicesButtonIsVisible);
		Game.Command("click UIWindowUserProfile.OnAvatarClick");
		Assert.True(Game.IsOpen(UIWindowId.Shop));
		Assert.Equal(ItemClass.Avatar, Game.Window<UIWindowShop>(UIWindowId.Shop).CurrentItemClass);
	}

	[Fact]
	public void The_daily_gift_is_offered_from_the_second_menu_entry_and_claiming_credits_the_account_once_a_day()
	{
		Game.StartInMenu();
		// No gift on the first entry to the menu.
		Assert.False(Game.IsOpen(UIWindowId.DailyGift));
		int coins = User.Inventory.SoftCurrency;
		ReenterMenu();
		Assert.True(Game.IsOpen(UIWindowId.DailyGift));
		int reward = Game.Window<UIWindowDailyGift>(UIWindowId.DailyGift).SoftCurrency;
		// The reward is the DailyGiftSCReward of the first PlayerLevel entry.
		Assert.Equal(Core.InitData.InitDataManager.instance.initData.PlayerLevel[0].DailyGiftSCReward, reward);
		Game.Command("click UIWindowDailyGift.OnClaimClick");
		Assert.Equal(coins + reward, (int)User.Inventory.SoftCurrency);
		Assert.True(Game.RunUntil(() => Account().VirtualCurrency["SC"] == coins + reward, 2));
		ReenterMenu();
		// A second entry on the same day offers no gift.
		Assert.False(Game.IsOpen(UIWindowId.DailyGift));
	}

	[Fact]
	public void In_a_match_the_screen_shows_turn_banners_the_timer_an_emote_bubble_and_the_leave_menu()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		var search = UIScreenManager.instance.GetScreen<UIScreenSearchingOpponent>(UIScreenId.SearchingOpponent);
		var arena = search.Arena;
		Assert.True(Game.RunUntil(() => search.IsOpponentFound, 30));
		Assert.NotNull(search.OpponentInfo);
		// The prize pool counts up until it reaches the arena's prize.
		Assert.True(Game.RunUntil(() => search.PrizePool == arena.Prize, 3));

		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.InGame && FloatTexts().Any(), 10));
		var screen = UIScreenManager.instance.GetScreen<UIScreenInGame>(UIScreenId.InGame);
		string banner = LocalizationService.Instance.Get(screen.GameInfo.LocalPlayer.HasTurn ? "Text.YourTurn" : "Text.OpponentsTurn");
		Assert.Equal(new[] { banner }, FloatTexts());
		// The turn timer reads the wall clock.
		float time = screen.TimeLeft;
		// 300 ms of real time against 0.05 s of game time: the drop shows the timer follows the
		// wall clock.
		System.Threading.Thread.Sleep(300);
		Game.Run(0.05f);
		Assert.InRange(screen.TimeLeft, 0.01f, time - 0.01f);

		string said = null;
		// The bubble text is only seen through binding updates.
		screen.OnBindingUpdate += m => { if (m.Name == "LocalSpeechBubbleText") said = (string)m.Value; };
		Game.Command("click UIScreenInGame.OnShowEmoticonPanelClick");
		// Half a second for the panel to open before its button is clicked.
		Game.Run(0.5f);
		Game.Command("click EmoticonButton[1].OnClick");
		Assert.Equal(screen.Emoticons[1].Text, said);

		Game.Command("click UIScreenInGame.OnShowInGameDropDownPanelClick");
		Game.Run(0.6f);
		Game.Command("click InGameDropDownPanel.OnExitButtonClick");
		Assert.True(Game.IsOpen(UIWindowId.Confirmation));
		Game.Command("click UIWindowConfirmation.OnCancelClick");
		Assert.Equal(UIScreenId.InGame, Game.Screen());
	}

	[Fact]
	public void Stacked_windows_show_one_at_a_time_tweened_ones_slide_and_the_wait_overlay_goes_when_its_condition_holds()
	{
		Game.StartInMenu();
		// The friends window is tweened: it slides in, and a window opened over it closes it once its
		// slide ends, so it stays under the new one and comes back when that one closes.
		Game.Command("click UIScreenMainMenu.OnFriendsClick");
		var friends = Game.Window<UIWindowFacebookFriends>(UIWindowId.FacebookFriends);
		var view = friends.transform.Find("View");
		Game.Run(0.05f);
		Assert.True(friends.IsTweening);
		// While sliding in, the view is still below its resting place.
		Assert.True(view.position.y < friends.transform.position.y);
		Assert.True(Game.RunUntil(() => !friends.IsTweening, 1));
		Assert.Equal(friends.transform.position, view.position);
		Game.Command("click UIScreenMainMenu.OnSettingsClick");
		Assert.True(Game.RunUntil(() => !Game.IsOpen(UIWindowId.FacebookFriends), 1));
		Assert.True(Game.IsOpen(UIWindowId.Settings));
		Back();
		Assert.False(Game.IsOpen(UIWindowId.Settings));
		Assert.True(Game.IsOpen(UIWindowId.FacebookFriends));
		Assert.True(Game.RunUntil(() => !friends.IsTweening, 1));
		Back();
		Assert.True(Game.RunUntil(() => !Game.IsOpen(UIWindowId.FacebookFriends), 1));
		Assert.False(Menu.IsStackableWindowVisible);

		bool ready = false;
		int done = 0;
		// The overlay calls back only once its condition holds.
		var wait = UIWaitForCondition.Instantiate(() => ready, () => done++, UIScreenManager.instance.GetTopScreenRect());
		Game.Run(0.2f);
		Assert.True(wait != null && done == 0);
		ready = true;
		Game.Run(0.1f);
		// wait == null uses Unity's equality, which is true once the object is destroyed.
		Assert.True(wait == null && done == 1);
	}

	[Fact]
	public void A_window_opened_over_a_dialog_on_a_stacked_window_does_not_bring_that_window_back()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnShopClick SCPack");
		Game.Command("click UIWindowShop.OnItemClick sc_pack_small");
		// The confirmation replaced the shop rather than stacking on it.
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.Confirmation) && !Game.IsOpen(UIWindowId.Shop), 5));
		Game.Command("click UIScreenMainMenu.OnSettingsClick");
		// With Settings over the dialog, the shop must stay closed.
		Game.Run(0.4f);
		Assert.True(Game.IsOpen(UIWindowId.Settings));
		Assert.False(Game.IsOpen(UIWindowId.Shop));
	}

	// ---- helpers ----

	static string[] FloatTexts() =>
		UIScreenManager.instance.GetTopScreenRect().GetComponentsInChildren<UIFloatText>().Select(f => f.GetComponent<TextMeshProUGUI>().text).ToArray();

	static void Back()
	{
		// 0.4 s covers the window slides after a back press.
		Game.Command("key Escape");
		Game.Run(0.4f);
	}

	static void ReenterMenu()
	{
		// Closing every window at once keeps earlier windows from blocking the clicks.
		UIWindowManager.instance.CloseAllInstant();
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		Game.Command("click UIScreenSearchingOpponent.OnCancelClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu, 5));
		Game.Run(0.2f);
	}

	static PlayFab.StandIn.Account Account() => PlayFab.StandIn.Backend.GetAccount(PlayFab.StandIn.Backend.SessionPlayFabId);

	static float Distance(object owner, string a, string b)
	{
		// Reads private Transform fields by reflection; a renamed field makes GetField return null
		// and the call throw.
		Vector3 Pos(string field) => ((Transform)owner.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner)).position;
		return (Pos(a) - Pos(b)).magnitude;
	}

	static string Capture(Action action)
	{
		// Console.Out is restored in finally even if the action throws.
		var before = Console.Out;
		var text = new StringWriter();
		Console.SetOut(text);
		try { action(); }
		finally { Console.SetOut(before); }
		return text.ToString();
	}
}
