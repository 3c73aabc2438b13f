/*
 * A free-coins window that adds a timed free gift to the rewarded-video window it extends. Each
 * open and each resume from pause rebuilds the gift timer from config and from the user's last
 * claim time. Closing turns the timer off. Watching an ad closes the window, and the inherited
 * handler that grants the ad reward when an ad is shown is overridden to do nothing.
 */
using Core.InitData;
using System;
using ZenleRix;
using Mc.Ads;
using UnityEngine;

public class UIWindowFreeCoins : UIWindowWatchMoreVideos
{
    [SerializeField] private FreeCurrencyTimerModule _freeCurrencyTimerModule;

    private bool _areAdsEnabled;
    
    public bool AreAdsEnabled
    {
        get { return _areAdsEnabled; }
        set
        {
            _areAdsEnabled = value;
            NotifyProperty("AreAdsEnabled", value);
        }
    }

    void OnApplicationPause(bool pause)
    {
        if(pause)
            return;
        
        TurnOnFreeGiftModule();
    }

    public void TurnOnFreeGiftModule()
    {
        var config = InitDataManager.instance.initData.GameConfig;
		int giftValue = config.FreeSCReward;
		int freeGiftTimeMinutes = config.FreeGiftCooldown;

		var nextClaimTime = UserProfileManager.instance.CurrentUser.Data.FreeGiftClaimedTime;
		// The next claim time is the last claim plus the cooldown. Example: a claim at 10:00 with
		// a 240-minute cooldown gives 14:00, so at 13:00 the timer gets one hour remaining; once
		// 14:00 has passed, the span is negative.
		nextClaimTime = nextClaimTime.AddMinutes(freeGiftTimeMinutes);
		
		_freeCurrencyTimerModule.onClaimClick = () =>
		{
		    SoundManager.instance.PlaySound(SoundId.Coins);
			UserProfileManager.instance.ClaimFreeGift();
			NotifyProperty("CollectedCoins", giftValue);
		};
		
		_freeCurrencyTimerModule.TurnOn(giftValue, nextClaimTime - DateTime.UtcNow, freeGiftTimeMinutes);
    }

	public override void Open()
	{
        SetAdsEnabled();

        base.Open();
        TurnOnFreeGiftModule();
    }

    public override void Close()
    {
        base.Close();
        _freeCurrencyTimerModule.TurnOff();
    }

    private void SetAdsEnabled()
    {
	    AndroidJavaClass version = new UnityEngine.AndroidJavaClass("android.os.Build$VERSION");
	    int SDK_INT = version.GetStatic<int>("SDK_INT");

	    // Ads are flagged as enabled only when the Android API level is below 26.
	    AreAdsEnabled = SDK_INT < 26;
    }

    protected override void OnShown(RewardedVideoPlacement rewardedVideoPlacement)
    {
    }

    public override bool OnWatchAd()
    {
        var ok = base.OnWatchAd();
        Close();
        return ok;
    }
}
