/*
 * A rate-us prompt. Each open pushes the next show time to the current UTC time plus the
 * configured number of days. The yes button opens the store page and marks rating as used, but
 * leaves the window open.
 */
using Core.InitData;
using UnityEngine;

public class UIWindowRateUs : UIWindow
{
    public override void Open()
    {
        base.Open();

        var config = InitDataManager.instance.initData.GameConfig;
        var days = config.RateUsAfterZDays;
        UserProfileManager.instance.CurrentUser.Settings.RateUsShowTime =
            TimeManager.instance.GetUTC().AddDays(days);
    }

    public void OnYesButtonClick()
    {
        Application.OpenURL("market://details?id=com.example.battlebreak");
        UserProfileManager.instance.CurrentUser.Settings.IsRateUsUsed = true;
    }

    public void OnNoButtonClick()
    {
        Close();
    }
}
