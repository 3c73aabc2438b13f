/*
 * A rewarded-video window that grants soft currency after an ad is shown. Init subscribes once to
 * AdManager's ready and shown events. When an ad is shown, the window opens and claims the reward,
 * either at once or in OnShowTweenCompleted if the open tween is still running. Open reads the
 * reward from config and marks a video as available. A failed watch request clears that flag and
 * shows a no-ads confirmation.
 */
using Assets.Scripts.User;
using Core.InitData;
using ZenleRix;
using Mc.Ads;
using UnityEngine;

public class UIWindowWatchMoreVideos : UIWindow
{
    private bool _videoAdAvailable;
	private int _softCurrencyForAd;
    
    public int CollectedCoins 
    { 
        // The getter always returns 0; the reward amount reaches listeners only through
        // NotifyProperty calls under this name.
        get { return 0; }
    }
    
    public bool VideoAdAvailable
    {
        get { return _videoAdAvailable; }
        set
        {
            _videoAdAvailable = value;
            NotifyProperty("VideoAdAvailable", value);
        }
    }

	public int SoftCurrencyForAd
	{
		get { return _softCurrencyForAd; }
		set
		{
			_softCurrencyForAd = value;
			NotifyProperty("SoftCurrencyForAd", value);
		}
	}
    protected override void Awake()
    {
	    base.Awake();
		Init();
		// Also initializes the window registered as WatchMoreVideos, so a subclass instance
		// subscribes that window as well; the inited guard keeps each window subscribed once.
		UIWindowManager.instance.GetWindow<UIWindowWatchMoreVideos>(UIWindowId.WatchMoreVideos).Init();
    }

    private bool inited = false;

    public void Init()
    {
        if (inited) return;

        inited = true;

        AdManager.instance.Events.onAdReady += OnAdReady;
        AdManager.instance.Events.onShown += OnShown;
    }

    private bool coinsToClaim = false;
    
    protected virtual void OnShown(RewardedVideoPlacement rewardedVideoPlacement)
    {
        Open();

        if (IsTweening)
        {
            // Defers the claim until the tween completes, where the flag is checked and cleared.
            coinsToClaim = true;
        }
        else
        {
            ClaimCoinsFromAd();
        }
    }

    public override void OnShowTweenCompleted()
    {
        if (coinsToClaim)
        {
            ClaimCoinsFromAd();
            coinsToClaim = false;
        }
    }

    protected void OnAdReady(RewardedVideoPlacement rewardedVideoPlacement)
    {
        VideoAdAvailable = true;
    }
    
    public virtual bool OnWatchAd()
    {
        if (!AdManager.instance.WatchVideo())
        {
            // The flag is cleared only on failure; OnAdReady or the next Open sets it true again.
            VideoAdAvailable = false;

            var confirmationWindow = UIWindowManager.instance.GetWindow<UIWindowConfirmation>(UIWindowId.Confirmation);
            confirmationWindow.Initialize(UIWindowConfirmation.Options.Ok,
                Foundation.LocalizationService.Instance.Get("FreeCoins.NoAds"), Foundation.LocalizationService.Instance.Get("Update.Title"));
            confirmationWindow.Open();

            return false;
        }
        return true;
    }

    public override void Open()
    {
		SoftCurrencyForAd = InitDataManager.instance.initData.GameConfig.VideoAdReward;
        VideoAdAvailable = true;
		base.Open();
    }

    public void ClaimCoinsFromAd()
    {
        SoundManager.instance.PlaySound(SoundId.Coins);
		// The sound, the amount notification and the watch request come first, and the local
		// balance is raised last. Example: a VideoAdReward of 50 adds 50 soft currency.
		NotifyProperty("CollectedCoins", SoftCurrencyForAd);

	    var request = new PlayFabWatchAdRequest();
	    request.Call(null);
	   
        UserProfile.Current.Inventory.SoftCurrency += SoftCurrencyForAd;
    }
}
