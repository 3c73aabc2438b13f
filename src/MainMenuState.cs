/*
 * The main-menu game state. Entering it tears down any network game, shows the main menu, offers
 * the daily gift and switches the game manager to menu mode.
 */
using Core.InitData;
using ZenleRix;
using UnityEngine;

public class MainMenuState : GameState
{
    public MainMenuState() : base(GameStateType.MainMenu) { }

    public override void Enter()
    {
        base.Enter();

        if (NetworkGame.instance != null)
        {
            NetworkGame.instance.Destroy();
        }

        UIScreenManager.instance.GoTo(UIScreenId.MainMenu);
        CheckDailyGift();
        GameManager.instance.gameState = GameManager.GameState.menu;

        GameManager.instance.Pvp = true;
    }

    private void CheckDailyGift()
    {
        // The counter in PlayerPrefs starts at 0 when the key is absent and grows on each entry.
        // The first entry (count 1) is skipped, and checks begin from the second.
        int checkCounter = PlayerPrefs.GetInt("DailyGiftCheck");

        checkCounter++;
        PlayerPrefs.SetInt("DailyGiftCheck", checkCounter);

        if (checkCounter < 2)
            return;

        var data = InitDataManager.instance.initData.PlayerLevel;

        // Levels start at 1, so level 1 reads index 0. The reward is read before the code checks
        // whether a gift can be claimed.
        int claimReward = data[UserProfileManager.instance.CurrentUser.Data.Level - 1].DailyGiftSCReward;
        bool hasDailyGift = UserProfileManager.instance.CurrentUser.Data.CanClaimDailyGift();

        if (!hasDailyGift)
            return;

        var dailyGiftWindow = UIWindowManager.instance.GetWindow<UIWindowDailyGift>(UIWindowId.DailyGift);
        dailyGiftWindow.Initialize(claimReward);
        dailyGiftWindow.onClaimClick += UserProfileManager.instance.ClaimDailyGift;
        dailyGiftWindow.Open();
    }
}
