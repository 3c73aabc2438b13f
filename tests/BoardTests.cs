using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Board.Ball;
using Assets.Scripts.GameModels;
using Assets.Scripts.Managers;
using UnityEngine;
using Xunit;

/// <summary>The match on the board: the tutorial, a bot match, aiming, ball flight, rows, turns and results.</summary>
public class BoardTests
{
	/// <summary>
	/// Read on every access, so after each Game.Start these follow the current GameManager
	/// instance, not one captured earlier.
	/// </summary>
	static GameManager GM => GameManager.instance;
	static PlayerController Me => GM.LocalPlayer;
	/// <summary>
	/// The bot is whatever the local player's Enemy is, so this needs a match to be set up.
	/// </summary>
	static PlayerController Bot => GM.LocalPlayer.Enemy;

	[Fact]
	public void The_tutorial_guides_a_shot_and_an_enemy_brick_hit_then_is_passed_and_a_search_starts()
	{
		Game.Start();
		Assert.True(Game.RunUntil(() => GM.IsInitialized));
		Game.Command("click UIScreenLoading.OnPlayAsGuestClick");
		Assert.True(Game.RunUntil(() => GM.GameLogic is TutorialGameLogic && MyTurn()));
		Game.Command("drag 540 700 540 300 30");
		Assert.True(Game.RunUntil(() => GM.GameLogic.CurrentWave == 2 && MyTurn(), 60));
		// Wave 2: the local player must hit the bot's remaining brick (left of centre); a miss replays the turn.
		for (int i = 0; i < 3 && !Game.IsOpen(UIWindowId.Confirmation); i++)
		{
			// This drag ends 120 px right of where it starts, unlike the straight wave 1 drag, to
			// aim at that brick.
			Game.Command("drag 540 700 660 300 30");
			Game.RunUntil(() => Game.IsOpen(UIWindowId.Confirmation) || MyTurn(), 60);
		}
		Assert.True(Game.IsOpen(UIWindowId.Confirmation));
		Game.Command("click UIWindowConfirmation.OnOkClick");
		// Checked straight after the click, with no run in between, so the click itself must set
		// the flag.
		Assert.True(TutorialGameLogic.HasPassed);
		Assert.Equal(UIScreenId.SearchingOpponent, Game.Screen());
	}

	[Fact]
	public void The_settings_window_replays_the_tutorial()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnSettingsClick");
		Game.Command("click UIWindowSettings.OnTutorialReplayClick");
		Assert.True(Game.RunUntil(() => GM.GameLogic is TutorialGameLogic && Game.Screen() == UIScreenId.InGame));
	}

	[Fact]
	public void The_bot_replays_a_recorded_drag_to_shoot_and_thanks_for_a_well_played()
	{
		Game.StartInMenu();
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		Assert.True(Game.RunUntil(() => GM.gameState == GameManager.GameState.game && Game.Screen() == UIScreenId.InGame, 40));
		// botDragged can only turn true and aimedWithItsRow can only turn false, so one drag or
		// one bad aim is enough to decide.
		bool botDragged = false, aimedWithItsRow = true;
		Bot.dragHandler.onDragingChange += on => botDragged |= on;
		// The bot aims once its turn's row is on the board: its first aim never sees an empty one.
		Application.LogCallback aim = (text, stack, type) => { if (text.StartsWith("[AutoShooter]")) aimedWithItsRow &= Bot.rowsManager.GetObjectCount<RowObject>() > 0; };
		// Subscribed before the bot's turn starts, so its first aim log is not missed.
		Application.logMessageReceived += aim;
		Assert.True(Game.RunUntil(() => MyTurn() || Bot.HasTurn));
		// Who starts is drawn; if it is the local player, a shot hands the turn to the bot.
		if (MyTurn())
			Game.Command("drag 540 700 540 300 30");
		Assert.True(Game.RunUntil(() => botDragged, 60));
		Assert.True(Game.RunUntil(() => Bot.shootHandler.Status == ShootState.shooted, 20));
		// The Unity log event is static, so the handler is removed before it can outlive the test.
		Application.logMessageReceived -= aim;
		Assert.True(aimedWithItsRow);
		// "Well played!" is answered with "Thanks!" at random (40%): send it until the bot answers.
		for (int i = 0; i < 15 && Bot.Info.Emotikon != "Thanks!"; i++)
		{
			Game.Command("click UIScreenInGame.OnShowEmoticonPanelClick");
			Game.Command("click EmoticonButton[2].OnClick");
			Game.RunUntil(() => Bot.Info.Emotikon == "Thanks!", 8);
		}
		Assert.Equal("Thanks!", Bot.Info.Emotikon);
	}

	[Fact]
	public void A_short_drag_or_one_pulled_forward_does_not_shoot_a_pull_back_does()
	{
		BoardReady();
		// A 40 px pull, 700 to 660, is too short to shoot.
		Game.Command("drag 540 700 540 660 10");
		// This one goes 400 px the other way, forward, and must not shoot either.
		Game.Command("drag 540 700 540 1100 10");
		Assert.Equal(ShootState.canShoot, Me.shootHandler.Status);
		// A 300 px pull back fires, so the status leaves canShoot.
		Game.Command("drag 540 700 540 400 10");
		Assert.NotEqual(ShootState.canShoot, Me.shootHandler.Status);
	}

	[Fact]
	public void The_shooters_brick_loses_a_point_and_breaks_the_opponents_gains_one_up_to_its_max()
	{
		BoardReady();
		Put(Me, 0, Brick(4, 2, 4));
		var own = Me.rowsManager.GetObjectsOfType<Brick>().Single();
		Land(Fly(Vector3.up));
		// One hit: life 2 becomes 1.
		Assert.Equal(1, own.Life);
		Land(Fly(Vector3.up));
		// Unity's == reports a destroyed object as null, so this proves the brick broke at life 0.
		Assert.True(own == null);
		Put(Bot, 0, Brick(4, 3, 4));
		var enemy = Bot.rowsManager.GetObjectsOfType<Brick>().Single();
		Land(Fly(Vector3.up));
		Land(Fly(Vector3.up));
		// Life 3 rises to 4 on the first hit and stays at the max of 4 on the second.
		Assert.Equal(4, enemy.Life);
		Assert.Equal(4, Me.Score);
	}

	[Fact]
	public void Bonuses_add_a_ball_a_coin_kill_the_ball_and_turn_it()
	{
		BoardReady();
		// Read before the shots, so only the change each bonus makes is checked.
		int ammos = Me.shootHandler.ammos, coins = ScoreHandler.instance.specialPoints;
		Put(Me, 0, Obj(ObjectType.PlusBonus, 4));
		Land(Fly(Vector3.up));
		Assert.Equal(ammos + 1, Me.shootHandler.ammos);
		Assert.Empty(Me.rowsManager.GetObjectsOfType<PlusBonus>());
		Put(Me, 0, Obj(ObjectType.Coin, 4));
		Land(Fly(Vector3.up));
		Assert.Equal(coins + 1, ScoreHandler.instance.specialPoints);
		// The skull kills the ball where it is; it stays until the end of the turn.
		Put(Me, 0, Obj(ObjectType.Skull, 4));
		var ball = Fly(Vector3.up);
		Land(ball);
		Assert.Contains(Me.rowsManager.GetObjectsOfType<Skull>().Single(), GM.GameLogic.ToBeDestroyedAtEndOfTurn);
		// Removes the skull that is waiting for the end of the turn, so it cannot stop the next
		// ball.
		Clear();
		// A fixed seed makes the bounce bonus turn the ball the same way on every run.
		RowsGenerator.InitRandomWithSeed(1);
		Put(Me, 0, Obj(ObjectType.BounceBonus, 4));
		var bounce = Me.rowsManager.GetObjectsOfType<BounceBonus>().Single();
		ball = Fly(Vector3.up);
		Assert.True(Game.RunUntil(() => ball.transform.position.y > 0.1f, 10));
		// Compared to two decimal places: the ball has moved sideways from the bonus's x, so it
		// was turned.
		Assert.NotEqual(0f, ball.transform.position.x - bounce.transform.position.x, 2);
		Assert.Contains(bounce, GM.GameLogic.ToBeDestroyedAtEndOfTurn);
	}

	[Fact]
	public void Line_bonuses_hit_their_row_or_column_and_a_bomb_halves_own_bricks_and_refills_enemy_ones()
	{
		BoardReady();
		// Bonus in slot 4 and bricks with life 3 in slots 0 and 8, all in row 0.
		Put(Me, 0, Obj(ObjectType.HorizontalBonus, 4), Brick(0, 3, 6), Brick(8, 3, 6));
		// The ball passes through the bonus on its way up and again on its way back.
		Land(Fly(Vector3.up));
		// Two passes through the bonus take one point from each brick per pass: 3 becomes 1.
		Assert.All(Me.rowsManager.GetObjectsOfType<Brick>(), b => Assert.Equal(1, b.Life));
		Clear();
		Put(Me, 0, Obj(ObjectType.VerticalBonus, 4));
		Put(Bot, 2, Brick(4, 3, 6), Brick(5, 3, 6));
		// Two passes through the bonus and one direct hit strengthen the enemy brick in its column.
		Land(Fly(Vector3.up));
		// Ordered by slot: the slot 4 brick goes 3 to 6 (two passes and one hit), and the slot 5
		// brick stays at 3.
		Assert.Equal(new[] { 6, 3 }, Bot.rowsManager.GetObjectsOfType<Brick>().OrderBy(b => b.position).Select(b => b.Life));
		Clear();
		// Bricks in slots 2 and 3, both life 7 and max 8, around the bomb in slot 4.
		Put(Me, 0, Obj(ObjectType.Bomb, 4), Brick(3, 7, 8), Brick(2, 7, 8));
		Put(Bot, 1, Brick(4, 2, 8));
		Land(Fly(Vector3.up));
		// Slot 2 keeps 7; slot 3 is halved and rounded down, 7 to 3.
		Assert.Equal(new[] { 7, 3 }, Me.rowsManager.GetObjectsOfType<Brick>().OrderBy(b => b.position).Select(b => b.Life));
		// The enemy brick goes from life 2 up to its max of 8.
		Assert.Equal(8, Bot.rowsManager.GetObjectsOfType<Brick>().Single().Life);
	}

	[Fact]
	public void A_ball_bounces_off_walls_and_bricks_and_the_first_one_back_moves_the_shooting_point()
	{
		BoardReady();
		var start = Me.pointer.position;
		var dir = new Vector3(-1f, 1f, 0f).normalized;
		// BallPhysics works out the next hit from a position and direction without moving any
		// ball.
		var wall = new BallPhysics(start, dir, Me.mainBall.ball.RadiusForCollisions).GetNextHitInfo();
		Assert.IsType<Assets.Scripts.Board.GameBound>(wall.targetElement);
		// A side wall flips only the x part of the direction.
		Assert.Equal(new Vector2(-dir.x, dir.y), wall.nextDirection);
		Put(Me, 0, Brick(4, 5, 10));
		var brick = new BallPhysics(start, Vector3.up, Me.mainBall.ball.RadiusForCollisions).GetNextHitInfo();
		Assert.IsType<Brick>(brick.targetElement);
		// A head-on brick hit sends the ball straight back.
		Assert.Equal(Vector2.down, brick.nextDirection);
		Land(Fly(dir));
		// To one decimal place, x must change; y stays on the shooting line to three.
		Assert.NotEqual(start.x, Me.pointer.position.x, 1);
		Assert.Equal(start.y, Me.pointer.position.y, 3);
	}

	[Fact]
	public void Rows_come_from_the_arena_weights_and_the_same_seed_gives_the_same_rows()
	{
		BoardReady();
		var arena = ArenaManager.instance.CurrentArena;
		// Weights 1, 1 and 0: coins and skulls can appear, and a bomb never does.
		RowsGenerator.AssignRandomWeights(new List<RandomizerWeightExtended>
		{
			new RandomizerWeightExtended { Weight = 1, BoardElements = new[] { ObjectType.Coin } },
			new RandomizerWeightExtended { Weight = 1, BoardElements = new[] { ObjectType.Skull } },
			new RandomizerWeightExtended { Weight = 0, BoardElements = new[] { ObjectType.Bomb } },
		}, arena);
		RowModel Row(int seed)
		{
			// Reseeded on every call, so equal seeds must give equal rows.
			RowsGenerator.InitRandomWithSeed(seed);
			return Me.rowsManager.Generator.GenerateRow(GM.GameLogic).Model;
		}
		var first = Row(7);
		// Exactly one coin and one skull, and no bomb.
		Assert.Equal(new[] { ObjectType.Coin, ObjectType.Skull }, first.objects.Select(o => o.Type).OrderBy(t => t));
		Assert.True(first.Equals(Row(7)));
		// Seeds 8 to 27: at least one of them must give a different row.
		Assert.Contains(Enumerable.Range(8, 20), seed => !Row(seed).Equals(first));
	}

	[Fact]
	public void A_brick_at_the_alert_line_raises_danger_and_one_at_the_base_line_loses_the_match()
	{
		BoardReady();
		// Life 9 of max 9, five rows up; it only moves by scrolling.
		Put(Me, 5, Brick(4, 9, 9));
		// Up to three scrolls to reach the alert line.
		for (int i = 0; i < 3 && !Me.IsAlerted; i++)
			Scroll(Me);
		Assert.True(Me.IsAlerted);
		// Being alerted alone does not end the match.
		Assert.Equal(GameManager.GameState.game, GM.gameState);
		for (int i = 0; i < 3 && GM.gameState == GameManager.GameState.game; i++)
			Scroll(Me);
		Assert.Equal(GameManager.GameState.gameover, GM.gameState);
		Assert.False(Me.Info.IsWinner);
	}

	[Fact]
	public void A_player_who_lets_the_turn_time_out_gets_the_forgot_to_shoot_bubble()
	{
		Game.StartInMenu();
		// Set before the match starts, so a 1.5 s turn runs out quickly.
		GM.timeForTurn = 1.5f;
		GM.PlayWithBot();
		Assert.True(Game.RunUntil(() => MyTurn(), 60));
		var screen = UIScreenManager.instance.GetScreen<UIScreenInGame>(UIScreenId.InGame);
		// Real seconds: the turn timer reads the wall clock.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// Capped at 5 s of wall time, more than three turn lengths.
		while (GM.currentPlayer == Me && clock.Elapsed.TotalSeconds < 5)
			Game.Run(0.1f);
		Assert.Equal(Bot, GM.currentPlayer);
		// Still canShoot: the turn passed without any shot.
		Assert.Equal(ShootState.canShoot, Me.shootHandler.Status);
		Assert.Equal("Time's up!", screen.MissedTurnBubbleText);
	}

	[Fact]
	public void A_win_raises_the_level_credits_the_prize_on_the_backend_and_the_bot_declines_a_rematch()
	{
		Game.StartInMenu();
		UserProfileManager.instance.CurrentUser.Data.Experience = 90;
		Game.Command("click UIScreenMainMenu.OnPlayClick");
		Assert.True(Game.RunUntil(() => GM.gameState == GameManager.GameState.game, 40));
		string id = UserProfileManager.instance.CurrentUser.PlayFabId;
		// Read before the win, so only the prize of 100 is compared.
		int coins = PlayFab.StandIn.Backend.GetAccount(id).VirtualCurrency["SC"];
		// The bot's side is the one ended here, so the local player is the winner.
		GM.GameOver(Bot.Type, 0);
		Assert.True(Me.Info.IsWinner);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResultMessage)));
		Game.Command("click UIWindowGameResultMessage.OnCloseButtonClick");
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.LevelUp)));
		Assert.Equal(2, UserProfileManager.instance.CurrentUser.Data.Level);
		Game.Command("click UIWindowLevelUp.OnCloseButtonClick");
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResult)));
		Assert.Equal(coins + 100, PlayFab.StandIn.Backend.GetAccount(id).VirtualCurrency["SC"]);
		Game.Command("click UIWindowGameResult.OnRematchButtonClick");
		Assert.True(Game.RunUntil(() => Bot.Info.Rematch == BattleBreakGameClient.Rematch.No, 3));
		Game.Command("click UIWindowGameResult.OnBackButtonClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu));
	}

	[Fact]
	public void A_result_window_left_with_back_leaves_no_answer_of_the_bot_for_the_next_match()
	{
		Game.StartInMenu();
		GM.PlayWithBot();
		Assert.True(Game.RunUntil(() => GM.gameState == GameManager.GameState.game, 40));
		LoseAndGoBackFromTheResult();
		// The local player asks the next opponent for a rematch.
		Me.Info.Rematch = BattleBreakGameClient.Rematch.Yes;
		// Gives the bot 1.5 s to answer the new request.
		Game.Run(1.5f);
		// A No left over from the last match must not be reused.
		Assert.NotEqual(BattleBreakGameClient.Rematch.No, Bot.Info.Rematch);
	}

	[Fact]
	public void A_match_is_recorded_and_the_console_replays_its_shots()
	{
		Game.StartInMenu();
		var shots = new List<string>();
		System.Action<float, PlayerType> record = (angle, type) => shots.Add(type + " " + angle.ToString("0.00"));
		// Subscribed on both sides before the match, so the first shot of each is recorded.
		GM.BottomPlayer.shootHandler.onMadeShoot += record;
		GM.TopPlayer.shootHandler.onMadeShoot += record;
		GM.PlayWithBot();
		Assert.True(Game.RunUntil(() => MyTurn(), 60));
		Game.Command("drag 540 700 500 300 30");
		// Two shots: the local one and the bot's answer.
		Assert.True(Game.RunUntil(() => shots.Count == 2, 60));
		// Copied, since the same list is cleared and refilled by the replay.
		var recorded = shots.ToList();
		LoseAndGoBackFromTheResult();
		Assert.Equal("Replay not found", DebugConsole.Execute("replay nosuchname"));
		shots.Clear();
		// The replay draws its first turn anew; a side without a recorded shot waits out its turn (wall clock).
		GM.timeForTurn = 2;
		Assert.Equal("Starting replay", DebugConsole.Execute("replay"));
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (shots.Count < 2 && clock.Elapsed.TotalSeconds < 10)
			Game.Run(0.1f);
		Assert.Equal(recorded, shots);
	}

	[Fact]
	public void Leaving_from_the_in_game_menu_after_the_confirmation_ends_the_match()
	{
		BoardReady();
		Game.Command("click UIScreenInGame.OnShowInGameDropDownPanelClick");
		Game.Command("click InGameDropDownPanel.OnExitButtonClick");
		Assert.Equal(GameManager.GameState.game, GM.gameState);
		// While the confirmation is open the match goes on and drag input is off.
		Assert.False(DragHandler.InputEnabled);
		Game.Command("click UIWindowConfirmation.OnOkClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu && !Game.IsOpen(UIWindowId.Confirmation)));
		Assert.NotEqual(GameManager.GameState.game, GM.gameState);
		// Input must come back within 2 s of leaving.
		Assert.True(Game.RunUntil(() => DragHandler.InputEnabled, 2));
	}

	[Fact]
	public void Coming_back_after_more_than_40_seconds_away_loses_the_match()
	{
		BoardReady();
		Game.Command("pause");
		// 30 s away is within the 40 s limit.
		EngineLoop.SkipRealtime(30);
		Game.Command("resume");
		Assert.False(Game.IsOpen(UIWindowId.GameResultMessage));
		Game.Command("pause");
		// 41 s is past it.
		EngineLoop.SkipRealtime(41);
		Game.Command("resume");
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResultMessage), 2));
		Assert.False(Game.Window<UIWindowGameResultMessage>(UIWindowId.GameResultMessage).HasWon);
		Game.Command("click UIWindowGameResultMessage.OnCloseButtonClick");
		Assert.True(Game.RunUntil(() => Game.Screen() == UIScreenId.MainMenu));
	}

	[Fact]
	public void A_ball_past_its_life_in_the_unlimited_life_mode_keeps_the_least_alpha()
	{
		BoardReady();
		GM.mode = GameModes.UnlimitedBallsLife;
		var ball = Fly(new Vector3(-1f, 1f, 0f).normalized);
		// Life 1, so the ball runs out of life early in its flight.
		ball.Life = 1;
		var sprite = ball.GetComponentInChildren<SpriteRenderer>();
		float least = 1;
		// Samples the alpha on each step until the ball is gone, keeping the lowest value.
		Assert.True(Game.RunUntil(() => { if (ball != null) least = Mathf.Min(least, sprite.color.a); return ball == null; }, 30));
		// The lowest alpha is 0.1, to three decimal places.
		Assert.Equal(0.1f, least, 3);
	}

	[Fact]
	public void Three_taps_without_aiming_show_the_hint_and_the_next_tap_hides_it()
	{
		BoardReady();
		var hint = UIScreenManager.instance.GetScreen<UIScreenInGame>(UIScreenId.InGame).Tutorial;
		for (int i = 0; i < 3; i++)
		{
			// A press and release at the same point: a tap with no aiming.
			Game.Command("press 540 700");
			Game.Command("release 540 700");
		}
		Assert.True(hint.IsVisible);
		// A tap far from the aiming area still hides the hint.
		Game.Command("press 100 1800");
		Game.Command("release 100 1800");
		Assert.False(hint.IsVisible);
	}

	// ---- helpers ----

	static bool MyTurn()
	{
		// All four must hold: a running match, the local player's turn, an enabled shoot handler,
		// and no shot made yet.
		return GM.gameState == GameManager.GameState.game && GM.currentPlayer == Me && Me.shootHandler.enabled && Me.shootHandler.Status == ShootState.canShoot;
	}

	/// <summary>The match is lost; the result message and the result window are passed with Back.</summary>
	static void LoseAndGoBackFromTheResult()
	{
		// The local player is passed as the loser.
		GM.GameOver(Me.Type, GameResultType.Loser);
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResultMessage)));
		Game.Command("click UIWindowGameResultMessage.OnCloseButtonClick");
		Assert.True(Game.RunUntil(() => Game.IsOpen(UIWindowId.GameResult)));
		Game.Command("click UIWindowGameResult.OnBackButtonClick");
	}

	/// <summary>
	/// Time is always 0, so a turn timer using it never runs out.
	/// </summary>
	private class Stopped : ITimeProvider
	{
		public float CurrentTime { get { return 0; } }
	}

	/// <summary>A bot match on the local player's turn, its clock stopped and both boards empty.</summary>
	static void BoardReady()
	{
		Game.StartInMenu();
		GM.PlayWithBot();
		Assert.True(Game.RunUntil(() => MyTurn(), 60));
		Game.Run(0.25f);
		// The provider is swapped first and the turn restarted afterwards, so the timer starts
		// from the stopped clock.
		GM.GameLogic.Timer.TimeProvider = new Stopped();
		GM.GameLogic.Timer.StartTurn();
		// Cleared last, so rows made when the turn started are removed too.
		Clear();
	}

	static void Clear()
	{
		Me.rowsManager.Reset();
		Bot.rowsManager.Reset();
		// Unity destroys objects at the end of a frame; the short run lets the reset take effect.
		Game.Run(0.05f);
	}

	static void Put(PlayerController side, int position, params RowObjectModel[] objects)
	{
		// global:: names the Row type of the global namespace.
		global::Row.CreateRow(side.rowsManager, new RowModel { Position = position, objects = objects.ToList() });
	}

	static RowObjectModel Brick(int slot, int life, int max)
	{
		// Value is the brick's life and MaxValue its cap.
		return new BrickObjectModel(ObjectType.Brick) { Position = slot, Value = life, MaxValue = max };
	}

	static RowObjectModel Obj(ObjectType type, int slot)
	{
		return new RowObjectModel(type) { Position = slot };
	}

	/// <summary>One ball of the local player from its shooting point, as the shoot handler fires it.</summary>
	static Ball Fly(Vector3 direction)
	{
		var template = Me.mainBall.ball;
		var ball = Object.Instantiate(template, Me.pointer.position, Quaternion.identity, Me.ballsContainer.transform);
		// The copy would otherwise carry the main ball's MainBall component.
		Object.Destroy(ball.GetComponent<MainBall>());
		ball.player = Me;
		// Size is set on the copy to match the template's.
		ball.Size = template.Size;
		// The copy takes the template's active state, so it is switched on before the shot.
		ball.gameObject.SetActive(true);
		ball.Shoot(direction);
		return ball;
	}

	static void Land(Ball ball)
	{
		// A ball is destroyed when it comes back; 30 is the longest wait allowed.
		Assert.True(Game.RunUntil(() => ball == null, 30));
		// Lets the hits' effects take place before the caller checks them.
		Game.Run(0.05f);
	}

	static void Scroll(PlayerController side)
	{
		side.rowsManager.MoveRowsDown();
		// Half a second for the rows to move down and for the lines to be checked.
		Game.Run(0.5f);
	}
}
