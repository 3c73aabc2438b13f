using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Items;
using Assets.Scripts.User;
using Core.InitData;
using Foundation;
using PlayFab.ClientModels;
using Xunit;

/// <summary>The player's profile, title data, catalog and texts that the start loads, and their rules.</summary>
public class ProfileTests
{
	private static UserProfile User { get { return UserProfileManager.instance.CurrentUser; } }
	private static InitData Title { get { return InitDataManager.instance.initData; } }

	[Fact]
	public void Settings_start_at_their_defaults_notify_converted_values_and_come_back_from_the_backend_while_data_stays_local()
	{
		Game.StartInMenu();
		var settings = User.Settings;
		Assert.Equal("fb_avatar", settings.Avatar);
		Assert.Equal("ball_classic", settings.Ball);
		Assert.True(settings.Sound && settings.MyStatus && settings.FriendStatus && !settings.IsRateUsUsed);
		// 1970 is the Unix epoch, the default for a time that was never set.
		Assert.Equal(1970, settings.RateUsShowTime.Year);
		Assert.Equal(LocalizationService.Instance.Language.Abbreviation, settings.Language);
		Assert.Equal(0, User.Statistics.Total_Wins);

		var seen = new Dictionary<string, object>();
		settings.OnBindingUpdate += message => seen[message.Name] = message.Value;
		User.Data.OnBindingUpdate += message => seen[message.Name] = message.Value;
		// A fixed UTC time, so the value from the backend compares exactly.
		var shown = new DateTime(2026, 5, 4, 3, 2, 1, DateTimeKind.Utc);
		settings.Sound = false;
		settings.FBShownCount++;
		settings.StarterPackShowedTime = shown;
		User.Data.Level = 5;
		Assert.Equal(false, seen["Sound"]);
		Assert.Equal(1, seen["FBShownCount"]);
		Assert.Equal(shown, seen["StarterPackShowedTime"]);
		Assert.Equal(5, seen["Level"]);
		Assert.False(SoundManager.instance.SoundEnabled);

		// The second lets the changed settings reach the backend before the restart.
		Game.Run(1);
		Game.Start(newDevice: false, newBackend: false);
		Assert.True(Game.RunUntil(() => GameManager.instance.IsInitialized));
		Assert.False(User.Settings.Sound);
		Assert.Equal(1, User.Settings.FBShownCount);
		Assert.Equal(shown, User.Settings.StarterPackShowedTime);
		// Settings come back after the restart, but the level set above does not.
		Assert.Equal(1, User.Data.Level);
		Assert.True((DateTime.UtcNow - User.Statistics.Last_Login).TotalMinutes < 5);
	}

	[Fact]
	public void Experience_raises_the_level_past_every_threshold_reached_and_stops_at_the_last_level()
	{
		Game.StartInMenu();
		var data = User.Data;
		var raised = new List<int>();
		data.onPlayerLevelChanged += raised.Add;
		// PlayerLevel[i] holds the threshold of level i + 1, so one point short keeps level 1.
		data.SimulateAddExperience(Title.PlayerLevel[1].Experience - 1);
		Assert.Equal(1, data.Level);
		data.SimulateAddExperience(1);
		Assert.Equal(2, data.Level);
		// Crossing from level 2's threshold to level 4's raises the event once for each level
		// passed.
		data.SimulateAddExperience(Title.PlayerLevel[3].Experience - Title.PlayerLevel[1].Experience);
		Assert.Equal(new[] { 2, 3, 4 }, raised);
		// Far more than the last threshold still stops at the last level.
		data.SimulateAddExperience(1000000);
		Assert.Equal(Title.PlayerLevel.Count, data.Level);
	}

	[Fact]
	public void The_daily_gift_is_claimable_once_per_cooldown_and_the_backend_keeps_the_claim()
	{
		Game.StartInMenu();
		var data = User.Data;
		int coins = User.Inventory.SoftCurrency;
		Assert.True(data.CanClaimDailyGift());
		UserProfileManager.instance.ClaimDailyGift();
		Assert.Equal(coins + Title.PlayerLevel[0].DailyGiftSCReward, (int)User.Inventory.SoftCurrency);
		Assert.False(data.CanClaimDailyGift());
		int cooldown = Title.GameConfig.DailyGiftCooldown;
		// One minute past the cooldown can be claimed; one minute short cannot.
		data.DailyGiftClaimedTime = DateTime.UtcNow.AddMinutes(-cooldown - 1);
		Assert.True(data.CanClaimDailyGift());
		data.DailyGiftClaimedTime = DateTime.UtcNow.AddMinutes(-cooldown + 1);
		Assert.False(data.CanClaimDailyGift());

		Game.Run(1);
		Game.Start(newDevice: false, newBackend: false);
		Assert.True(Game.RunUntil(() => GameManager.instance.IsInitialized));
		Assert.False(User.Data.CanClaimDailyGift());
		Assert.Equal(coins + Title.PlayerLevel[0].DailyGiftSCReward, (int)User.Inventory.SoftCurrency);
	}

	[Fact]
	public void The_catalog_makes_each_item_class_its_own_item_type_with_its_first_store_price_and_drops_unknown_classes()
	{
		Game.Start();
		Assert.True(Game.RunUntil(() => GameManager.instance.IsInitialized));
		var items = ShopManager.instance.AllItems;
		Assert.All(items.Where(i => i.ItemClass == ItemClass.Ball), i => Assert.IsType<BallItem>(i));
		Assert.All(items.Where(i => i.ItemClass == ItemClass.Avatar), i => Assert.IsType<SelectableItem>(i));
		Assert.All(items.Where(i => i.ItemClass == ItemClass.SCPack || i.ItemClass == ItemClass.HOPack), i => Assert.IsType<CurrencyPack>(i));
		Assert.IsType<BundleItem>(ShopManager.instance.AllItemsDictionary[SpecialOfferManager.STARTER_PACK_ID]);
		var fire = ShopManager.instance.AllItemsDictionary["ball_fire"];
		Assert.Equal("SC", fire.Currency);
		Assert.Equal(500, (int)fire.Price);
		Assert.Equal("NA", ShopManager.instance.AllItemsDictionary["ball_laser"].Currency);
		Assert.True(ShopManager.instance.AllItemsDictionary["ball_classic"].Owned);
		Assert.False(fire.Owned);

		// The factory method is not public, so it is reached by reflection.
		var create = typeof(BaseItem.ItemFactory).GetMethod("CreateItem", BindingFlags.Static | BindingFlags.NonPublic);
		// A known class with no item type of its own becomes a plain BaseItem; an unknown class
		// gives null.
		Assert.IsType<BaseItem>(create.Invoke(null, new object[] { new CatalogItem { ItemId = "wave", ItemClass = "Emote" } }));
		Assert.Null(create.Invoke(null, new object[] { new CatalogItem { ItemId = "x", ItemClass = "Hat" } }));
	}

	[Fact]
	public void Practice_vs_bot_starts_without_cached_data_both_offline_on_a_first_run_and_from_the_outdated_build_dialog()
	{
		// Cleared in finally, so later tests are never left offline.
		Environment.SetEnvironmentVariable("GAME_BACKEND_OFFLINE", "1");
		try
		{
			Game.Start();
			Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.Confirmation)));
			Game.Command("click UIWindowConfirmation.OnCancelClick");
			Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.InGame && !GameManager.instance.Pvp));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_BACKEND_OFFLINE", null);
		}

		Game.Start();
		BuildInfo.instance.ReleaseVersion = "0.0.1";
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.Confirmation) && Game.Window<UIWindowConfirmation>(UIWindowId.Confirmation).IsLocked));
		Game.Command("click UIWindowConfirmation.OnCancelClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.InGame && !GameManager.instance.Pvp));
	}

	[Fact]
	public void Each_language_has_its_texts_and_a_switch_renames_the_loaded_items()
	{
		Game.Start();
		Assert.True(Game.RunUntil(() => GameManager.instance.IsInitialized));
		var ball = ShopManager.instance.AllItemsDictionary["ball_classic"];
		var texts = LocalizationService.Instance;
		try
		{
			var names = new List<string>();
			foreach (var language in new[] { "en", "pl", "pt" })
			{
				texts.SetLanguage(language);
				Assert.Equal(language, texts.Language.Abbreviation);
				Assert.NotEqual("Text.CantConnect", texts.Get("Text.CantConnect"));
				Assert.Equal(texts.Get("Item.Ball.ball_classic.Name"), ball.DisplayName);
				names.Add(ball.DisplayName);
				names.Add(texts.Get("Text.Cancel"));
			}
			// Three languages with two texts each, and all six must differ.
			Assert.Equal(6, names.Distinct().Count());
		}
		finally
		{
			texts.SetLanguage("en");
		}
	}
}
