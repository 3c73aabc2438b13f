/*
 * Backs the opponent-search screen with bindable properties, each raising NotifyProperty on
 * assignment. Show resets the found flag and prize pool, reads the current arena and subscribes to
 * the game manager's opponent-found event, which Hide removes. When an opponent arrives, the
 * screen shows the opponent and animates the prize pool up to the arena prize. StopSpin fills the
 * opponent from a friend item instead, and the cancel and bot buttons hand off to the game
 * manager.
 */
using Assets.Scripts.GameModels;
using Assets.Scripts.Managers;
using Assets.Scripts.User;
using static BattleBreakGameClient;
using UnityEngine;

public class UIScreenSearchingOpponent : UIScreen 
{
    [SerializeField]
    private UIScreenSearchingOpponentAnimator _animator;

    #region Properties

    private UserProfile _userProfile;
    public UserProfile UserProfile
    {
        get { return _userProfile; }
        private set
        {
            _userProfile = value;
            NotifyProperty("UserProfile", value);
        }
    }

    private PlayerInfo _opponentInfo;
    public PlayerInfo OpponentInfo
    {
        get { return _opponentInfo; }
        private set
        {
            _opponentInfo = value;
            NotifyProperty("OpponentInfo", value);
        }
    }

    private Arena _arena;
    public Arena Arena
    {
	    get { return _arena; }
	    private set
	    {
		    _arena = value;
		    NotifyProperty("Arena", value);
	    }
    }

	private bool _isPlayWithBotVisible;
	public bool IsPlayWithBotButtonVisible
	{
		get { return _isPlayWithBotVisible; }
		private set
		{
			_isPlayWithBotVisible = value;
			NotifyProperty("IsPlayWithBotButtonVisible", value);
		}
	}

	private bool _isOpponentFound;
	public bool IsOpponentFound
	{
		get { return _isOpponentFound; }
		private set
		{
			_isOpponentFound = value;
			NotifyProperty("IsOpponentFound", value);
		}
	}

	public int PrizePoolGrowth;
	private int _prizePool;
	public int PrizePool
	{
		get { return _prizePool; }
		set
		{
			_prizePool = value;
			NotifyProperty("PrizePool", value);
		}
	}
    #endregion

	public override void Show(object args)
	{
		base.Show(args);

		PrizePool = 0;
		IsOpponentFound = false;
		Arena = ArenaManager.instance.CurrentArena;

		GameManager.instance.onOpponentFound += OnOpponentFound;
		_animator.Play();
	}

	public override void Hide()
	{
		base.Hide();

		SoundManager.instance.StopLoop();

		GameManager.instance.onOpponentFound -= OnOpponentFound;
	}

	protected override void Init(object args)
    {
		UserProfile = UserProfileManager.instance.CurrentUser;
    }

    private void OnOpponentFound(GameInfo gameInfo)
    {
		// The match-found sound and flag fire only on the first call after Show, which resets
		// IsOpponentFound; later calls still update the opponent and start another prize tween.
		if(!IsOpponentFound)
		{
			SoundManager.instance.StopLoop();
			SoundManager.instance.PlaySound(SoundId.Roulette_Match_Found);
			IsOpponentFound = true;
		}

        OpponentInfo = gameInfo.OpponentPlayer;
		SoundManager.instance.PlaySound(SoundId.Coins);

		NotifyProperty("PrizePoolGrowth", Arena.EntryFee);
		// Counts PrizePool from 0 to Arena.Prize over 0.5 s after a 1.25 s delay, rounding each
		// step to a whole number.
		LeanTween.value(0, Arena.Prize, 0.5f).setDelay(1.25f).setOnUpdate ((float value) => { PrizePool = (int)Mathf.Round(value); });
    }

    /// <summary>
    /// Builds a minimal opponent from a friend item and marks it found without the match-found
    /// sound.
    /// </summary>
    public void StopSpin(FriendItem friend)
    {
		SoundManager.instance.StopLoop();

        var opponentInfo = new PlayerInfo();

	    opponentInfo.Avatar = friend.Picture;
        opponentInfo.Name = friend.Name;
        opponentInfo.Level = friend.Level;

	    OpponentInfo = opponentInfo;
		IsOpponentFound = true;
    }

	public void OnCancelClick()
	{
		GameManager.instance.CancelWaitForGame();
	}
	public void OnPlayWithBotClick()
	{
		GameManager.instance.PlayWithBot();
	}

	public override void OnBackButtonPress()
	{
		// Once an opponent is found, the back button no longer cancels the search.
		if(IsOpponentFound)
			return;

		GameManager.instance.CancelWaitForGame();
	}
}
