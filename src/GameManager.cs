/*
 * Central singleton that runs a match from start-up to the result screens. Start waits for three
 * manager callbacks before marking the game initialized, and InitNetworkGame runs a matchmaking
 * coroutine that polls the network client and falls back to a bot game. PrepareGame picks
 * tutorial, online or offline GameLogic over the two shared controllers, StartGame sets gameState
 * to game so Update drives that logic, and GameOver records the loser and chains the result
 * message, level-up and result windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.GameModels;
using Assets.Scripts.Managers;
using Assets.Scripts.User;
using Assets.Scripts.Utilities;
using CodeStage.AntiCheat.ObscuredTypes;
using Core.InitData;
using ZenleRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using Debug = UnityEngine.Debug;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Coarse match phase: Update runs GameLogic only in game, GameOver switches to gameover and
    /// ignores later calls, and ClearLogic returns to menu.
    /// </summary>
    public enum GameState
    {
        menu,
        game,
        gameover,
        shop
    }

    private NetworkGame _networkGame;
    public GameModes mode;
    public GameState gameState;
    /// <summary>
    /// True from StartTutorial until PrepareGame consumes the flag, and afterwards for as long as
    /// the chosen logic is a TutorialGameLogic.
    /// </summary>
    public bool IsFTUEActive
    {
        get
        {
            return FireFTUE || GameLogic is TutorialGameLogic;
        }
    }
    private bool FireFTUE;
    public PlayerController BottomPlayer;     // Player 1 controller
    public PlayerController TopPlayer;        // Player 2 controller
    /// <summary>
    /// Twice the vertical distance from the main camera to the board centre, measured once in
    /// Start; RotateCamera uses it to move the camera to the mirrored side.
    /// </summary>
    private float cameraOffset;
    private PlayerType _looser;
    private PlayerType _winner;
    /// <summary>
    /// Counts manager-ready callbacks; OnManagerInitialized acts only when this reaches exactly 3.
    /// </summary>
    private int _numberOfManagersInitialized;
    /// <summary>
    /// The running matchmaking enumerator, kept so PlayWithBot and CancelWaitForGame can stop it.
    /// </summary>
    private IEnumerator _waitForGame;

    // Time variables
    
    private int InitialBallCount = 5;               // The number of balls at the begining of the game
    public float timeForTurn = 10f;                 // The time a player has for shooting
    /// <summary>
    /// Builds a new GameInfo on each read from the local player's info, the opponent's info, the
    /// current arena prize and timeForTurn. It reads LocalPlayer, so GameLogic must be set, which
    /// holds from PrepareGame until ClearLogic.
    /// </summary>
    public GameInfo GameInfo
    {
        get
        {
            return new GameInfo
            {
                LocalPlayer = LocalPlayer.Info,
                OpponentPlayer = LocalPlayer.Enemy.Info,
                Prize = ArenaManager.GetInstance.CurrentArena.Prize,
                TimeForTurn = timeForTurn
            };
        }
    }

    // Ball shot force variables
    private float _ballSpeed = 0.75f;
    /// <summary>
    /// Writing the loser also fixes the winner and both IsWinner flags. Example: loser Top gives
    /// Winner Bottom, BottomPlayer.Info.IsWinner true and TopPlayer.Info.IsWinner false; each flag
    /// is true exactly when that controller's Type differs from the loser.
    /// </summary>
    public PlayerType Looser
    {
        get { return _looser; }
        private set
        {
            _looser = value;
            Winner = value == PlayerType.Bottom ? PlayerType.Top : PlayerType.Bottom;
            BottomPlayer.Info.IsWinner = BottomPlayer.Type != value;
            TopPlayer.Info.IsWinner = TopPlayer.Type != value;
        }
    }

    public PlayerType Winner
    {
        get { return _winner; }
        set
        {
            _winner = value;
        }
    }

    public GameLogic GameLogic { get; private set; }

    public PlayerController currentPlayer
    {
        get
        {
            return GameLogic.CurrentPlayer;
        }
    }

    // Is the local player
    public PlayerController LocalPlayer
    {
        get { return GameLogic.LocalPlayer; }
    }

    public float BallSpeed
    {
        get { return _ballSpeed; }
        private set
        {
            _ballSpeed = value;
        }
    }

    private bool _online = true;

    /// <summary>
    /// Turning Online on also forces Pvp on; turning it off leaves Pvp as it was.
    /// </summary>
    public bool Online
    {
        get
        {
            return _online;
        }
        set
        {
            _online = value;
            if (_online)
                _pvp = true;
        }
    }

    private bool _pvp = true;

    public bool Pvp
    {
        get
        {
            return _pvp;
        }
        set
        {
            _pvp = value;
        }
    }

    public bool PvpAvailable
    {
        get
        {
            return (!_online);
        }
    }

    private bool _hardBlocksEnabled = true;

    public bool HardBlocksEnabled
    {
        get { return _hardBlocksEnabled; }
        private set
        {
            _hardBlocksEnabled = value;
        }
    }

    private bool _doubleAddBallEnabled=true;

    public bool DoubleAddBallEnabled
    {
        get { return _doubleAddBallEnabled; }
        private set
        {
            _doubleAddBallEnabled = value;
        }
    }

    public bool IsInitialized { get; private set; }

    public event Action onGameInitialized;
    public event Action<PlayerType> onTurnChanged;
    public event Action onPlayerForgotToShot;
    public event Action<PlayerController> onGameStarted;
    public event Action<PlayerController, GameResultType> onGameEnd;
    public event Action<GameInfo> onOpponentFound;

    protected override void Awake()
    {
        base.Awake();

        Application.targetFrameRate = 60;
        GameManager.instance = this;

        BottomPlayer.IsLocal = true;
    }

    /// <summary>
    /// Enters Initializing first, then hooks the user profile, store and init-data callbacks, each
    /// of which counts one step toward OnManagerInitialized's third call.
    /// </summary>
    protected void Start ()
    {
        GameStateManager.GoToState(GameStateType.Initializing);

        UserProfileManager.GetInstance.OnCurrentUserInitialize += o =>
        {
            OnManagerInitialized();
        };

        ShopManager.GetInstance.OnStoreDownloaded += o => OnManagerInitialized();
        InitDataManager.GetInstance.OnInitDataDownloaded += o => {
            OnManagerInitialized();
        };
        // compute the rotation offset from one player to another
        cameraOffset = 2f * (GameBounds.instance.center.transform.position.y - Camera.main.transform.position.y);

	    GameStateManager.GetInstance.onStateChange += OnStateChanged;
    }

    /// <summary>
    /// Leaving PlayingGameplay for MainMenu or Initializing ends the match with CLEANIG and drops
    /// the logic; every other transition is ignored.
    /// </summary>
    private void OnStateChanged(GameStateType before, GameStateType after)
    {
        if (after == GameStateType.MainMenu || after == GameStateType.Initializing)
        {
            if (before == GameStateType.PlayingGameplay)
            {
                if (onGameEnd != null)
                    onGameEnd(LocalPlayer, GameResultType.CLEANIG);

                ClearLogic();
            }
        }
    }

    public void OnManagerInitialized()
    {
        _numberOfManagersInitialized++;

        // The check is != rather than <, so only the third callback initializes; a fourth or later
        // one, even a repeat from the same manager, does nothing.
        if (_numberOfManagersInitialized != 3)
            return;

        IsInitialized = true;

        Debug.Log("[GameManager] Game initialized");

        NetworkGame.TryGetToken();

        if (onGameInitialized != null)
            onGameInitialized();
    }

    public void InitNetworkGame()
    {
        _networkGame = new GameObject("NetworkGame").AddComponent<NetworkGame>();
        StartCoroutine(_waitForGame = WaitForGame());
    }

    /// <summary>
    /// Matchmaking loop, one step per frame. The config is reread on each outer pass,
    /// TryMatchPlayers gets true while waitingTime is below MMLevelTime, and the inner loop runs
    /// while waitingTime is at most MMTime + MMExtraTime. Example with MMTime 10 and MMExtraTime 5:
    /// without a match it leaves just after 10 s, while with hasMatched set it keeps polling up to
    /// 15 s. A startable game sets players and enters gameplay; after the loop a matchmaking room
    /// means a bot game.
    /// </summary>
    private IEnumerator WaitForGame()
    {
        var waitingTime = 0f;     
        int retries = 5;
        
        while (true)
        {
            var config = InitDataManager.GetInstance.initData.GameConfig;
            // Wait for mm finder time
            while (waitingTime <= config.MMTime + config.MMExtraTime)
            {
                yield return new WaitForEndOfFrame();

                _networkGame.client.TryMatchPlayers(waitingTime < config.MMLevelTime);
                waitingTime += Time.deltaTime;

                // Once GameLogic.FireFirstMatch is set, the inner loop stops after 3.5 s.
                if (GameLogic.FireFirstMatch
                && waitingTime > 3.5f)
                    break;

                if (_networkGame.client.GameCanStart)
                {
                    _networkGame.SetPlayers();
                    GameStateManager.GoToState(GameStateType.PlayingGameplay);
                    yield break;
                }
                
                if (waitingTime > config.MMTime && !_networkGame.client.hasMatched)
                    break;
            }

            // No match found after mm time
            if (_networkGame.client.CurrentRoom != null && _networkGame.client.CurrentRoom.IsMatchmakingRoom)
            {
                PlayWithBot();
                yield break;
            }

            // Post-decrement lets five retries pass (5 down to 1) before the bot fallback; each
            // retry restarts the clock at 5 s, so with MMTime 10 about 5 s more pass before the
            // no-match check.
            if (retries-- > 0)
            {
                waitingTime = 5;
                Debug.Log("Connecting to match room...");
                continue;
            }

            PlayWithBot();
            yield break;
        }
    }

    /// <summary>
    /// Stops matchmaking and marks the game offline so PrepareGame does not pick OnlineGameLogic,
    /// then destroys any NetworkGame and enters gameplay; StartTutorial also comes through here.
    /// </summary>
    public void PlayWithBot()
    {
        if (_waitForGame != null)
            StopCoroutine(_waitForGame);

        Pvp = false;
        NetworkGame.isOnline = false;

        if (NetworkGame.instance != null)
            NetworkGame.instance.Destroy();

        GameStateManager.GoToState(GameStateType.PlayingGameplay);
    }

    public void CancelWaitForGame()
    {
        if (_waitForGame != null)
            StopCoroutine(_waitForGame);

        GameStateManager.GoToState(GameStateType.MainMenu);
    }

    public void InitializeOfflineProfileInfo()
    {        
        TopPlayer.Info.Level = 1;
        TopPlayer.Info.Name = "Bot";
        TopPlayer.Info.Avatar = ResourcesManager.LoadAvatar("fb_avatar");
        TopPlayer.Info.Rematch = BattleBreakGameClient.Rematch.None;

        BottomPlayer.Info.Level = 1;
        BottomPlayer.Info.Name = "Guest";
        BottomPlayer.Info.Avatar = ResourcesManager.LoadAvatar("fb_avatar");
        BottomPlayer.Info.Rematch = BattleBreakGameClient.Rematch.None;
    }

    public void InitializeLocalProfileInfo()
    {
        var profile = UserProfileManager.instance.CurrentUser;

        string botName = String.Empty;
        var botAvatar = ResourcesManager.LoadBotAvatarAndName(out botName);
        
        // Random.Range with ints excludes the upper bound, so the offset is -2 to 1; a level-5
        // user meets a bot of level 3 to 6, and a level-1 user one of level 1 or 2 after the
        // clamp.
        TopPlayer.Info.Level = Mathf.Max(1, profile.Data.Level + UnityEngine.Random.Range(-2, 2));
        TopPlayer.Info.Name = botName;
        TopPlayer.Info.Avatar = botAvatar;
        TopPlayer.Info.Rematch = BattleBreakGameClient.Rematch.None;

        BottomPlayer.Info.Level = profile.Data.Level;
        BottomPlayer.Info.Name = profile.DisplayName;
        BottomPlayer.Info.Avatar = profile.Settings.CurrentAvatar;
        BottomPlayer.Info.Rematch = BattleBreakGameClient.Rematch.None;
    }

    public void InitializeLocalProfileInfoForTutorial()
    {
        var profile = UserProfileManager.instance.CurrentUser;

        TopPlayer.Info.Level = 1;
        TopPlayer.Info.Name = "Opponent";
        TopPlayer.Info.Avatar = ResourcesManager.LoadAvatar("fb_avatar");
        TopPlayer.Info.Rematch = BattleBreakGameClient.Rematch.None;

        BottomPlayer.Info.Level = profile.Data.Level;
        BottomPlayer.Info.Name = profile.DisplayName;
        BottomPlayer.Info.Avatar = profile.Settings.CurrentAvatar;
        BottomPlayer.Info.Rematch = BattleBreakGameClient.Rematch.None;
    }

    /// <summary>
    /// Players who have not passed the tutorial are sent into it instead of the main menu.
    /// </summary>
    public void CheckIfGoToMainMenu()
    {
        // Check if the player has ever played a game
        if (TutorialGameLogic.HasPassed)
        {
            GameStateManager.GoToState(GameStateType.MainMenu);
            return;
        }

        StartTutorial();
    }
    // Update is called once per frame
    void Update () {

		
		if(gameState != GameState.game)
		{
			return;
		}

        GameLogic.Update();
	}




	/*
	 * 
	 * Cancel input if over event system object 
	 * 
	 */
	bool IsOverEventSystemObject()
	{
		PointerEventData eventData = new PointerEventData(EventSystem.current);
		
		eventData.position = Camera.main.WorldToScreenPoint(Input.mousePosition);
		
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, results);

		if (results.Count > 0)
		{
			Debug.Log("click in " + results[0].gameObject.name);
			return true;
		}
		return false;
	}


    /*
    * 
    * GameState event methods
    * 
    */

    public void GameOver(PlayerType looser, GameResultType gameResultType)
    {
        // Only the first call per match takes effect, because gameState becomes gameover below and
        // stays so until ClearLogic or StartGame.
        if (gameState == GameState.gameover)
            return;

        // Setting Looser must come before onGameEnd and the windows, which read
        // LocalPlayer.Info.IsWinner.
        Looser = looser;

        gameState = GameState.gameover;

        // Quit and disconnect results still fire onGameEnd but skip the message windows and,
        // online, the end-game request, rewards, sound and state change.
        bool userQuitted = gameResultType == GameResultType.user_quitted || gameResultType == GameResultType.user_disconnected;
        if (OfflineManager.OfflineMode)
        {
            if (onGameEnd != null)
                onGameEnd(GameLogic.LocalPlayer, gameResultType);

            if (!userQuitted)
                ShowGameResultMessage(true);
        }
        else
        {
            if (onGameEnd != null)
                onGameEnd(GameLogic.LocalPlayer, gameResultType);

            if (!userQuitted)
            {
                ShowGameResultMessage();

                // PlayFab is sent the arena id, whether the local player won and its ball item id;
                // the local profile is then credited separately below.
                PlayFabEndGameRequest endGame = new PlayFabEndGameRequest(ArenaManager.GetInstance.CurrentArena.Id, LocalPlayer.Info.IsWinner, LocalPlayer.mainBall.BallItem.ItemId);
                endGame.Call();

                if (LocalPlayer.Info.IsWinner)
                {
                    var profile = UserProfileManager.GetInstance.CurrentUser;
                    var arena = ArenaManager.GetInstance.CurrentArena;
                    profile.Statistics.Total_Wins++;
                    profile.Statistics.Total_Coins_Won += arena.Prize;
                    profile.Inventory.SoftCurrency += arena.Prize;

                    AchievementManager.OnWin(arena.Id, profile.Statistics.Total_Wins);
                }

                SoundManager.GetInstance.PlaySound(LocalPlayer.Info.IsWinner ? SoundId.Win : SoundId.Lost);
                GameStateManager.GoToState(GameStateType.AfterGameplay);
            }
        }
    }

    /// <summary>
    /// Opens the win or lose message and attaches the next step for when it hides: offline goes
    /// back to Initializing, online continues to the level-up check.
    /// </summary>
    private void ShowGameResultMessage(bool isOffline = false)
    {
        var messageWindow = UIWindowManager.GetInstance.GetWindow<UIWindowGameResultMessage>(UIWindowId.GameResultMessage);
        messageWindow.Initialize(LocalPlayer.Info.IsWinner);

        if (isOffline)
            messageWindow.onHiddenEvent += OnOfflineGameResultHidden;
        else
            messageWindow.onHiddenEvent += OnGameResultMessageHidden;

        messageWindow.Open();
    }

    private void OnOfflineGameResultHidden(UIWindow window)
    {
        // Each handler removes itself first, so the reused window does not run it again on a later
        // match.
        window.onHiddenEvent -= OnOfflineGameResultHidden;
        // Initializing in offline mode either reports an outdated version or leaves offline mode
        // and restarts login.
        GameStateManager.GoToState(GameStateType.Initializing);
    }

    private void OnGameResultMessageHidden(UIWindow window)
    {
        window.onHiddenEvent -= OnGameResultMessageHidden;
        ShowLevelUpWindow();
    }

    /// <summary>
    /// Adds the arena's win or loss experience through SimulateAddExperience and compares levels
    /// before and after. On a change it shows the new level and opens the level-up window with the
    /// arena unlocked at the old level + 1 (4 to 5 looks up UnlockLevel 5, passing a null id if
    /// none), deferring the result window until it hides; otherwise the result window opens at
    /// once.
    /// </summary>
    private void ShowLevelUpWindow()
    {
        var profile = UserProfileManager.GetInstance.CurrentUser.Data;
        
        var experience = LocalPlayer.Info.IsWinner ? ArenaManager.GetInstance.CurrentArena.XPWin : ArenaManager.GetInstance.CurrentArena.XPLoose;

        int level = profile.Level;
        profile.SimulateAddExperience(experience);

        if (level != profile.Level)
        {
            LocalPlayer.Info.Level = UserProfileManager.GetInstance.CurrentUser.Data.Level;
			
			var arena = ArenaManager.GetInstance.Arenas.FirstOrDefault(item => item.UnlockLevel == level + 1);

            var levelUpWindow = UIWindowManager.GetInstance.GetWindow<UIWindowLevelUp>(UIWindowId.LevelUp);
            levelUpWindow.Initialize(profile, level, InitDataManager.GetInstance.initData.GameConfig.HCLevelReward, arena == null? null : arena.Id);
            levelUpWindow.onHiddenEvent += OnLevelUpHiddenEvent;
            levelUpWindow.Open();

            #region Event Tracking - Level 5 and 10
            if (profile.Level == 5)
                com.adjust.sdk.Adjust.Send5LevelReached();
            if (profile.Level == 10)
                com.adjust.sdk.Adjust.Send10LevelReached();
            #endregion

            return;
        }

        ShowGameResultWindow();
    }

    private void OnLevelUpHiddenEvent(UIWindow window)
    {
        window.onHiddenEvent -= OnLevelUpHiddenEvent;
        ShowGameResultWindow();
    }

    private void ShowGameResultWindow()
    {
        var experience = LocalPlayer.Info.IsWinner ? ArenaManager.GetInstance.CurrentArena.XPWin : ArenaManager.GetInstance.CurrentArena.XPLoose;

        var resultWindow = UIWindowManager.GetInstance.GetWindow<UIWindowGameResult>(UIWindowId.GameResult);
        resultWindow.Initialize(GameInfo, experience);

        // The window is reused and a close without Close keeps its listeners, so these are
        // taken off before they are added.
        resultWindow.onBackButtonClick -= GoBackToMainMenu;
        resultWindow.onBackButtonClick += GoBackToMainMenu;
        resultWindow.onRematchClick -= OnRematchClick;
        resultWindow.onRematchClick += OnRematchClick;
        resultWindow.Open();
    }

    private void OnRematchClick()
    {
        GameLogic.RematchClick();
    }

    public void GoBackToMainMenu()
    {
        GameStateManager.GoToState(GameStateType.MainMenu);
    }

    /// <summary>
    /// Coroutine: builds the logic, announces the opponent with a fresh GameInfo, then waits 3 s,
    /// except in the tutorial or OfflineManager.OfflineMode, before StartGame.
    /// </summary>
    public IEnumerator DelayedStartGame()
    {
        PrepareGame();

        if (onOpponentFound != null)
            onOpponentFound(GameInfo);

        if (GameLogic is TutorialGameLogic || OfflineManager.OfflineMode)
        { }
        else
            yield return new WaitForSeconds(3f);

        StartGame();
    }

    /// <summary>
    /// Resets score and effects, then picks the logic: tutorial when StartTutorial set the flag,
    /// OnlineGameLogic when NetworkGame.isOnline, otherwise plain GameLogic, each over the bottom
    /// and top controllers in that order. Must run before StartGame and anything that reads
    /// LocalPlayer or GameInfo.
    /// </summary>
    public void PrepareGame()
    {
        ScoreHandler.instance.reset();
        GraphicEffectsContainer.instance.Reset();

        if (FireFTUE)
        {
			GameLogic = new TutorialGameLogic(this, new[] { BottomPlayer, TopPlayer });
            FireFTUE = false;
        }
        else
        {
            GameLogic = NetworkGame.isOnline ? new OnlineGameLogic(this, new[] { BottomPlayer, TopPlayer }, NetworkGame.instance)
                : new GameLogic(this, new[] { BottomPlayer, TopPlayer });
        }

        // Configure players to play
        GameLogic.PrepareGame();
    }

    /// <summary>
    /// Sets the tutorial flag and goes straight to a bot game; the flag makes the next PrepareGame
    /// build TutorialGameLogic.
    /// </summary>
    public void StartTutorial()
    {
        FireFTUE = true;

        var arena = ArenaManager.GetInstance.CurrentArena;

        GameManager.instance.PlayWithBot();
    }

    public void StartGame()
    {
        // Change the state of the game
        gameState = GameState.game;

        // Configure the game mode
        GameLogic.StartGame();

        // Listeners get the local controller, then the in-game screen opens with a fresh GameInfo.
        if (onGameStarted != null)
            onGameStarted(GameLogic.LocalPlayer);

        UIScreenManager.GetInstance.GoTo(UIScreenId.InGame, true, GameInfo);
    }

    /// <summary>
    /// If the turn passed to the opponent and the local player did not shoot in its last turn,
    /// onPlayerForgotToShot fires; if it came to the local player, its main ball starts pulsing;
    /// onTurnChanged then gets the new side.
    /// </summary>
    public void CallOnTurnChange()
    {
        if (LocalPlayer != null
            && LocalPlayer.Type != currentPlayer.Type
            && !LocalPlayer.HasShotLastTurn
            && onPlayerForgotToShot != null)
            onPlayerForgotToShot();

        if (LocalPlayer != null
            && LocalPlayer.Type == currentPlayer.Type)
        {
            LocalPlayer.mainBall.ball.StartPulsation();
        }

        if (onTurnChanged != null)
            onTurnChanged(currentPlayer.Type);
    }

    public PlayerController GetEnemyOf(PlayerController player)
    {
        // Anything other than TopPlayer, including null, maps to TopPlayer.
        return (player == TopPlayer) ? BottomPlayer : TopPlayer;
    }

    /// <summary>
    /// Moves along the camera's own up axis by cameraOffset, then turns it 180° about z. Example:
    /// centre at y 0 and an upright camera at y -3 give offset 6; the first call puts it at y 3
    /// flipped, and a second call moves 6 along its now downward up axis, back to -3.
    /// </summary>
    public void RotateCamera()
    {
        Camera.main.transform.Translate(0f, cameraOffset, 0f, Space.Self);
        Camera.main.transform.Rotate(0f, 0f, 180f);

        BottomPlayer.RotateTexts();
        TopPlayer.RotateTexts();
    }

    public void TestLevelUpWindow(int experienceTest)
    {
        var arena = ArenaManager.GetInstance.Arenas.FirstOrDefault(item => item.UnlockLevel == UserProfileManager.GetInstance.CurrentUser.Data.Level + 1);

        var levelUpWindow = UIWindowManager.GetInstance.GetWindow<UIWindowLevelUp>(UIWindowId.LevelUp);
        levelUpWindow.Initialize(UserProfileManager.GetInstance.CurrentUser.Data, UserProfileManager.GetInstance.CurrentUser.Data.Level,
            InitDataManager.GetInstance.initData.GameConfig.HCLevelReward, arena == null ? null : arena.Id);
        levelUpWindow.Open();
    }

    /// <summary>
    /// After this, currentPlayer, LocalPlayer and GameInfo need a new PrepareGame before use, and
    /// the menu state keeps Update from driving any logic.
    /// </summary>
    public void ClearLogic()
    {
        GameLogic = null;
        gameState = GameState.menu;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (GameLogic != null)
            GameLogic.OnApplicationPause(pauseStatus);
    }
}
