/*
 * Runs the turn loop of a two-player brick game as a phase machine, advanced partly by Update and
 * partly by events from each player's shoot handler, ball container and rows manager. A turn
 * creates a row and waits for a shot, then waits for all that player's balls to be destroyed. It
 * then moves the rows down, waits for scrolling to end and switches player, starting over; a
 * timeout while waiting for a shot skips to moving rows. PrepareGame or the Game setter must
 * assign CurrentPlayer before Update runs, and End detaches the handlers once the game state
 * leaves gameplay.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GameModels;
using Assets.Scripts.Managers;
using UnityEngine;
using static BattleBreakGameClient;
using ZenleRix;

namespace Assets.Scripts
{
	using ZenleRix = global::ZenleRix;
	public class GameLogic 
	{
		// how many times offline game has been played during one app launch
		static int OfflineGamesInSession = 0;
		public static int OfflineGamesInSessionWins = 0;
		public static int OfflineGamesInSessionLose = 0;
		/// <summary>
		/// The next GameLogic constructed consumes this one-shot flag, clears it and sets its own
		/// FirstMatch.
		/// </summary>
		public static bool FireFirstMatch = false;
		public bool FirstMatch {get; private set;}
		/// <summary>
		/// Phases advance by adding 1 to the integer value, so this declaration order is the turn
		/// order; reordering members changes which phase follows which.
		/// </summary>
		public enum GamePhase
		{
			CreateRow,
			UpdateScore,
			WaitForShoot,
			WaitForEndShoot,
			MoveRows,
			WaitForMoveRows,
			ChangePlayer
		}

		/// <summary>
		/// This player's turns leave CurrentWave unchanged, so a wave spans one turn of each
		/// player.
		/// </summary>
		protected PlayerType PlayerThatStartsGame = PlayerType.Bottom;

		protected int _currentWave = 1;
		protected GameManager gameManager;

		protected static UserProfileManager UpManager
		{
			get { return ZenleRix.Singleton<UserProfileManager>.instance; }
		}

		protected PlayerController[] players;
		protected PlayerController BottomPlayer
		{
			get { return players[0]; }
		}
		protected PlayerController TopPlayer
		{
			get { return players[1]; }
		}

		private PlayerController currentPlayer;
		public PlayerController LocalPlayer { get; protected set; }

		public PlayerController CurrentPlayer
		{
			get { return currentPlayer; }
			// Ends the old player's turn, if there is one, starts the new one and resets the phase
			// to CreateRow with a new timer turn, so the next Update builds that player's row.
			set
			{
				if (currentPlayer != null)
				{
					currentPlayer.OnTurnEnd();
				}

				currentPlayer = value;

				GameBounds.instance.SetLinesToCurrentPlayer(currentPlayer.Type);

				TopPlayer.rowsManager.RefreshBorder();
				BottomPlayer.rowsManager.RefreshBorder();
				
				gameManager.CallOnTurnChange();
				currentPlayer.OnTurnStart();

				ZenleRix.Singleton<SoundManager>.instance.StopLoop();
				if(CurrentPlayer.IsLocal)
				{
					_timeIsRunningSoundPlayed = false;
					if(CurrentPlayer.IsAlerted)
						ZenleRix.Singleton<SoundManager>.instance.PlayLoop(SoundId.Danger_Sound);
				}

				phase = GamePhase.CreateRow;
				timer.StartTurn();
			}
		}

		protected GamePhase _phase;
		protected GamePhase phase
		{
			get { return _phase; }
			set
			{
				if (_phase != value)
				{
					_phase = value;
				}
			}
		}

		protected GameTimer timer;
		public GameTimer Timer
		{
			get { return timer; }
		}
		public int CurrentWave
		{
			get { return _currentWave; }
			private set { _currentWave = value; }
		}

		public List<RowObject> ToBeDestroyedAtEndOfTurn = new List<RowObject>();
		public Game Game
		{
			get
			{
				return new Game()
				{
					TopPlayer = TopPlayer.Model,
					BottomPlayer = BottomPlayer.Model,
					CurrentWave = CurrentWave,
					currentPlayer = CurrentPlayer.Type,
					lastTurnStarted = timer.LastTurnStartedAt
				};
			}
			// Assigning CurrentPlayer restarts the turn at CreateRow, so the next Update builds a
			// row for the restored player.
			set
			{
				BottomPlayer.ballsContainer.Reset();
				TopPlayer.ballsContainer.Reset();
				ToBeDestroyedAtEndOfTurn.Clear();

				TopPlayer.Model = value.TopPlayer;
				BottomPlayer.Model = value.BottomPlayer;
				CurrentWave = value.CurrentWave;
				CurrentPlayer = TopPlayer.Type == value.currentPlayer ? TopPlayer : BottomPlayer;

				timer.LastTurnStartedAt = value.lastTurnStarted;
			}

		}

		public GameLogic(GameManager gameManager, PlayerController[] players)
		{
			this.gameManager = gameManager;

			this.players = players;
			timer = new GameTimer(gameManager.timeForTurn, new RealTimeProvider());
			timer.onTurnEnd += TimerOnTurnEnd;

			foreach (var playerController in players)
			{
				playerController.Reset();
				playerController.shootHandler.onMadeShoot += ShootHandlerOnMadeShoot;
				playerController.ballsContainer.onAllBallsDestroyed += BallsContainerOnAllBallsDestroyed;
				playerController.rowsManager.onEndOfScrolling += RowsManagerOnEndOfScrolling;
				playerController.rowsManager.logic = this;
			}

			if(FireFirstMatch)
			{
				// Each scheduled call shows the clock only if the local player is still waiting to
				// shoot.
				timer.AddEvent(TryShowTimerMessage, 0.25f);
				timer.AddEvent(TryShowTimerMessage, 0.66f);
				FireFirstMatch = false;
				FirstMatch = true;
			}

			ZenleRix.Singleton<GameStateManager>.instance.onStateChanged += onStateChanged;
		}

		private BotMessages botMessages;

		/// <summary>
		/// Any state other than PlayingGameplay ends the game and unsubscribes, so End runs once
		/// through this path.
		/// </summary>
		private void onStateChanged(GameStateType state)
		{
			if (state != GameStateType.PlayingGameplay)
			{
				End();
				ZenleRix.Singleton<GameStateManager>.instance.onStateChanged -= onStateChanged;
			}
		}
		private void TryShowTimerMessage()
		{
			if(!CurrentPlayer.IsLocal || CurrentPlayer.shootHandler.Status != ShootHandler.States.ShootHandlerWaiting)
				return;
			var screenInGame = ZenleRix.Singleton<UIScreenManager>.instance.GetScreen<UIScreenInGame>(UIScreenId.InGame);
			screenInGame.ShowClockIsTicking();
		}
		public virtual bool NetworkProblem
		{
			get { return false; }
		}

		public virtual void PrepareGame()
		{
			BottomPlayer.IsLocal = true;
			TopPlayer.IsLocal = false;

			BottomPlayer.mainBall.SetLocalBall();
			TopPlayer.mainBall.SetLocalBall();

			var startGameWithTopPlayer = UnityEngine.Random.value < 0.5f;
			LocalPlayer = BottomPlayer;

			if(!startGameWithTopPlayer || gameManager.IsFTUEActive) //First time player always start
				CurrentPlayer = BottomPlayer;
			else
				CurrentPlayer = TopPlayer;

			PlayerThatStartsGame = CurrentPlayer.Type;

			if (NetworkGame.instance != null)
				NetworkGame.instance.SetBoardRotation(false);

			// Incremented before logging, so the first game of an app launch logs 1.
			AnalyticsManager.LogGamePlay("GameStarted", "OfflineGamesInSession",
				OfflineGamesInSession = OfflineGamesInSession + 1);
		}

		public virtual void StartGame()
		{
			timer.StartTurn();
			// Only an exact GameLogic, not a subclass, gets bot messages, and only outside offline
			// mode.
			if (GetType() == typeof(GameLogic) && !OfflineManager.OfflineMode)
				botMessages = new BotMessages(this, gameManager);
		}

		protected virtual void TimerOnTurnEnd()
		{
			if (phase == GamePhase.WaitForShoot)
			{
				CurrentPlayer.dragHandler.StopDrag();
				SetActiveInput(false);
				// Plays only if the low-time loop started during this turn.
				if(_timeIsRunningSoundPlayed && CurrentPlayer.IsLocal)
					ZenleRix.Singleton<SoundManager>.instance.PlaySound(SoundId.Time_Ran_Out);
			}

			// A shot in flight is left to the all-balls-destroyed handler, scrolling rows to their
			// end-of-scrolling handler. A turn still waiting for its shot skips to MoveRows.
			if (phase == GamePhase.WaitForShoot)
				phase = GamePhase.MoveRows;
		}

		/// <summary>
		/// Each of these three handlers ignores events from the other player or from another phase,
		/// so a late or repeated callback cannot advance the turn twice.
		/// </summary>
		private void RowsManagerOnEndOfScrolling(PlayerController playerController)
		{
			if (CurrentPlayer == playerController && phase == GamePhase.WaitForMoveRows)
				phase = (GamePhase)((int)phase + 1);
		}
		protected virtual void BallsContainerOnAllBallsDestroyed(PlayerController playerController)
		{
			if (CurrentPlayer == playerController && phase == GamePhase.WaitForEndShoot)
				phase = (GamePhase)((int)phase + 1);
		}

		private void ShootHandlerOnMadeShoot(float angle, PlayerType playerType)
		{
			if (CurrentPlayer.Type == playerType && phase == GamePhase.WaitForShoot)
			{
				phase = (GamePhase)((int)phase + 1);
				SetActiveInput(false);
			}
		}

		protected virtual void CreateRowForCurrentPlayer()
		{
			CurrentPlayer.rowsManager.CreateNewRow();
		}

		public virtual bool ShowTurnMessage { get { return true; } }
		public virtual bool IsConnectionValid { get { return true; } }
		private float _timeInPause;
		private bool _isQuiting;
        private bool _timeIsRunningSoundPlayed = true;


		public void Update()
		{
			// An invalid connection freezes both the phases and the timer.
			if (!IsConnectionValid) return;
			if (phase == GamePhase.CreateRow)
			{
				CreateRowForCurrentPlayer();
				// CreateRow passes through UpdateScore to WaitForShoot within this one call.
				phase = (GamePhase)((int)phase + 1);

				// Example: bottom starts at wave 1; the top player's first row makes it 2,
				// bottom's second turn stays at 2, and top's second turn makes 3.
				if (CurrentPlayer.Type != PlayerThatStartsGame)
					CurrentWave++;

				CurrentPlayer.rowsManager.RefreshBrickColors();

				phase = (GamePhase) ((int) phase + 1);

				SetActiveInput(true);
			}

			if (phase == GamePhase.MoveRows)
			{
				DestroyObjectThatNeedToBeDestroyedAtEndOfTurn();

				phase = (GamePhase) ((int) phase + 1);
				// The phase moves to WaitForMoveRows before scrolling starts, so the
				// end-of-scrolling event is accepted even if it fires during MoveRowsDown.
				CurrentPlayer.rowsManager.MoveRowsDown();
			}
			if (phase == GamePhase.ChangePlayer)
			{
				// ChangePlayer sets the phase back to CreateRow, but the CreateRow check above has
				// already run, so the new player's row is made on the next Update.
				ChangePlayer();
			}

			timer.Update();
			
			// Starts the low-time loop once per local turn when a quarter of the turn or less is
			// left, e.g. 5 of 20, while the shot is still awaited.
			if (!_timeIsRunningSoundPlayed 
				&& (timer.TimeLeftForTurn/ZenleRix.Singleton<GameManager>.instance.timeForTurn) <= 0.25f
				&& phase == GamePhase.WaitForShoot
				&& currentPlayer.IsLocal)
			{
				_timeIsRunningSoundPlayed = true;
				ZenleRix.Singleton<SoundManager>.instance.PlayLoop(SoundId.Time_Running_Out);
			}
		}

		public void DestroyObjectThatNeedToBeDestroyedAtEndOfTurn()
		{
			foreach (var rowObject in ToBeDestroyedAtEndOfTurn)
			{
				rowObject.DestroySelf();
			}
			ToBeDestroyedAtEndOfTurn.Clear();
		}

		protected virtual void ChangePlayer()
		{
			CurrentPlayer = CurrentPlayer.Type == BottomPlayer.Type ? TopPlayer : BottomPlayer;
		}

		protected void SetActiveInput(bool isActive)
		{
			CurrentPlayer.shootHandler.enabled = isActive;
		}

		/// <summary>
		/// The state-change subscription is removed by onStateChanged, not here.
		/// </summary>
		protected virtual void End()
		{
			foreach (var playerController in players)
			{
				playerController.dragHandler.StopAllCoroutines();
				playerController.shootHandler.onMadeShoot -= ShootHandlerOnMadeShoot;
				playerController.ballsContainer.onAllBallsDestroyed -= BallsContainerOnAllBallsDestroyed;
				playerController.rowsManager.onEndOfScrolling -= RowsManagerOnEndOfScrolling;
				playerController.ballsContainer.Reset();
			}
			if (botMessages != null)
			{
				botMessages.Clean();
			}
		}

		public virtual void RematchClick()
		{
			LocalPlayer.Info.Rematch = Rematch.Yes;
		}

		public virtual void OnApplicationPause(bool pauseStatus)
		{
			// On pause the current drag is fired at once and the pause start is stored; on resume,
			// more than 40 elapsed on TimeHelper.realtimeSinceStartup counts as a loss.
			if (pauseStatus)
			{
				_timeInPause = TimeHelper.realtimeSinceStartup;
				CurrentPlayer.dragHandler.FireNow();
			}
			else
			{
				float diff = TimeHelper.realtimeSinceStartup - _timeInPause;
				if (diff > 40)
				{
					LoseAndReturnTomainMenu();
				}
			}
		}

		private void LoseAndReturnTomainMenu()
		{
			if(_isQuiting || ZenleRix.Singleton<GameManager>.instance.gameState != GameManager.GameState.game)
				return;

			_isQuiting = true;
			var window = ZenleRix.Singleton<UIWindowManager>.instance.GetWindow<UIWindowGameResultMessage>(UIWindowId.GameResultMessage);
			window.Initialize(false);
			window.onHiddenEvent += TakePlayerToMainMenu;
			window.Open();
		}

		private void TakePlayerToMainMenu(UIWindow window)
		{
			window.onHiddenEvent -= TakePlayerToMainMenu;
			GameStateManager.GoToState(OfflineManager.OfflineMode ? GameStateType.OfflineMenu : GameStateType.MainMenu);
		}
	}
}
