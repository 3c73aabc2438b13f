/*
 * Shows a timed starter-pack offer on the main menu and closes it when its time runs out or it is
 * bought. Start waits for the time manager, and then each switch to the main menu checks the
 * offer. CheckStarterPack reads the persisted shown time, publishes the item through
 * onSpecialOfferChanged and starts CloseOfferCoroutine, which clears the item and publishes null.
 * Buying the pack moves the shown time back by the visibility window so the offer does not return.
 */
using ZenleRix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Items;
using Assets.Scripts.User;
using Core.InitData;

public class SpecialOfferManager : Singleton<SpecialOfferManager>
{
    public const string STARTER_PACK_ID = "com.norronor.battlebreak.starter_pack";

    public event Action<BundleItem> onSpecialOfferChanged;
    public BundleItem CurrentItem { get; private set; }

    /// <summary>
    /// In UTC
    /// </summary>
    public DateTime SpecialOfferEndTime { get; private set; }

    /// <summary>
    /// In UTC
    /// </summary>
    public DateTime StarterPackShowedTime
    {
        get => UserProfileManager.instance.CurrentUser.Settings.StarterPackShowedTime;
        set => UserProfileManager.instance.CurrentUser.Settings.StarterPackShowedTime = value;
    }

    public int StarterPackVisibilityTimeInMinutes { get; private set; }

    public int StarterPackAfterNGame { get; private set; }

    private bool _timeManagerInitialized;

    private void Start()
    {
        GameStateManager.instance.onStateChanged += OnStateChanged;
        // The current state is checked here too, since the main menu may already be active before
        // the time manager is ready.
        TimeManager.instance.onTimeManagerInitialized += () => {
            _timeManagerInitialized = true;
            OnStateChanged(GameStateManager.Current.Type);
        };
    }

    private void OnStateChanged(GameStateType type)
    {
        if (!_timeManagerInitialized)
            return;

        if (type != GameStateType.MainMenu)
            return;

        // An offer already on show is left alone, so the purchase handler and the closing
        // coroutine are not added twice.
        if (CurrentItem != null)
            return;

        // Config values are reread on every check, so the window and win threshold follow the
        // latest init data.
        StarterPackVisibilityTimeInMinutes = InitDataManager.instance.initData.GameConfig.StarterPackVisibilityTimeInMinutes;
        StarterPackAfterNGame = InitDataManager.instance.initData.GameConfig.StarterPackAfterNGame;

        if (CheckStarterPack())
            return;

        CheckOtherOffers();
    }


    private bool CheckStarterPack()
    {
        BaseItem item = null;
        ShopManager.instance.AllItemsDictionary.TryGetValue(STARTER_PACK_ID, out item);
        if (item == null)
            return false;

        // A shown time in year 1970 counts as never shown. Otherwise the pack shows while shown
        // time plus the window is still ahead: shown at 10:00 with a 60 minute window, it shows at
        // 10:30 with an end of 11:00, but not at 11:05.
        if (StarterPackShowedTime.Year == 1970 || StarterPackShowedTime.AddMinutes(StarterPackVisibilityTimeInMinutes) > TimeManager.instance.GetUTC())
        {
            // With StarterPackAfterNGame set to 3, the pack appears from the third total win
            // onward.
            if (UserProfileManager.instance.CurrentUser.Statistics.Total_Wins >= StarterPackAfterNGame)
            {
                if(StarterPackShowedTime.Year == 1970)
                {
                    //if it has expired time in the past, assing the current time for this so 
                    //if the user closes the game, the starter pack counter will resume and restart with this time
                    StarterPackShowedTime = TimeManager.instance.GetUTC();
                }

                SpecialOfferEndTime = StarterPackShowedTime.AddMinutes(StarterPackVisibilityTimeInMinutes);

                CurrentItem = item as BundleItem;
                CurrentItem.onTransactionSuccess += OnBoughtInstance;

                StartCoroutine(CloseOfferCoroutine());
                if (onSpecialOfferChanged != null)
                    onSpecialOfferChanged.Invoke(CurrentItem);
                return true;

            }
        }

        return false;
    }

    private void OnBoughtInstance()
    {
        CurrentItem.onTransactionSuccess -= OnBoughtInstance;
        // Moving the shown time back by one window puts its end at the original shown time, which
        // is already past: shown at 12:00 with a 60 minute window, the stored time becomes 11:00
        // and the end 12:00, so the check in CheckStarterPack fails from then on.
        StarterPackShowedTime -= TimeSpan.FromMinutes(StarterPackVisibilityTimeInMinutes);
        CurrentItem = null;
    }

    private bool CheckOtherOffers()
    {
        return false;
    }

    private IEnumerator CloseOfferCoroutine()
    {
        // Checked every frame until UTC reaches the end time or CurrentItem is cleared, as
        // OnBoughtInstance does.
        yield return new WaitWhile(() => TimeManager.instance.GetUTC() < SpecialOfferEndTime && CurrentItem != null);

        CurrentItem = null;
        if (onSpecialOfferChanged != null)
            onSpecialOfferChanged.Invoke(null);
        CheckOtherOffers();
    }
}
