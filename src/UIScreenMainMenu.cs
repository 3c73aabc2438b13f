/*
 * Drives the main menu as a data-bound screen: each property setter raises NotifyProperty, and
 * handlers for manager events feed those properties. Start subscribes to game, arena,
 * window-count, Facebook-friend and login events, and calls a handler at once when its manager is
 * already initialized, so the screen fills whichever side is ready first. Show starts a
 * once-per-second free-gift check and opens at most one prompt, trying rate-us before Facebook
 * login; Hide stops the check and removes the Facebook link callbacks. Button handlers open
 * windows through UIWindowManager, and Play checks the selected arena's lock and entry fee before
 * moving to opponent search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GameModels;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using Assets.Scripts.User;
using Core.InitData;
using Foundation;
using Foundation.Databinding;
using Galmetec.CoreSystems.Foundation;
using ZenleRix;
using UnityEngine;
using UnityEngine.UI;

//-------------------------------------------------------------------------------------------------
public class UIScreenMainMenu : UIScreen
{
	//---------------------------------------------------------------------------------------------
	#region Fields
	[SerializeField] ScrollSnapRect _arenaScrollSnap = null;
	/// <summary>
	/// Experience amount passed to GameManager.TestLevelUpWindow by the test level-up button.
	/// </summary>
	[SerializeField] int experienceTest = 0;
	/// <summary>
	/// Arena list from ArenaManager; OnPlayClick indexes it by the arena scroll snap's current
	/// page, so its order must match the pages.
	/// </summary>
	public ObservableList<Arena> Arenas;
	/// <summary>
	/// Holds the level-locked notice so that repeated Play taps don't create another floating text
	/// while one still exists.
	/// </summary>
	private UIFloatText _lastFloatText;
	
	private UserProfile _userProfile;
	private BallItem _currentBall;
	private Sprite _currentAvatar;
	private bool _isStackableWindowVisible;
	private bool _isLogToFacebookVisible;
	private bool _isFreeGiftAvailable;
	private int _facebookOnlineFriendsCount;
	private bool _areBallSelectionArrowsVisible = false;
	private string _speechTextTest="";
    #endregion
	
	//---------------------------------------------------------------------------------------------
	#region Properties
	//---------------------------------------------------------------------------------------------
	public Assets.Scripts.User.UserProfile UserProfile
	{
		get { return _userProfile; }
		private set { _userProfile = value; NotifyProperty("UserProfile", value); }
	}
	
	public BallItem CurrentBall
	{
		get { return _currentBall; }
		set { _currentBall = value; NotifyProperty("CurrentBall", value); }
	}

	public Sprite CurrentAvatar
	{
		get { return _currentAvatar; }
		set { _currentAvatar = value; NotifyProperty("CurrentAvatar", value); }
	}

	public bool IsStackableWindowVisible
	{
		get { return _isStackableWindowVisible;}
		set{ _isStackableWindowVisible = value; NotifyProperty("IsStackableWindowVisible", value);}
	}

	public bool IsLogToFacebookVisible
	{
		get { return _isLogToFacebookVisible;}
		set{ _isLogToFacebookVisible = value; NotifyProperty("IsLogToFacebookVisible", value);}
	}
	
	public bool IsFreeGiftAvailable
	{
		get { return _isFreeGiftAvailable; }
		set { _isFreeGiftAvailable = value; NotifyProperty("IsFreeGiftAvailable", value); }
	}

	public int FacebookOnlineFriendsCount
	{
		get { return _facebookOnlineFriendsCount;}
		// ShowOnlineCounter is derived from this count, so it is re-notified together with it.
		set{ _facebookOnlineFriendsCount = value; NotifyProperty("FacebookOnlineFriendsCount", value); NotifyProperty("ShowOnlineCounter", ShowOnlineCounter);}
	}

	public bool ShowOnlineCounter
	{
		get { return FacebookOnlineFriendsCount > 0;}
	}

	public bool AreBallSelectionArrowsVisible
	{
		get { return _areBallSelectionArrowsVisible; }
		set { _areBallSelectionArrowsVisible = value;  NotifyProperty("AreBallSelectionArrowsVisible", value); }
	}

	public string SpeechTextTest
	{
		get { return _speechTextTest; }
		set { _speechTextTest = value;  NotifyProperty("SpeechTextTest", value); }
	}
	#endregion
	//---------------------------------------------------------------------------------------------
    #region Unity Methods
    protected void Start()
    {
		// Registers the "replay" console command, which PlayReplay handles.
		DebugConsole.RegisterCommand("replay", PlayReplay);
		// If the game isn't initialized yet, the handler waits for the event; otherwise it runs
		// now, so the screen fills in either case.
		if(!GameManager.instance.IsInitialized)
		{
			GameManager.instance.onGameInitialized += OnGameInitialized;
		}
		else
		{
			OnGameInitialized();
		}
		
		if(!ArenaManager.instance.IsInitialized)
		{
			ArenaManager.instance.onArenasInitialized += OnArenasInitialized;
		}
		else
		{
			OnArenasInitialized(ArenaManager.instance.Arenas);
		}

		UIWindowManager.instance.onActiveWindowCountChanged += OnActiveWindowCountChanged;
		FacebookFriendsManager.instance.onOnlineCountChange += OnOnlineCountChange;
		// Seeds the counter with the friends online right now, so it is correct before the first
		// change event arrives.
		OnOnlineCountChange(FacebookFriendsManager.instance.FriendItems.FindAll(f => f.IsOnline).Count);
		LoginManager.instance.OnUseGooglePlayServices += OnUseGooglePlayServices;
	}
	
	private void OnUseGooglePlayServices(bool useGooglePlayServices)
	{
		// Bound views re-read PlayServicesButtonIsVisible, which is the inverse of LoginManager's
		// flag.
		NotifyProperty("PlayServicesButtonIsVisible", !useGooglePlayServices);
	}
	
	//---------------------------------------------------------------------------------------------
	private void OnOnlineCountChange(int onlineCount)
	{
		FacebookOnlineFriendsCount = onlineCount;
	}

	//---------------------------------------------------------------------------------------------
	private void OnActiveWindowCountChanged(int count)
	{
		// The flag is set whenever any stackable window is open; when the count drops to zero, the
		// notification conditions are logged.
		IsStackableWindowVisible = (count != 0);
		if (IsStackableWindowVisible == false)
		{
			Debug.LogWarning(UIWindowTurnOnNotification.CheckConditions());
		}
	}
	
	//---------------------------------------------------------------------------------------------
	private void OnArenasInitialized(ObservableList<Arena> arenas)
	{
		Arenas = arenas;
		NotifyProperty("Arenas", Arenas);
	}
	
	//---------------------------------------------------------------------------------------------
	private void OnGameInitialized()
	{
		// Binds to the current user: it sets the ball arrows, avatar and ball now, then subscribes
		// so later changes update them. The ball arrows are rechecked both when the inventory
		// initializes and when the set of owned balls changes.
		UserProfile = UserProfileManager.instance.CurrentUser;
		CheckBallArrowsVisibility(UserProfile.Inventory.OwnedBallsCount);
		UserProfile.Inventory.onInventoryInitialized += () =>
		{
			CheckBallArrowsVisibility(UserProfile.Inventory.OwnedBallsCount);
		};
		
		SetAvatarSprite(UserProfile.Settings.CurrentAvatar);
		UserProfile.Settings.onAvatarChanged += SetAvatarSprite;
		
		SetBall(UserProfile.Settings.Ball);
		UserProfile.Settings.onBallChanged += SetBall;

		UserProfile.Inventory.onOwnedBallsChanged += CheckBallArrowsVisibility;
		// The Facebook login prompt shows only while Facebook is not the login method.
		IsLogToFacebookVisible = !LoginManager.instance.UseFacebookToLogin;
	}
	
	//---------------------------------------------------------------------------------------------
	public override void Show(object args)
	{
		base.Show(args);
		// Link success and login failure share one handler, so the wait overlay opened in
		// ShowWindowFacebookLogin ends either way.
		PlayFabLoginCalls.OnFBLinkSuccess += OnFacebookLinkRefresh;
		PlayFabLoginCalls.OnFBLoginFail += OnFacebookLinkRefresh;
		// Stops a loop left over from an earlier Show, so only one availability coroutine runs at
		// a time.
		if (_freeGiftAvailableCoroutine != null)
		{
			StopCoroutine(_freeGiftAvailableCoroutine);
			_freeGiftAvailableCoroutine = null;
		}

		_freeGiftAvailableCoroutine = FreeGiftAvailableCoroutine();
		StartCoroutine(_freeGiftAvailableCoroutine);
		Debug.LogWarning(UIWindowTurnOnNotification.CheckConditions());
		// At most one prompt opens per Show: when rate-us opens, the Facebook-login check is
		// skipped.
		if (CheckRateUsPopUp()) { return; }
		if (CheckFBLoginWindow()) { return; }
	}

	public override void Hide()
	{
		if (_freeGiftAvailableCoroutine != null)
		{
			StopCoroutine(_freeGiftAvailableCoroutine);
			_freeGiftAvailableCoroutine = null;
		}
		
		// Mirrors the subscriptions made in Show, so repeated Show and Hide pairs don't stack
		// duplicate handlers.
		PlayFabLoginCalls.OnFBLinkSuccess -= OnFacebookLinkRefresh;
		PlayFabLoginCalls.OnFBLoginFail -= OnFacebookLinkRefresh;
		base.Hide();
	}

	#endregion
	
	//---------------------------------------------------------------------------------------------
	#region Coroutines

	private IEnumerator _freeGiftAvailableCoroutine;
    public IEnumerator FreeGiftAvailableCoroutine()
    {
	    // The cooldown, in minutes as used below, is read once each time the coroutine starts.
	    int cooldown = InitDataManager.instance.initData.GameConfig.FreeGiftCooldown;
	    while (true)
	    {
		    // dif is the claim time minus now, so it is negative for a past claim. With a
		    // 60-minute cooldown, a claim 90 minutes ago gives -90 + 60 = -30, which is below 0,
		    // so the gift is available; a claim 30 minutes ago gives 30, so it is not.
		    TimeSpan dif = UserProfileManager.instance.CurrentUser.Data.FreeGiftClaimedTime - DateTime.UtcNow;
		    bool isAvailable = dif.TotalMinutes + cooldown < 0;
		    // Assigns only on change, so the binding isn't notified every second.
		    if (isAvailable != IsFreeGiftAvailable)
		    {
		    	IsFreeGiftAvailable = isAvailable;
		    }
		    // The check repeats each second until Hide or a later Show stops it.
		    yield return new WaitForSeconds(1.0f);
	    }
    }

	#endregion
	
	//---------------------------------------------------------------------------------------------
	#region Private & Protected Metohds
	
	private void CheckBallArrowsVisibility(int ballCount)
	{
		Debug.Log("[UIScreenMainMenu] Init ball count: " + ballCount);
		// The arrows appear only when there is more than one ball to switch between.
		AreBallSelectionArrowsVisible = ballCount > 1;
	}
	
	private void SetBall(string ballId)
	{
		BaseItem ball;
		// An unknown id leaves CurrentBall unchanged; an item that isn't a BallItem sets it to
		// null through the as cast.
		if (ShopManager.instance.AllItemsDictionary.TryGetValue(ballId, out ball))
		{
			CurrentBall = ball as BallItem;
		}
	}
	
	private void SetAvatarSprite(Sprite avatar)
	{
		CurrentAvatar = avatar;
	}
	
	/// <summary>
	/// Console handler for "replay": with fewer than two arguments it loads "Replay", otherwise the
	/// name in args[1]. The returned string is the console reply.
	/// </summary>
	private object PlayReplay(string[] args)
	{
		if(!gameObject.activeSelf)
		{
			return "This command is available only fro mmainmenu";
		}

		BattleRecorder recorder;
		if (args.Length<2)
		{
			recorder = BattleRecorder.LoadReplay("Replay");
		}
		else
		{
			recorder = BattleRecorder.LoadReplay(args[1]);
		}
		
		if (recorder != null)
		{
			// A loaded replay deactivates the main menu object.
			gameObject.SetActive(false);
			return "Starting replay";
		}

		return "Replay not found";
	}
	#endregion
	
    //---------------------------------------------------------------------------------------------
    #region Event Handlers
    public void OnSwitchBall(bool direction)
    {
	    // The chosen ball's id is written back to the user settings after it is picked.
	    CurrentBall = UserProfile.Inventory.GetNextBall(direction, CurrentBall);
		UserProfile.Settings.Ball = CurrentBall.ItemId;
    }
    
    public void OnShopClick(ItemClass itemClass)
    {
	    UIWindowShop window = UIWindowManager.instance.GetWindow<UIWindowShop>(UIWindowId.Shop);
	    window.Initialize(itemClass);
	    window.Open();
    }
    
    public void OnFriendsClick()
    {
		UIWindowFacebookFriends window = UIWindowManager.instance.GetWindow<UIWindowFacebookFriends>(UIWindowId.FacebookFriends);
		// Opens the window only when it isn't already active and enabled.
		if (window.isActiveAndEnabled == false)
		{
			window.Open();
		}
    }
    
    public void OnSettingsClick()
    {
	    UIWindowSettings window = UIWindowManager.instance.GetWindow<UIWindowSettings>(UIWindowId.Settings);
	    if (window.isActiveAndEnabled == false)
	    {
		    window.Initialize(UserProfile.Settings);
		    window.Open();
	    }
    }
    
    [SerializeField] Image NewsfeedIcon = null;
    [SerializeField] Animator NewsfeedAnimator = null;
    private int _newsfeedMessagesCount;
    private bool _newsfeedHasMessages;
    
    public void OnNewsfeedClick()
    {
	    GameNewsfeed.Instance.ShowBoard();
    }

    public void OnPlayServicesClick()
    {
	    LoginManager.instance.LinkAccountWithGooglePlayOrGamecenter();
    }

    public bool NewsfeedHasMessages
    {
	    get { return _newsfeedHasMessages; }
	    set
	    {
		    // Equal values return early, so the animator, icon color and bindings are touched only
		    // on a real change.
		    if (_newsfeedHasMessages == value) { return; }
		    _newsfeedHasMessages = value;
		    NewsfeedAnimator.enabled = value;
		    // Full color with the animator running when there are messages; grey and still when
		    // there are none.
		    NewsfeedIcon.color = value ? Color.white : new Color(0.6f, 0.6f, 0.6f, 1f);
		    
		    NotifyProperty("NewsfeedHasMessages", value);
	    }
    }

    public int NewsfeedMessagesCount
    {
	    get { return _newsfeedMessagesCount; }
	    set
	    {
		    if (_newsfeedMessagesCount == value) { return; }
		    _newsfeedMessagesCount = value;
		    // Keeps the flag in step with the count: going from 0 to 3 brightens and animates the
		    // icon, and going back to 0 dims it.
		    NewsfeedHasMessages = value > 0;
		    NotifyProperty("NewsfeedMessagesCount", value);
	    }
    }
    
    public bool PlayServicesButtonIsVisible
    {
	    get { return !LoginManager.instance.UseGooglePlayServices; }
    }

    public void OnAvatarClick()
    {
	    UIWindowUserProfile window = UIWindowManager.instance.GetWindow<UIWindowUserProfile>(UIWindowId.UserProfile);
	    window.Initialize(UserProfile);
	    window.Open();
    }
    
    public void OnPlayClick(string arenaId = null)
    {
	    // The arena in view is chosen by the scroll snap's page, which is also stored as
	    // startingPage.
	    Arena currentArena = Arenas[_arenaScrollSnap.GetPage()];
	    _arenaScrollSnap.startingPage = _arenaScrollSnap.GetPage();
	    // A non-empty arenaId that differs from the arena in view only plays the tap sound and
	    // does nothing else.
	    if (!string.IsNullOrEmpty(arenaId) && currentArena.Id != arenaId)
	    {
		    SoundManager.instance.PlaySound(SoundId.Button_Tap); 
		    return;
	    }
	    
	    // A locked arena plays the tap sound and shows a level-up notice, unless one is still
	    // showing.
	    if(currentArena.IsLevelLocked)
		{
	    	SoundManager.instance.PlaySound(SoundId.Button_Tap);
			if (_lastFloatText == null)
			{
				_lastFloatText = UIFloatText.Instantiate(UIScreenManager.instance.GetTopScreenRect());
				_lastFloatText.Show(LocalizationService.Instance.Get("Play.LevelUpPlease"), new Color(0.5f, 0.17578125f, 0.203125f,0.5f), 200);
			}

			return;
		}

	    // With too little soft currency, the not-enough-funds window opens, and its callback opens
	    // the shop on the SCPack class.
	    if (UserProfileManager.instance.CurrentUser.Inventory.SoftCurrency < currentArena.EntryFee)
	    {
		    SoundManager.instance.PlaySound(SoundId.Button_Tap); 
		    UIWindowNotEnoughFunds window = UIWindowManager.instance.GetWindow<UIWindowNotEnoughFunds>(UIWindowId.NotEnoughFunds);
		    window.Initialize(false, delegate
		    {
			    UIWindowShop shopWindow = UIWindowManager.instance.GetWindow<UIWindowShop>(UIWindowId.Shop);
			    shopWindow.Initialize(ItemClass.SCPack);
			    shopWindow.Open();
		    });
		    
		    window.Open();
		    return;
	    }

	    // Only after every check passes does the arena become current and the game move to
	    // opponent search.
	    ArenaManager.instance.SetCurrent(currentArena.Id);
	    SoundManager.instance.PlaySound(SoundId.Button_Tap_Play);
	    GameStateManager.GoToState(GameStateType.SearchingOpponent);
    }
    
    public void OnFacebookLoginClick()
    {
	    ShowWindowFacebookLogin();
    }

    private bool _facebookCallbackCame;

    public int LastWinningStreakGamesWon
    {
	    // Kept in PlayerPrefs so that the win total that last triggered the Facebook prompt
	    // survives restarts.
	    get { return PlayerPrefs.GetInt("LastWinningStreakGamesWon", 0); }
	    set { PlayerPrefs.SetInt("LastWinningStreakGamesWon", value); PlayerPrefs.Save();}
    }

    private bool CheckRateUsPopUp()
    {
	    // Rate-us needs all of these: the last game in the in-game screen's GameInfo was won,
	    // rate-us is not yet used, no future show time is set, and total wins have reached
	    // RateUsAfterXVictories.
	    GameInfo info = UIScreenManager.instance.GetScreen<UIScreenInGame>(UIScreenId.InGame).GameInfo;
	    if (info == null || !info.LocalPlayer.IsWinner)
	    {
		    return false;
	    }

	    if (UserProfile == null || UserProfile.Settings.IsRateUsUsed)
	    {
		    return false;
	    }
	    
	    int victoriesForRateUs = InitDataManager.instance.initData.GameConfig.RateUsAfterXVictories;
	    DateTime rateUsTime = UserProfile.Settings.RateUsShowTime;
	    // A year of 1970 counts as no scheduled time; only a real time still in the future
	    // postpones the popup.
	    if (rateUsTime.Year != 1970 && rateUsTime > TimeManager.instance.GetUTC())
	    {
		    return false;
	    }

	    if (victoriesForRateUs > UserProfile.Statistics.Total_Wins)
	    {
		    return false;
	    }

	    UIWindowManager.instance.OpenWindow(UIWindowId.RateUs);
	    return true;
    }
    
    private bool CheckFBLoginWindow()
    {
	    if (UserProfile == null || LoginManager.instance.UseFacebookToLogin)
	    {
		    return false;
	    }
		
	    int onLoginOpenMaxCount = InitDataManager.instance.initData.GameConfig.FBLoginForceOpenCount;
	    int afterVictories = InitDataManager.instance.initData.GameConfig.FBAfterWinningStreak;
	    // Stops once the prompt has been force-shown the configured number of times.
	    if (UserProfile.Settings.FBShownCount >= onLoginOpenMaxCount)
	    {
		    return false;
	    }

	    // Fires only on nonzero multiples of FBAfterWinningStreak: with 5, totals of 5, 10 and 15
	    // qualify, while 0 and 7 do not.
	    if (UserProfile.Statistics.Total_Wins % afterVictories != 0 || UserProfile.Statistics.Total_Wins == 0)
	    {
		    return false;
	    }

	    // The recorded total keeps the same win count from prompting again on every later Show.
	    if (LastWinningStreakGamesWon == UserProfile.Statistics.Total_Wins)
	    {
		    return false;
	    }

	    LastWinningStreakGamesWon = UserProfile.Statistics.Total_Wins;
	    ShowWindowFacebookLogin(true);
	    UserProfile.Settings.FBShownCount++;
	    return true;
    }

    private void ShowWindowFacebookLogin(bool isWinningStreak = false)
    {
		UIWindowFacebookLogin window = UIWindowManager.instance.GetWindow<UIWindowFacebookLogin>(UIWindowId.FacebookLogin);
	    // On confirm, the callback clears _facebookCallbackCame before it shows the wait overlay,
	    // so the overlay waits for a fresh callback, and only then starts linking.
	    window.Initialize(isWinningStreak, InitDataManager.instance.initData.GameConfig.FBLoginReward, delegate
	    {
		    _facebookCallbackCame = false;
		    UIWaitForCondition.Instantiate(() => _facebookCallbackCame, null, UIScreenManager.instance.GetTopScreenRect().transform);
		    LoginManager.instance.LinkAccountWithFacebook();
	    });
	    window.Open();
    }

    private void OnFacebookLinkRefresh()
    {
		// Setting the flag releases the wait overlay started in ShowWindowFacebookLogin.
		_facebookCallbackCame = true;
		IsLogToFacebookVisible = !LoginManager.instance.UseFacebookToLogin;
    }

    public void OnTestLevelUpClick()
    {
    	GameManager.instance.TestLevelUpWindow(experienceTest);
    }
    
    
    public void OnTestSpeechBubble()
    {
	     UIWindowConfirmation window = UIWindowManager.instance.GetWindow<UIWindowConfirmation>(UIWindowId.Confirmation);
			    window.Initialize(UIWindowConfirmation.Options.Ok, null,null);
	    window.Open();
    }

    public override void OnBackButtonPress()
    {
        // Back closes the top window if there is one; only when none is open does it ask to exit.
        if (UIWindowManager.instance.CloseTop(true)) { return; }
        UIWindowManager.instance.ShowExitConfirmation();
    }

    public void OnFreeCoinsButtonPress()
    {
        UIWindowManager.instance.OpenWindow(UIWindowId.FreeCoins);
    }
    #endregion
}
