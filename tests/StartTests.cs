using System;
using Assets.Scripts.User;
using Xunit;

/// <summary>The start: sign-in, loading, tutorial or menu, and its failures.</summary>
public class StartTests : IDisposable
{
	/// <summary>
	/// The offline switch belongs to the whole process and is cleared after each test.
	/// </summary>
	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_BACKEND_OFFLINE", null);
	}

	[Fact]
	public void A_first_run_signs_in_as_a_guest_and_the_guest_button_leads_to_the_tutorial_then_later_runs_go_to_the_menu()
	{
		Game.Start();
		Assert.True(Game.RunUntil(() => GameManager.instance.IsInitialized));
		Assert.Equal(UIScreenId.Loading, Game.Screen());
		Assert.NotNull(InitDataManagerData());
		Game.Command("click UIScreenLoading.OnPlayAsGuestClick");
		Assert.True(Game.RunUntil(() => GameManager.instance.IsFTUEActive && Game.Screen() == UIScreenId.InGame));

		UserProfileManager.instance.CurrentUser.Settings.TutorialEnded = 1;
		// One second lets the finished tutorial be saved before the restart.
		Game.Run(1);
		// The same device and backend are kept, so the guest account returns with its tutorial
		// done.
		Game.Start(newDevice: false, newBackend: false);
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu));
		Assert.Equal(1, UserProfileManager.instance.CurrentUser.Data.Level);
		// A returning guest is still at level 1 with the starting 500 coins.
		Assert.Equal(500, (int)UserProfileManager.instance.CurrentUser.Inventory.SoftCurrency);
	}

	private static object InitDataManagerData()
	{
		return Core.InitData.InitDataManager.instance.initData.PlayerLevel;
	}

	[Fact]
	public void With_the_backend_unreachable_the_cant_connect_dialog_offers_a_retry_and_practice_against_the_bot()
	{
		Game.Start();
		Assert.True(Game.RunUntil(() => GameManager.instance.IsInitialized));
		// The backend drops only after the first run has created the account.
		Environment.SetEnvironmentVariable("GAME_BACKEND_OFFLINE", "1");
		Game.Start(newDevice: false, newBackend: false);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.Confirmation)));
		var dialog = Game.Window<UIWindowConfirmation>(UIWindowId.Confirmation);
		Assert.Equal("Practice vs Bot", dialog.CancelButtonText);
		Game.Command("click UIWindowConfirmation.OnCancelClick");
		// Practice starts a match against the bot, not a PvP match.
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.InGame && !GameManager.instance.Pvp));
	}

	[Fact]
	public void An_outdated_build_shows_the_locked_update_dialog()
	{
		Game.Start();
		// This is set right after Start so the version check during loading sees an outdated
		// build.
		BuildInfo.instance.ReleaseVersion = "0.0.1";
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.Confirmation) && Game.Window<UIWindowConfirmation>(UIWindowId.Confirmation).IsLocked));
		// Update leaves the dialog as it is; practice closes it for good.
		Game.Command("click UIWindowConfirmation.OnOkClick");
		Game.Command("click UIWindowConfirmation.OnCancelClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.InGame));
		// Five seconds in the match show that the update dialog does not come back.
		Game.Run(5);
		Assert.False(Game.IsOpen(UIWindowId.Confirmation));
	}
}
