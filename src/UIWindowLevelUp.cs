/*
 * Plays the level-up window as a chain of LeanTween callbacks. Open waits 0.1 s, then CheckLevelUp
 * adds one level, stores it in the current profile, reports it to achievements and slides the
 * level-up icon in. CheckHCReward slides in the hard-currency panel, and CheckArenaUnlocked
 * credits the reward and, given an arena id, slides in the unlock panel. RaiseLevel then closes
 * the window three seconds later. Initialize must run before Open, and every bindable property
 * raises NotifyProperty when set.
 */
using System.Collections;
using UnityEngine;

public class UIWindowLevelUp : UIWindow 
{
	[SerializeField] private RectTransform _badgeTransform;
	[SerializeField] private RectTransform _levelUpIconTransform;
	[SerializeField] private RectTransform _levelUpFromTransform;
	[SerializeField] private RectTransform _levelUpToTransform;
	[SerializeField] private RectTransform _hcReceivedPanelTransform;
	[SerializeField] private RectTransform _hcReceivedPanelFrom;
	[SerializeField] private RectTransform _hcReceivedPanelTo;
	[SerializeField] private RectTransform _arenaUnlockedPanelTransform;
	[SerializeField] private RectTransform _arenaUnlockedPanelFrom;
	[SerializeField] private RectTransform _arenaUnlockedPanelTo;

	[SerializeField]
	private float _progressAnimationTime = 0.5f;

	[SerializeField]
	private float _delayedProgressAnimationTime = 0.5f;

	[SerializeField]
	private float _rewardsSlideTime = 0.5f;

	[SerializeField]
	private float _badgeShowTime = 0.5f;

	[SerializeField]
	private float _levelUpIconShowTime = 0.5f;

	private int _level;
	private int _initialLevel;

	private float _delayedExperience;

	private float _experience;
	private float _maxExperience;

	private bool _hcRewardAvailable;
	private bool _arenaUnlocked;
	private bool _levelUpTriggered;
	private bool _flashEffectTriggered;

	private int _experienceToAdd;
	private int _hcReward;

	#region Properties
	public int Level
	{
		get { return _level; }
		set
		{
			_level = value;
			NotifyProperty("Level", value);
		}
	}

	public int InitialLevel
	{
		get { return _initialLevel; }
		set
		{
			_initialLevel = value;
			NotifyProperty("InitialLevel", value);
		}
	}

	public float MinExperience
	{
		get { return 0; }
	}

	public float DelayedExperience
	{
		get { return _delayedExperience; }
		set
		{
			_delayedExperience = value;
			NotifyProperty("DelayedExperience", value);
		}
	}

	public float Experience
	{
		get { return _experience; }
		set
		{
			_experience = value;
			NotifyProperty("Experience", value);
		}
	}

	public float MaxExperience
	{
		get { return _maxExperience; }
		set
		{
			_maxExperience = value;
			NotifyProperty("MaxExperience", value);
		}
	}

	public bool HCRewardAvailable
	{
		get { return _hcRewardAvailable; }
		set
		{
			_hcRewardAvailable = value;
			NotifyProperty("HCRewardAvailable", value);
		}
	}

	public bool ArenaUnlocked
	{
		get { return _arenaUnlocked; }
		set
		{
			_arenaUnlocked = value;
			NotifyProperty("ArenaUnlocked", value);
		}
	}

	public bool LevelUpTriggered
	{
		get { return _levelUpTriggered; }
		set
		{
			_levelUpTriggered = value;
			NotifyProperty("LevelUpTriggered", value);
		}
	}

	public bool FlashEffectTriggered
	{
		get { return _flashEffectTriggered; }
		set
		{
			_flashEffectTriggered = value;
			NotifyProperty("FlashEffectTriggered", value);
		}
	}

	public int ExperienceToAdd
	{
		get { return _experienceToAdd; }
		set
		{
			_experienceToAdd = value;
			NotifyProperty("ExperienceToAdd", value);
		}
	}

	public int HCReward
	{
		get { return _hcReward; }
		set
		{
			_hcReward = value;
			NotifyProperty("HCReward", value);
		}
	}

	/// <summary>
	/// Always 0 when read; the reward reaches bindings only through the NotifyProperty call in
	/// CheckArenaUnlocked, which sends HCReward under this name.
	/// </summary>
	public int HCRewardGrowth
	{
		get { return 0; }
	}

	private Assets.Scripts.User.UserProfile _userProfile;
	public Assets.Scripts.User.UserProfile UserProfile
	{
		get { return _userProfile; }
		set
		{
			_userProfile = value;
			NotifyProperty("UserProfile", value);
		}
	}

	#endregion

	private float _experienceLeftToAdd;

	private Assets.Scripts.User.UserProfileData _data;

	private string _arenaId;

	public void Initialize(Assets.Scripts.User.UserProfileData data, int level, int hcReward, string arenaId)
	{
		UserProfile = ZenleRix.Singleton<UserProfileManager>.instance.CurrentUser;
		_data = data;
		HCReward = hcReward;
		_arenaId = arenaId;
		InitialLevel = level;
		// Level starts at InitialLevel and CheckLevelUp raises it by exactly one, so Initialize
		// with level 4 shows 5; the flags below are cleared so the reveal starts from its first
		// step.
		Level = InitialLevel;
		HCRewardAvailable = false;
		ArenaUnlocked = false;
		LevelUpTriggered = false;
		FlashEffectTriggered = false;
	}

	public override void Open()
	{
		base.Open();

		// Clears _hasEnded so the close button stays inert until this run reaches RaiseLevel; the
		// 0.1 s tween only delays CheckLevelUp.
		_hasEnded = false;
		LeanTween.value(0, 1f, 0.1f).setOnComplete(CheckLevelUp);
	}

	private void ExperienceAddSimulation(float delay = 0)
	{
		float target = Mathf.Clamp(Experience + _experienceLeftToAdd, 0, MaxExperience);
		float diff = MaxExperience - Experience;
		_experienceLeftToAdd -= diff;

		float time = _progressAnimationTime * (target - Experience) / MaxExperience;
		LeanTween.value(Experience, target, time).setOnUpdate((float value) =>
			{
				Experience = Mathf.RoundToInt(value);
			}).setOnComplete(DelayedExperienceAddSimulation).setDelay(delay);
	}

	private void DelayedExperienceAddSimulation()
	{
		float time = _delayedProgressAnimationTime * (Experience - DelayedExperience) / MaxExperience;
		LeanTween.value(DelayedExperience, Experience, time).setOnUpdate((float value) =>
		{
			DelayedExperience = Mathf.RoundToInt(value);
		}).setOnComplete(CheckLevelUp);

	}

	private void CheckLevelUp()
	{
		LevelUpTriggered = true;

		Level++;

		Assets.Scripts.User.UserProfile.Current.Data.Level = Level;
		AchievementManager.OnLevelGain(Level);

		// The icon is placed at its start marker before tweening to the local origin, so each run
		// slides in from the same spot.
		_levelUpIconTransform.localPosition = _levelUpFromTransform.localPosition;
		LeanTween.moveLocal(_levelUpIconTransform.gameObject, Vector3.zero, _levelUpIconShowTime).setEaseInCubic().setOnComplete(CheckHCReward);
	}

	private void ShowBadge()
	{
		FlashEffectTriggered = true;
		LeanTween.scaleX(_badgeTransform.gameObject, 1, _badgeShowTime).setEaseOutCubic().setOnComplete(CheckHCReward);
	}

	private void CheckHCReward()
	{
	    global::ZenleRix.Singleton<SoundManager>.instance.PlaySound(SoundId.Level_Up);
		FlashEffectTriggered = true;

		HCRewardAvailable = true;
		// The panel jumps to its from-marker and then moves to the to-marker; its arrival triggers
		// CheckArenaUnlocked.
		_hcReceivedPanelTransform.position = _hcReceivedPanelFrom.position;

		LeanTween.move(_hcReceivedPanelTransform.gameObject, _hcReceivedPanelTo, _rewardsSlideTime).setEaseInCubic().setOnComplete(CheckArenaUnlocked);
	}

	private void CheckArenaUnlocked()
	{
	    global::ZenleRix.Singleton<SoundManager>.instance.PlaySound(SoundId.Level_Up_Reward);
		NotifyProperty("HCRewardGrowth", HCReward);
		// Credits HCReward to the profile inventory at this step of each pass through the chain.
		UserProfile.Inventory.HardCurrency += HCReward;
		// A null or empty arena id skips the unlock panel and goes straight to RaiseLevel;
		// otherwise RaiseLevel waits for the panel slide to finish.
		if (string.IsNullOrEmpty(_arenaId))
		{
			RaiseLevel();
		}
		else
		{
			ArenaUnlocked = true;
			_arenaUnlockedPanelTransform.position = _arenaUnlockedPanelFrom.position;

			LeanTween.move(_arenaUnlockedPanelTransform.gameObject, _arenaUnlockedPanelTo, _rewardsSlideTime).setEaseInCubic().setOnComplete(RaiseLevel);
		}
	}

	/// <summary>
	/// Set only by RaiseLevel and cleared by Open; it gates OnCloseButtonClick.
	/// </summary>
	private bool _hasEnded;
	private void RaiseLevel()
	{
		_hasEnded = true;
		StartCoroutine(ClosingCoroutine());
	}

	public IEnumerator ClosingCoroutine()
	{
		// Closes through OnCloseButtonClick after 3 seconds of scaled time, so the same _hasEnded
		// check applies.
		yield return new WaitForSeconds(3f);

		OnCloseButtonClick();
	}

	public void OnCloseButtonClick()
	{
		// Before the chain ends, clicks are ignored; after it, a click stops the pending close
		// coroutine and closes at once.
		if (!_hasEnded)
			return;
		StopAllCoroutines();
		Close();
	}
}
