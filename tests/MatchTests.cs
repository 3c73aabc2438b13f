using Xunit;

/// <summary>A match against the bot, from the main menu to the result.</summary>
public class MatchTests
{
	[Fact]
	public void A_match_against_the_bot_takes_turns_shoots_and_ends_with_the_result_message()
	{
		Game.StartInMenu();
		GameManager.instance.PlayWithBot();
		Assert.True(Game.RunUntil(() => GameManager.instance.gameState == GameManager.GameState.game && Game.Screen() == UIScreenId.InGame));
		Assert.True(Game.RunUntil(() => GameManager.instance.currentPlayer == GameManager.instance.LocalPlayer && GameManager.instance.LocalPlayer.shootHandler.Status == ShootState.canShoot, 60));
		Game.Command("drag 540 700 500 300 30");
		Assert.NotEqual(ShootState.canShoot, GameManager.instance.LocalPlayer.shootHandler.Status);
		// The volley comes back and the turn goes to the bot, which aims and shoots in its turn.
		Assert.True(Game.RunUntil(() => GameManager.instance.currentPlayer == GameManager.instance.LocalPlayer.Enemy, 60));
		Assert.True(Game.RunUntil(() => GameManager.instance.LocalPlayer.Enemy.shootHandler.Status == ShootState.shooted, 20));
		// A brick reaching the local base line ends the match as the game-over bound does.
		GameManager.instance.GameOver(GameManager.instance.LocalPlayer.Type, GameResultType.Loser);
		Assert.Equal(GameManager.GameState.gameover, GameManager.instance.gameState);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResultMessage), 10));
	}
}
