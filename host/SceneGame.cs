// The game's scene outside the UI canvas, as Unity's scene file holds it: build info, managers and singletons,
// the game manager with its states and two players, the board, camera, effects and sounds. Print shows the board.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.Board;
using Assets.Scripts.GameStates;
using Assets.Scripts.Managers;
using Assets.Scripts.Multiplayer;
using Assets.SimpleAndroidNotifications;
using Core.InitData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenleRix;

public static class SceneGame
{
	// Board: inner half width and height, wall thickness, shooting line, base strip (return/game-over) and alert strip centres.
	const float W = 4.2f, H = 7f, Thick = 0.5f, Shoot = 6.6f, BaseY = 6.65f, AlertY = 5.95f, Band = 0.7f;

	static readonly Type[] Singletons =
	{
		typeof(VersionManager), typeof(LoginManager), typeof(NetworkManager), typeof(FacebookFriendsManager), typeof(InitDataManager),
		typeof(ShopManager), typeof(UserProfileManager), typeof(TimeManager), typeof(ArenaManager), typeof(ArenaSkinManager),
		typeof(SpecialOfferManager), typeof(PurchaseManager), typeof(AnalyticsManager), typeof(NotificationManager),
		typeof(BattleBreakNotifications), typeof(BattleBreakGoliath), typeof(GameGoliathWebGL), typeof(TapjoyUnity.Internal.TapjoyUnityInit),
		typeof(Mc.Ads.AdManager), typeof(ScoreHandler), typeof(EffectPool), typeof(GraphicEffectsContainer), typeof(ColorsManager),
		typeof(SoundManager), typeof(BallsManager), typeof(TouchPoint),
	};

	static readonly Type[] States =
		{ typeof(InitializingState), typeof(MainMenuState), typeof(SearchingOpponent), typeof(PlayingGameplayState), typeof(AfterGameState) };

	public static void Build(List<GameObject> roots)
	{
		// Prefabs must exist first: Art loads sprites through them, and Player hands Prefabs.Dot
		// to each aim line, which would otherwise get null.
		Prefabs.Register();

		// Build info first: AnalyticsManager and VersionManager read it in Awake.
		var info = Root(roots, "BuildInfo", typeof(BuildInfo)).GetComponent<BuildInfo>();
		info.stage = Stage.PRODUCTION;
		info.ServerType = ServerType.PRODUCTION;
		info.version = "2317";
		info.branch = "release";
		info.ReleaseVersion = "1.0.0";
		info.ReleaseDate = new UnityDateTime(new DateTime(2019, 5, 20, 0, 0, 0, DateTimeKind.Utc));
		info.ReleaseProduction = true;
		Wire.Set(info, "preferredPlatform", ReleasePlatform.Android);

		// Managers and singletons, one root each.
		var s = Singletons.ToDictionary(t => t, t => Root(roots, t.Name, t));
		s[typeof(AnalyticsManager)].AddComponent<GoogleAnalyticsV4>();
		s[typeof(InitDataManager)].GetComponent<InitDataManager>().downloadFromBackend = true;
		// The title data the scene was saved with: offline practice before any download uses it.
		s[typeof(InitDataManager)].GetComponent<InitDataManager>().initData = Newtonsoft.Json.JsonConvert.DeserializeObject<InitData>(System.IO.File.ReadAllText(System.IO.Path.Combine(PlayFab.StandIn.TitleContent.Folder, "TitleData.json")));
		s[typeof(ShopManager)].GetComponent<ShopManager>().AllItems = new List<Assets.Scripts.Items.BaseItem>();
		Wire.Add<UnityPaymentPlatform>(s[typeof(PurchaseManager)], "UnityPaymentPlatform");
		s[typeof(BattleBreakGoliath)].GetComponent<BattleBreakGoliath>().endpointUrl = "https://analytics.example/events";
		var background = Prefabs.Art(Wire.Add<Transform>(s[typeof(ArenaSkinManager)], "Background").gameObject, "ArenaBackground");
		// The background is scaled to the inner board, 8.4 x 14.
		background.transform.localScale = new Vector3(2 * W, 2 * H, 1f);
		Wire.Set(s[typeof(ArenaSkinManager)].GetComponent<ArenaSkinManager>(), "_background", background);
		var colors = s[typeof(ColorsManager)].GetComponent<ColorsManager>();
		colors.lifeTextColor = Color.white;
		colors.bottomBrickColor = Gradient(new Color(0.55f, 0.8f, 1f), new Color(0.05f, 0.25f, 0.75f));
		colors.topBrickColor = Gradient(new Color(1f, 0.7f, 0.6f), new Color(0.75f, 0.1f, 0.1f));
		var sound = s[typeof(SoundManager)];
		Wire.Set(sound.GetComponent<SoundManager>(), "_mainAudioSource", Wire.Add<AudioSource>(sound, "Main"));
		Wire.Set(sound.GetComponent<SoundManager>(), "_loopAudioSource", Wire.Add<AudioSource>(sound, "Loop"));
		// One sound entry per SoundId value, each with the single clip loaded from "Sounds/<id>".
		Wire.Set(sound.GetComponent<SoundManager>(), "_sounds", Enum.GetValues<SoundId>().Select(id => new SoundWithId
			{ Id = id, Volume = 1f, AudioClips = new List<AudioClip> { Resources.Load<AudioClip>("Sounds/" + id) } }).ToArray());
		// The default ball is a child of the BallsManager root, which is where SceneShops later
		// finds it for the ball carousel.
		s[typeof(BallsManager)].GetComponent<BallsManager>().currentBall = MakeBall(s[typeof(BallsManager)], "ball_classic");
		Prefabs.Art(s[typeof(TouchPoint)], "TouchPoint");
		s[typeof(TouchPoint)].transform.localScale = new Vector3(0.6f, 0.6f, 1f);

		// Game manager, its two players and the state machine.
		var bottom = Player(roots, PlayerType.Bottom);
		var top = Player(roots, PlayerType.Top);
		var game = Root(roots, "GameManager", typeof(GameManager)).GetComponent<GameManager>();
		game.BottomPlayer = bottom;
		game.TopPlayer = top;
		game.timeForTurn = 10f;
		var states = Root(roots, "GameStateManager", typeof(GameStateManager));
		// Each state sits on its own child, named after its type.
		foreach (var state in States)
			Wire.Add<Transform>(states, state.Name).gameObject.AddComponent(state);
		// The state roots are inactive, so includeInactive must be true or this finds nothing.
		states.GetComponentInChildren<AfterGameState>(true).Type = GameStateType.AfterGameplay;

		// The board: walls, centre, base lines, game-over and alert strips, danger zones.
		var board = Root(roots, "GameBounds", typeof(GameBounds));
		board.tag = "GameBounds";
		var bounds = board.GetComponent<GameBounds>();
		bounds.bottomBound = Wall(board, "BottomWall", new Vector2(0f, -H - Thick / 2), new Vector2(2 * (W + Thick), Thick));
		bounds.uppderBound = Wall(board, "TopWall", new Vector2(0f, H + Thick / 2), new Vector2(2 * (W + Thick), Thick));
		bounds.leftBound = Wall(board, "LeftWall", new Vector2(-W - Thick / 2, 0f), new Vector2(Thick, 2 * (H + Thick)));
		bounds.rightBound = Wall(board, "RightWall", new Vector2(W + Thick / 2, 0f), new Vector2(Thick, 2 * (H + Thick)));
		bounds.center = Wire.Add<Transform>(board, "Center").gameObject;
		bounds.bottomLine = Line(board, "BottomLine", -1f);
		bounds.upperLine = Line(board, "UpperLine", 1f);
		// Bottom is the negative-y side, Top the positive one: the game-over strips sit at y =
		// -6.65 and 6.65, the alert strips at -5.95 and 5.95.
		foreach (var (type, side) in new[] { (PlayerType.Bottom, -1f), (PlayerType.Top, 1f) })
		{
			Strip(board, "GameOverBound" + type, side * BaseY).AddComponent<GameOverBound>().player = type;
			Strip(board, "GameAlertBound" + type, side * AlertY).AddComponent<GameAlertBound>();
			var danger = Wire.Add<Animator>(board, "DangerZone" + type).gameObject;
			// Each danger zone sits on its side's alert strip.
			danger.transform.localPosition = new Vector3(0f, side * AlertY, 0f);
			danger.AddComponent<DangerZoneAnim>().PlayerType = type;
		}

		// Camera: portrait, the bottom player's base at the bottom of the screen.
		var camera = Root(roots, "Main Camera", typeof(Camera), typeof(CameraRatioControl));
		camera.tag = "MainCamera";
		// At z = -10 the camera sits in front of the board at z = 0; an orthographic size of 8
		// shows 16 units of height, enough for the 15 units from wall to wall.
		camera.transform.position = new Vector3(0f, 0f, -10f);
		camera.GetComponent<Camera>().orthographicSize = 8f;

		// Board texts: best coin count and the current arena's prize.
		var texts = Root(roots, "BoardTexts");
		Wire.Add<Text>(texts, "HighScoreText").gameObject.AddComponent<HighScoreText>();
		Wire.Add<TextMeshProUGUI>(texts, "CoinText").gameObject.AddComponent<CoinText>();
	}

	static GameObject Root(List<GameObject> roots, string name, params Type[] types)
	{
		var go = new GameObject(name);
		// Inactive before any AddComponent, so no component's Awake runs while its fields are
		// still unset.
		go.SetActive(false);
		foreach (var t in types)
			go.AddComponent(t);
		roots.Add(go);
		return go;
	}

	static GameObject Child(GameObject parent, string name, float y, params Type[] types)
	{
		var go = Wire.Add<Transform>(parent, name).gameObject;
		go.transform.localPosition = new Vector3(0f, y, 0f);
		foreach (var t in types)
			go.AddComponent(t);
		return go;
	}

	static Gradient Gradient(Color light, Color dark)
	{
		var g = new Gradient();
		// The colour runs from light at 0 to dark at 1; alpha stays 1 across the whole range.
		g.SetKeys(new[] { new GradientColorKey(light, 0f), new GradientColorKey(dark, 1f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
		return g;
	}

	// A ball: tag and layer "Ball" on its root, the sprite (0.2 units, the collision size) on a child.
	static Ball MakeBall(GameObject parent, string name)
	{
		var ball = Wire.Add<Ball>(parent, name);
		ball.gameObject.tag = "Ball";
		ball.gameObject.layer = LayerMask.NameToLayer("Ball");
		var sprite = Prefabs.Art(Wire.Add<Transform>(ball.gameObject, "Sprite").gameObject, "ball_classic");
		sprite.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		Wire.Set(ball, "_spriteRenderer", sprite);
		Wire.Set(ball, "_pulsationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));
		ball.Name = "Classic";
		ball.Life = 15;
		ball.MainColor = Color.white;
		ball.IsUnlockedByDefault = true;
		return ball;
	}

	// One side: handlers, ball container, rows, the main ball at the shooting point, the return strip, ball counter and aim line.
	static PlayerController Player(List<GameObject> roots, PlayerType type)
	{
		// Every y below is mirrored by this sign: -1 for Bottom, +1 for Top.
		float side = type == PlayerType.Bottom ? -1f : 1f;
		var go = Root(roots, type + "Player", typeof(PlayerController));
		var player = go.GetComponent<PlayerController>();
		Wire.Set(player, "_type", type);
		Child(go, "DragHandler", 0f, typeof(DragHandler));
		Child(go, "ShootHandler", 0f, typeof(ShootHandler));
		Child(go, "AutoShooter", 0f, typeof(AutoShooter));
		Child(go, "Balls", 0f, typeof(BallsContainer)).GetComponent<BallsContainer>().balls = new List<Ball>();
		Child(go, "Rows", 0f, typeof(RowsManager));
		var main = Child(go, "MainBall", side * Shoot, typeof(MainBall)).GetComponent<MainBall>();
		main.ball = MakeBall(main.gameObject, "Ball");
		var back = Child(go, "ReturnBound", side * BaseY, typeof(BoxCollider2D), typeof(ReturnBound));
		// The return strip is 8.4 x 0.7, on the same spot as that side's game-over strip.
		back.transform.localScale = new Vector3(2 * W, Band, 1f);
		var count = Child(go, "AvailableBallsText", side * Shoot, typeof(TextMesh), typeof(AvailableBallsText));
		// The counter moves next to the left wall: x = -4.2 + 0.4 = -3.8, on the shooting line.
		count.transform.localPosition = new Vector3(-W + 0.4f, side * Shoot, 0f);
		var counter = count.GetComponent<AvailableBallsText>();
		Wire.Set(counter, "_plusXText", Wire.Add<TextMesh>(count, "PlusX"));
		// The "+X" text moves toward the board centre, from 0.3 to 1 unit: upward for Bottom,
		// downward for Top.
		Wire.Set(counter, "_plusXFromPosition", new Vector3(0f, -side * 0.3f, 0f));
		Wire.Set(counter, "_plusXToPosition", new Vector3(0f, -side * 1f, 0f));
		Wire.Set(counter, "_plusXFadeAnimationCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(1f, 0f)));
		Wire.Set(counter, "_plusXTime", 1f);
		var aim = Child(go, "AimView", side * Shoot, typeof(DotGenerator)).GetComponent<DotGenerator>();
		Wire.Set(aim, "_dotCount", 10);
		Wire.Set(aim, "_startPosition", 0.4f);
		Wire.Set(aim, "_dotSize", new Vector2(0.08f, 0.15f));
		Wire.Set(aim, "_gapSize", new Vector2(0.25f, 0.6f));
		Wire.Set(aim, "_dotPrefab", Prefabs.Dot);
		player.aimView = aim;
		return player;
	}

	static GameBound Wall(GameObject board, string name, Vector2 position, Vector2 size)
	{
		var go = Wire.Add<Transform>(board, name).gameObject;
		go.transform.localPosition = position;
		go.transform.localScale = new Vector3(size.x, size.y, 1f);
		var wall = go.AddComponent<GameBound>();
		wall.spriteRenderer = Prefabs.Art(go, "Wall");
		go.AddComponent<BoxCollider2D>();
		return wall;
	}

	static LineRenderer Line(GameObject board, string name, float side)
	{
		// The base line lies on the strip's inner edge: ±(6.65 - 0.35) = ±6.3.
		var go = Child(board, name, side * (BaseY - Band / 2), typeof(Animator));
		return go.AddComponent<LineRenderer>();
	}

	// A trigger strip across the board on the layer the balls' casts skip.
	static GameObject Strip(GameObject board, string name, float y)
	{
		var go = Child(board, name, y);
		go.transform.localScale = new Vector3(2 * W, Band, 1f);
		go.layer = LayerMask.NameToLayer("GameOverBound");
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		return go;
	}

	/// <summary>
	/// Print reads GameLogic's private instance field "_phase" through this FieldInfo; if that
	/// field is absent, GetValue throws.
	/// </summary>
	static readonly FieldInfo Phase = typeof(GameLogic).GetField("_phase", BindingFlags.NonPublic | BindingFlags.Instance);

	/// <summary>The board: state, turn and timer, then each side from the top of the screen down (rows, balls, shooting point).</summary>
	public static void Print()
	{
		var game = GameManager.instance;
		var state = GameStateManager.Current;
		var logic = game != null ? game.GameLogic : null;
		string head = "[board] state " + (state != null ? state.Type.ToString() : "-") + ", game " + (game != null ? game.gameState.ToString() : "-");
		// Before a game has a current player, only the header line is printed.
		if (logic == null || logic.CurrentPlayer == null)
		{
			Console.WriteLine(head);
			return;
		}
		Console.WriteLine(head + ", wave " + logic.CurrentWave + ", phase " + Phase.GetValue(logic) + ", turn " + logic.CurrentPlayer.Type
			+ ", time left " + Mathf.Max(0f, logic.Timer.TimeLeftForTurn).ToString("0.0") + " s");
		// Top is printed first, so the output reads in the same order as the screen from top to
		// bottom.
		foreach (var player in new[] { game.TopPlayer, game.BottomPlayer })
		{
			var p = player.pointer.position;
			Console.WriteLine("  " + player.Type + (player.IsLocal ? " (local) " : " ") + player.Info.Name + ": balls " + player.shootHandler.ammos
				+ ", score " + player.Score + ", shooting point (" + p.x.ToString("0.00") + ", " + p.y.ToString("0.00") + "), " + player.shootHandler.Status
				+ (player.IsAlerted ? ", DANGER" : "")
				+ (player.Info.ShowEmoticon ? ", emote \"" + player.Info.Emotikon + "\"" : "")
				+ (string.IsNullOrEmpty(player.Info.SpeechBubbleText) ? "" : ", says \"" + player.Info.SpeechBubbleText + "\""));
			// Null rows are skipped; Top's rows print by descending position, Bottom's by
			// ascending position.
			var rows = player.rowsManager.rows.Where(r => r != null).OrderBy(r => player.Type == PlayerType.Top ? -r.position : r.position);
			foreach (var row in rows)
				Console.WriteLine("    row " + row.position + " (y " + row.transform.position.y.ToString("0.00") + "): "
					+ string.Join(" ", row.OrderBy(o => o.position).Select(o => o.position + ":" + o.objectType + (o is Brick b ? "(" + b.Life + ")" : "")).DefaultIfEmpty("empty")));
			var balls = player.ballsContainer.balls.Where(b => b != null).Select(b => "(" + b.transform.position.x.ToString("0.00") + ", " + b.transform.position.y.ToString("0.00") + ")").ToList();
			// The in-flight line is omitted when no ball is flying.
			if (balls.Count > 0)
				Console.WriteLine("    balls in flight: " + string.Join(" ", balls));
		}
	}
}
