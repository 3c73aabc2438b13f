using System;
using System.Linq;
using System.Threading;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using Assets.Scripts.User;
using UnityEngine.Purchasing;
using Xunit;
using ZenleRix;

/// <summary>The shop and the economy: tabs, buying and choosing, funds, real-money packs, the starter pack, free coins, ads, arenas, carousels.</summary>
public class ShopTests : IDisposable
{
	/// <summary>
	/// The purchase switch and the environment variable belong to the whole process; both are reset
	/// after each test so no later test inherits them.
	/// </summary>
	public void Dispose()
	{
		StandardPurchasingModule.TestAnswersPaid = false;
		Environment.SetEnvironmentVariable("GAME_BACKEND_OFFLINE", null);
	}

	[Fact]
	public void The_shop_opens_on_a_tab_and_lists_that_class_with_price_owned_and_selected_state()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnShopClick Ball");
		Assert.True(Game.IsOpen(UIWindowId.Shop));
		// The not-for-sale laser ball is not listed before it is owned.
		Assert.Equal(new[] { "ball_classic", "ball_fire", "ball_bomb" }, Shop().Items.Select(i => i.ItemId));
		// A new player starts with the classic ball owned and selected.
		Assert.True(Item("ball_classic").Owned && ((SelectableItem)Item("ball_classic")).Selected);
		Assert.Equal("500 <sprite index=0>", Item("ball_fire").PriceString);
		Assert.False(Item("ball_bomb").IsAvailable);
		Game.Command("click UIWindowShop.OnTabClick HOPack");
		// On the pack tab, prices come from the store as formatted strings.
		Assert.Equal(new[] { "$1.99", "$4.99" }, Shop().Items.Select(i => i.PriceString));
		Game.Command("click UIScreenMainMenu.OnAvatarClick");
		Game.Command("click UIWindowUserProfile.OnAvatarClick");
		Assert.Equal(ItemClass.Avatar, Shop().CurrentItemClass);
	}

	[Fact]
	public void A_ball_bought_with_coins_is_owned_paid_selected_and_saved_and_survives_a_restart()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnShopClick Ball");
		Game.Command("click UIWindowShop.OnItemClick ball_fire");
		Assert.True(Game.RunUntil(() => Me().Settings.Ball == "ball_fire"));
		// The new player's 500 coins all go on the fire ball, locally and on the backend.
		Assert.Equal(0, (int)Me().Inventory.SoftCurrency);
		Assert.Equal(0, Account().VirtualCurrency["SC"]);
		// Saving gets a second to finish; the restart then keeps device and backend, so ownership
		// and choice have to come back from saved state.
		Game.Run(1);
		Game.Start(newDevice: false, newBackend: false);
		Assert.True(Game.RunUntil(() => GameManager.instance.IsInitialized));
		Game.Command("click UIScreenLoading.OnPlayAsGuestClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu));
		Assert.True(Item("ball_fire").Owned);
		Assert.Equal("ball_fire", Me().Settings.Ball);
		Assert.Equal(0, (int)Me().Inventory.SoftCurrency);
	}

	[Fact]
	public void Only_one_purchase_runs_at_a_time_and_the_second_is_cancelled()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnShopClick Ball");
		// Buying again while a purchase is pending is refused at once: the avatar never enters a
		// transaction and is never charged.
		Item("ball_fire").Buy();
		Item("avatar_fox").Buy();
		Assert.False(Item("avatar_fox").IsInTransaction);
		Assert.True(Game.RunUntil(() => Item("ball_fire").Owned && !Item("ball_fire").IsInTransaction));
		Assert.False(Item("avatar_fox").Owned);
		Assert.Equal(0, Account().VirtualCurrency["SC"]);
	}

	[Fact]
	public void Without_the_gems_buying_opens_not_enough_funds_whose_button_opens_the_gem_packs()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnShopClick Ball");
		Game.Command("click UIWindowShop.OnItemClick ball_bomb");
		// IsHC marks a shortage of gems, so the button leads to the HOPack tab rather than the
		// coin packs.
		Assert.True(Game.IsOpen(UIWindowId.NotEnoughFunds) && Game.Window<UIWindowNotEnoughFunds>(UIWindowId.NotEnoughFunds).IsHC);
		Game.Command("click UIWindowNotEnoughFunds.OnGoToShopClick");
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.Shop)));
		Assert.Equal(ItemClass.HOPack, Shop().CurrentItemClass);
		Assert.False(Item("ball_bomb").Owned);
	}

	[Fact]
	public void A_ball_chosen_in_the_shop_or_with_the_menu_arrows_is_saved_and_played_in_the_next_match()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnShopClick Ball");
		Game.Command("click UIWindowShop.OnItemClick ball_fire");
		Assert.True(Game.RunUntil(() => Me().Settings.Ball == "ball_fire"));
		// Picking an owned ball takes effect at once and clears the old selection.
		Game.Command("click UIWindowShop.OnItemClick ball_classic");
		Assert.Equal("ball_classic", Me().Settings.Ball);
		Assert.False(((SelectableItem)Item("ball_fire")).Selected);
		Game.Command("key Escape");
		// The arrow steps to the next owned ball, here from classic back to fire.
		Game.Command("click UIScreenMainMenu.OnSwitchBall true");
		Assert.Equal("ball_fire", Me().Settings.Ball);
		// The choice reaches the account under the "Ball" key.
		Assert.True(Game.RunUntil(() => Account().UserData["Ball"] == "ball_fire"));
		GameManager.instance.PlayWithBot();
		Assert.True(Game.RunUntil(() => GameManager.instance.LocalPlayer.mainBall.BallItem?.ItemId == "ball_fire"));
	}

	[Fact]
	public void A_real_money_pack_fails_unpaid_with_the_purchase_failed_dialog_and_credits_nothing()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnShopClick SCPack");
		Assert.Equal("$0.99", Item("sc_pack_small").PriceString);
		Game.Command("click UIWindowShop.OnItemClick sc_pack_small");
		// TestAnswersPaid is off here, so the store answers that nothing was paid.
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.Confirmation)));
		Assert.Equal("Purchase failed", Game.Window<UIWindowConfirmation>(UIWindowId.Confirmation).TitleText);
		Assert.False(Item("sc_pack_small").IsInTransaction);
		Game.Run(1);
		// Nothing is credited: the balance stays at the starting 500.
		Assert.Equal(500, (int)Me().Inventory.SoftCurrency);
		Assert.Equal(500, Account().VirtualCurrency["SC"]);
	}

	[Fact]
	public void A_paid_pack_is_credited_after_validation_and_a_failed_validation_ends_the_purchase()
	{
		Game.StartInMenu();
		// From here the store answers every purchase as paid.
		StandardPurchasingModule.TestAnswersPaid = true;
		Item("hc_pack_small").Buy();
		Assert.True(Game.RunUntil(() => !Item("hc_pack_small").IsInTransaction));
		Assert.Equal(60, (int)Me().Inventory.HardCurrency);
		Assert.Equal(60, Account().VirtualCurrency["HC"]);
		// The backend drops before the receipt is checked: the purchase fails instead of waiting for ever.
		Item("hc_pack_large").Buy();
		// The backend goes offline after Buy and before the receipt is validated.
		Environment.SetEnvironmentVariable("GAME_BACKEND_OFFLINE", "1");
		// The 5 s limit makes a purchase that hangs fail the test.
		Assert.True(Game.RunUntil(() => !Item("hc_pack_large").IsInTransaction, 5));
		Assert.True(Game.IsOpen(UIWindowId.Confirmation));
		// The platform's own transaction flag is cleared too, or no later purchase could start.
		Assert.False(PurchaseManager.instance.CurrentPlatform.InTransaction);
		Assert.Equal(60, (int)Me().Inventory.HardCurrency);
	}

	[Fact]
	public void After_enough_wins_the_starter_pack_is_offered_with_a_countdown_and_ends_when_bought()
	{
		Game.StartInMenu();
		Assert.Null(SpecialOfferManager.instance.CurrentItem);
		// Three wins qualify for the offer; the menu has to be entered again to check it.
		Me().Statistics.Total_Wins = 3;
		ReenterMenu();
		var offer = UIScreenManager.instance.GetComponentInChildren<SpecialOfferListener>(true);
		Assert.True(offer.IsActive);
		// The offer came while the menu was hidden: its listener was not asked to count down then.
		Assert.DoesNotContain(Account().Events, e => e.EventName == "Error");
		// The countdown starts from 24 hours and some of it has already run.
		Assert.InRange(offer.Timer, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
		Assert.NotEmpty(offer.TimerString);
		Game.Command("click SpecialOfferListener.OnOfferClick");
		Assert.True(Game.IsOpen(UIWindowId.BundleItem));
		StandardPurchasingModule.TestAnswersPaid = true;
		Game.Command("click BundleItem.Buy");
		Assert.True(Game.RunUntil(() => !offer.IsActive));
		Assert.Equal("ball_laser", Me().Settings.Ball);
		Assert.Equal(2500, (int)Me().Inventory.SoftCurrency);
		Assert.Equal(40, (int)Me().Inventory.HardCurrency);
		Game.Command("click UIScreenMainMenu.OnShopClick Ball");
		Assert.Contains(Shop().Items, i => i.ItemId == "ball_laser" && ((SelectableItem)i).Selected);
	}

	[Fact]
	public void A_bundle_of_currencies_only_credits_them_when_bought()
	{
		// This changes the shared catalog so that only the currencies stay in the pack; the
		// finally block puts the ball back for later tests.
		var bundled = PlayFab.StandIn.TitleContent.FindItem(SpecialOfferManager.STARTER_PACK_ID).Bundle.BundledItems;
		bundled.Clear();
		try
		{
			Game.StartInMenu();
			StandardPurchasingModule.TestAnswersPaid = true;
			Item(SpecialOfferManager.STARTER_PACK_ID).Buy();
			Assert.True(Game.RunUntil(() => !Item(SpecialOfferManager.STARTER_PACK_ID).IsInTransaction));
			// The same totals as the full pack: the currencies are credited whether or not an item
			// is bundled.
			Assert.Equal(2500, (int)Me().Inventory.SoftCurrency);
			Assert.Equal(40, (int)Me().Inventory.HardCurrency);
		}
		finally
		{
			bundled.Add("ball_laser");
		}
	}

	[Fact]
	public void The_starter_pack_is_not_offered_once_its_time_is_over_and_closes_when_the_time_runs_out()
	{
		Game.StartInMenu();
		Me().Statistics.Total_Wins = 3;
		var minutes = InitDataOf().StarterPackVisibilityTimeInMinutes;
		// The offer was first shown one minute beyond its visibility window, so it is not offered
		// again.
		Me().Settings.StarterPackShowedTime = DateTime.UtcNow.AddMinutes(-minutes - 1);
		ReenterMenu();
		Assert.Null(SpecialOfferManager.instance.CurrentItem);
		// This leaves 1.5 s of the window; the 1.6 s wall-clock sleep then lets it run out while
		// the menu is showing.
		Me().Settings.StarterPackShowedTime = DateTime.UtcNow.AddMinutes(-minutes).AddSeconds(1.5);
		ReenterMenu();
		Assert.NotNull(SpecialOfferManager.instance.CurrentItem);
		Thread.Sleep(1600);
		Game.Run(0.2f);
		Assert.Null(SpecialOfferManager.instance.CurrentItem);
	}

	[Fact]
	public void Claiming_free_coins_credits_the_reward_and_starts_the_cooldown_that_the_menu_badge_follows()
	{
		Game.StartInMenu();
		var menu = UIScreenManager.instance.GetComponentInChildren<UIScreenMainMenu>(true);
		Assert.True(menu.IsFreeGiftAvailable);
		Game.Command("click UIScreenMainMenu.OnFreeCoinsButtonPress");
		Game.Command("click FreeCurrencyTimerModule.OnClaimClick");
		// The 50-coin reward (500 to 550) shows locally at once; the backend follows.
		Assert.Equal(550, (int)Me().Inventory.SoftCurrency);
		Assert.True(Game.RunUntil(() => Account().VirtualCurrency["SC"] == 550));
		var timer = UIWindowManager.instance.GetComponentInChildren<FreeCurrencyTimerModule>(true);
		Assert.False(timer.IsClaimable);
		// The cooldown is 240 minutes and has only just started.
		Assert.True(Game.RunUntil(() => timer.TimeLeft > TimeSpan.FromMinutes(239) && timer.TimeLeft <= TimeSpan.FromMinutes(240)));
		// This gives the menu badge time to pick up the cooldown.
		Game.Run(1.5f);
		Assert.False(menu.IsFreeGiftAvailable);
	}

	[Fact]
	public void A_second_free_gift_in_the_cooldown_is_refused_by_the_backend_and_taken_back()
	{
		Game.StartInMenu();
		// The first claim has to reach the backend before the second one is sent.
		UserProfileManager.instance.ClaimFreeGift();
		Assert.True(Game.RunUntil(() => Account().VirtualCurrency["SC"] == 550));
		UserProfileManager.instance.ClaimFreeGift();
		// The second claim is credited locally at first (550 to 600), then the backend's refusal
		// takes it back.
		Assert.Equal(600, (int)Me().Inventory.SoftCurrency);
		Assert.True(Game.RunUntil(() => (int)Me().Inventory.SoftCurrency == 550));
		Assert.Equal(550, Account().VirtualCurrency["SC"]);
	}

	[Fact]
	public void A_watched_video_opens_watch_more_videos_which_credits_the_ad_reward()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnFreeCoinsButtonPress");
		Game.Command("click UIWindowFreeCoins.OnWatchAd");
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.WatchMoreVideos)));
		// The ad reward is 25 coins (500 to 525).
		Assert.True(Game.RunUntil(() => Account().VirtualCurrency["SC"] == 525));
		Assert.Equal(525, (int)Me().Inventory.SoftCurrency);
	}

	[Fact]
	public void A_locked_arena_refuses_with_a_float_text_the_fee_is_checked_before_the_search_and_the_chosen_arena_is_current()
	{
		Game.StartInMenu();
		// Page 1 is a locked arena; playing it only shows a float text.
		Game.Command("click ScrollSnapRect.SetPage 1");
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		Assert.Single(UnityEngine.Object.FindObjectsOfType<UIFloatText>());
		Game.Command("click ScrollSnapRect.SetPage 0");
		// 40 coins is below the fee for the first arena, so the search never starts.
		Me().Inventory.SoftCurrency = 40;
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		// A coin shortage, not gems, so the button leads to the SCPack tab.
		Assert.True(Game.IsOpen(UIWindowId.NotEnoughFunds) && !Game.Window<UIWindowNotEnoughFunds>(UIWindowId.NotEnoughFunds).IsHC);
		Game.Command("click UIWindowNotEnoughFunds.OnGoToShopClick");
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.Shop) && Shop().CurrentItemClass == ItemClass.SCPack));
		// The funds dialog and the shop open over the menu without leaving it.
		Assert.Equal(UIScreenId.MainMenu, Game.Screen());
		Me().Inventory.SoftCurrency = 500;
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		// The arena on the current page is made current before the search begins.
		Assert.Equal("rookie", ArenaManager.instance.CurrentArena.Id);
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.SearchingOpponent));
	}

	[Fact]
	public void The_carousels_browse_pages_back_restores_the_choice_and_play_commits_it()
	{
		// Started without the menu shortcut; the half second lets the carousels build.
		Game.Start();
		Game.Run(0.5f);
		var characters = UnityEngine.Object.FindObjectOfType<UI_CharacterShop>();
		Game.Command("click UI_CharacterShop.GetAllSkins");
		Game.Command("click CharacterShopPages.NextScreen");
		Assert.Equal("Ninja", characters.Name);
		// Back restores the skin chosen before browsing.
		Game.Command("click UI_CharacterShop.OnBackClick");
		Assert.Equal("Rookie", characters.Name);
		Game.Command("click CharacterShopPages.SetPage 2");
		// Play commits whatever page is showing.
		Game.Command("click UI_CharacterShop.OnPlayClick");
		Assert.Equal("Wizard", CharacterSkinManager.instance.currentSkin.Name);
		Game.Command("click BallsShopPages.NextScreen");
		Game.Command("click UI_BallsShop.OnPlayClick");
		Assert.Equal("Fire", BallsManager.instance.currentBall.Name);
	}

	// ---- helpers ----

	static UserProfile Me() => UserProfileManager.instance.CurrentUser;
	static UIWindowShop Shop() => Game.Window<UIWindowShop>(UIWindowId.Shop);
	/// <summary>
	/// The dictionary also holds items that no tab lists, such as avatars and packs.
	/// </summary>
	static BaseItem Item(string id) => ShopManager.instance.AllItemsDictionary[id];
	static PlayFab.StandIn.Account Account() => PlayFab.StandIn.Backend.GetAccount(PlayFab.StandIn.Backend.SessionPlayFabId);
	static Core.InitData.GameConfig InitDataOf() => Core.InitData.InitDataManager.instance.initData.GameConfig;

	/// <summary>Back to the main menu state through the search and its cancel.</summary>
	static void ReenterMenu()
	{
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.SearchingOpponent));
		Game.Command("click UIScreenSearchingOpponent.OnCancelClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu && GameStateManager.Current.Type == GameStateType.MainMenu));
		// The extra 0.2 s lets the menu's entry handlers run after the state turns to MainMenu.
		Game.Run(0.2f);
	}
}
