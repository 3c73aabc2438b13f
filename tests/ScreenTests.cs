using Xunit;

/// <summary>Screens and windows through the scene as the start builds it.</summary>
public class ScreenTests
{
	[Fact]
	public void The_back_button_on_the_menu_opens_the_quit_confirmation_and_closes_the_top_window_first()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnSettingsClick");
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.Settings), 5));
		Game.Command("key Escape");
		Assert.True(Game.RunUntil(() => !Game.IsOpen(UIWindowId.Settings), 5));
		Game.Command("key Escape");
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.Confirmation), 5));
	}
}
