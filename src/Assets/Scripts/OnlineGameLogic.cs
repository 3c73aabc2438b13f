using System.Collections;
using Assets.Scripts.GameModels;
using Assets.Scripts.Multiplayer;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using Foundation;
using UnityEngine;
using ZenleRix;
using static BattleBreakGameClient;

namespace Assets.Scripts
{
	/// <summary>
	/// A match against a player on the realtime server. Both machines play both sides: the
	/// opponent's aim and shots arrive as events (sent by DragHandler and ShootHandler, emotes by
	/// PlayerController) and are played here. The side whose turn ends writes the board to the
	/// room ("game") with the turn handed over; the other side waits for it after playing that
	/// turn itself and takes over from it, taking the whole board when its own differs, so any
	/// drift is put right every turn. Turn time runs on the server clock and each turn's row comes
	/// from a seed both sides make from the room name.
	/// </summary>
	public class OnlineGameLogic : GameLogic
	{
		// how many online games have been played since the last search started
		public static int OnlineGamesInSession = 0;
		public static int OnlineGamesInSessionWins = 0;
		public static int OnlineGamesInSessionLose = 0;

		/// <summary>
		/// Event sent when a match ends on this side: the payload is the loser's PlayerType as a
		/// byte. BattleBreakGameClient's codes end at 7.
		/// </summary>
		public const byte GameOverEvent = 0x8;

		/// <summary>
		/// How long a board that hands the turn over may wait for this side to finish playing the
		/// opponent's shot itself before it is taken as it is.
		/// </summary>
		private const float PendingBoardTimeout = 2f;

		private readonly NetworkGame networkGame;
		private readonly BattleBreakGameClient client;
		private readonly PhotonTimeProvider serverTime;

		private string matchKey;
		private float preparedAt;
		private bool connectionValid = true;
		private bool opponentGone;
		private bool ended;
		private bool endedByNetwork;
		private GameModels.Game pendingGame;
		private float pendingSince;
		private IEnumerator watch;

		public OnlineGameLogic(GameManager gameManager, PlayerController[] players, NetworkGame networkGame)
			: base(gameManager, players)
		{
			this.networkGame = networkGame;
			client = networkGame.client;

			// Both clients read the same server clock, so turn starts and ends agree.
			serverTime = new PhotonTimeProvider(client);
			timer.TimeProvider = serverTime;

			client.OnReceivedGameModel += OnReceivedGameModel;
			client.OnOpponentLeftGame += OnOpponentLeftGame;
			client.OnOpponentQuitGame += OnOpponentQuitGame;
			client.OnConnectionBroken += OnConnectionBroken;
			client.OnConnectionFixed += OnConnectionFixed;
			client.OnDisconnect += OnDisconnect;
			client.OnEventAction += OnClientEvent;
			gameManager.onGameEnd += OnGameEnd;
		}

		public override bool IsConnectionValid
		{
			get { return connectionValid; }
		}

		public override bool NetworkProblem
		{
			get { return !connectionValid; }
		}

		/// <summary>
		/// Sides come from NetworkGame.SetPlayers (the master at the bottom) and the view stays as
		/// it set it. The first player and the rows follow from the room name and the game count,
		/// which both sides share.
		/// </summary>
		public override void PrepareGame()
		{
			LocalPlayer = networkGame.localPlayer;

			BottomPlayer.mainBall.SetLocalBall();
			TopPlayer.mainBall.SetLocalBall();

			BottomPlayer.Info.Rematch = Rematch.None;
			TopPlayer.Info.Rematch = Rematch.None;

			matchKey = networkGame.MatchId + "_" + networkGame.gameInRow;
			int seed = StableHash(matchKey);
			RowsGenerator.InitRandomWithSeed(seed);
			preparedAt = serverTime.CurrentTime;

			PlayerThatStartsGame = (seed & 1) == 0 ? PlayerType.Bottom : PlayerType.Top;
			CurrentPlayer = PlayerThatStartsGame == BottomPlayer.Type ? BottomPlayer : TopPlayer;

			// Both answered yes to get here; the answers are cleared for the next result window.
			networkGame.ClearWantToPlayAgain();

			OnlineGamesInSession++;
			AnalyticsManager.LogGamePlay("GameStarted", "OnlineGamesInSession", OnlineGamesInSession);

			watch = WatchPendingBoard();
			gameManager.StartCoroutine(watch);
		}

		public override void StartGame()
		{
			base.StartGame();

			// The opponent left during the "opponent found" pause.
			if (opponentGone)
				WinBecauseOpponentIsGone();
		}

		/// <summary>
		/// Every turn's row is drawn from its own seed, so draws made during the shots (bounce
		/// bonuses) can't move the two sides' rows apart.
		/// </summary>
		protected override void CreateRowForCurrentPlayer()
		{
			RowsGenerator.InitRandomWithSeed(StableHash(matchKey + "/" + CurrentWave + "/" + CurrentPlayer.Type));
			base.CreateRowForCurrentPlayer();
		}

		/// <summary>
		/// The side whose turn it is decides when it ends: the opponent's time-out arrives with its
		/// board.
		/// </summary>
		protected override void TimerOnTurnEnd()
		{
			if (CurrentPlayer.IsLocal)
				base.TimerOnTurnEnd();
		}

		/// <summary>
		/// After a local turn the board goes to the room with the turn handed over. After the
		/// opponent's turn this side waits (the phase stays, so this runs every frame) for the
		/// opponent's board.
		/// </summary>
		protected override void ChangePlayer()
		{
			if (CurrentPlayer.IsLocal)
			{
				base.ChangePlayer();
				networkGame.SetBoardToRoomProperties();
				return;
			}

			if (pendingGame != null)
				TakeOver();
		}

		protected override void End()
		{
			base.End();
			ended = true;
			pendingGame = null;

			client.OnReceivedGameModel -= OnReceivedGameModel;
			client.OnOpponentLeftGame -= OnOpponentLeftGame;
			client.OnOpponentQuitGame -= OnOpponentQuitGame;
			client.OnConnectionBroken -= OnConnectionBroken;
			client.OnConnectionFixed -= OnConnectionFixed;
			client.OnDisconnect -= OnDisconnect;
			client.OnEventAction -= OnClientEvent;
			gameManager.onGameEnd -= OnGameEnd;

			if (watch != null)
				gameManager.StopCoroutine(watch);
			ShowNetworkMessage(null);
		}

		public override void RematchClick()
		{
			base.RematchClick();
			client.SendWantToPlayAgain();
		}

		/// <summary>
		/// Only boards that hand the turn to this side count; older ones (an earlier match in the
		/// same room) are dropped.
		/// </summary>
		private void OnReceivedGameModel(GameModels.Game game)
		{
			if (ended || game == null || LocalPlayer == null)
				return;
			if (game.lastTurnStarted < preparedAt - 0.5f)
				return;
			if (game.currentPlayer != LocalPlayer.Type || CurrentPlayer.IsLocal)
				return;

			pendingGame = game;
			pendingSince = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Takes over a board that arrived while this side was still playing the opponent's shot,
		/// or while it was waiting for a shot that never came (the opponent ran out of time).
		/// </summary>
		private IEnumerator WatchPendingBoard()
		{
			while (!ended)
			{
				if (pendingGame != null && connectionValid && gameManager.gameState == GameManager.GameState.game && !CurrentPlayer.IsLocal)
				{
					bool playingShot = phase == GamePhase.WaitForEndShoot || phase == GamePhase.MoveRows || phase == GamePhase.WaitForMoveRows;
					if (!playingShot || Time.realtimeSinceStartup - pendingSince > PendingBoardTimeout)
						TakeOver();
				}
				yield return null;
			}
		}

		private void TakeOver()
		{
			var game = pendingGame;
			pendingGame = null;

			if (phase == GamePhase.ChangePlayer && Game.Equals(game))
			{
				CurrentPlayer = LocalPlayer;
			}
			else
			{
				Debug.Log("[Network] Board differs from the opponent's, taking theirs (wave " + game.CurrentWave + ")");
				Game = game;
			}

			// The turn started when the opponent handed it over.
			timer.LastTurnStartedAt = game.lastTurnStarted;
		}

		private void OnOpponentLeftGame()
		{
			if (ended)
				return;

			if (gameManager.gameState == GameManager.GameState.game)
				WinBecauseOpponentIsGone();
			else
				opponentGone = true;
		}

		private void OnOpponentQuitGame()
		{
			OnOpponentLeftGame();
		}

		private void WinBecauseOpponentIsGone()
		{
			endedByNetwork = true;
			gameManager.GameOver(gameManager.GetEnemyOf(LocalPlayer).Type, GameResultType.Winner);
		}

		private void OnClientEvent(EventData photonEvent)
		{
			if (ended || photonEvent.Code != GameOverEvent || gameManager.gameState != GameManager.GameState.game)
				return;

			var loser = (PlayerType)(byte)photonEvent[ParameterCode.CustomEventContent];
			endedByNetwork = true;
			gameManager.GameOver(loser, loser == LocalPlayer.Type ? GameResultType.Loser : GameResultType.Winner);
		}

		/// <summary>
		/// A match decided here (a row reached a base, or the local player quit) is told to the
		/// opponent, so both end it even if their boards drifted apart during the last shot.
		/// </summary>
		private void OnGameEnd(PlayerController localPlayer, GameResultType result)
		{
			if (endedByNetwork || result == GameResultType.CLEANIG || result == GameResultType.user_disconnected)
				return;

			client.OpRaiseEvent(GameOverEvent, (byte)gameManager.Looser, true, RaiseEventOptions.Default);
		}

		private void OnConnectionBroken()
		{
			connectionValid = false;
			ShowNetworkMessage(LocalizationService.Instance.Get("Text.Long.CheckInternetConnection"));
		}

		private void OnConnectionFixed()
		{
			connectionValid = true;
			ShowNetworkMessage(null);
		}

		/// <summary>
		/// The plain Disconnect status also comes with every ordinary disconnect and is ignored;
		/// anything else means the server is lost: the match ends and the player goes to the menu.
		/// </summary>
		private void OnDisconnect(StatusCode statusCode)
		{
			if (ended || statusCode == StatusCode.Disconnect)
				return;

			connectionValid = false;
			endedByNetwork = true;
			if (gameManager.gameState == GameManager.GameState.game)
				gameManager.GameOver(LocalPlayer.Type, GameResultType.user_disconnected);

			GameStateManager.GoToState(GameStateType.MainMenu);
			NetworkManager.instance.ShowCantConnectToPhoton();
		}

		private static void ShowNetworkMessage(string text)
		{
			var screenManager = UIScreenManager.instance;
			var screenInGame = screenManager == null ? null : screenManager.GetScreen<UIScreenInGame>(UIScreenId.InGame);
			if (screenInGame != null)
				screenInGame.ShowNetworkInfoCustomMessage(text);
		}

		/// <summary>
		/// FNV-1a over the characters: the same on every machine and every run, unlike
		/// string.GetHashCode.
		/// </summary>
		private static int StableHash(string text)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in text)
				{
					hash ^= c;
					hash *= 16777619;
				}
				return (int)hash;
			}
		}
	}
}
