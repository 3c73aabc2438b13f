using Core.InitData;
using System;
using Assets.Scripts.Managers;
using Assets.Scripts.User;
using ZenleRix;
using UnityEngine;

public class UIWindowTurnOnNotification : UIWindow
{
    /// <summary>
    /// Static, so it lasts for the life of the process and limits the prompt to one showing per
    /// run.
    /// </summary>
    private static bool AlreadyShowedInThisSession = false;
    
    public static int DisplayedCount
    {
        // Stored in PlayerPrefs and saved on every set, so the count survives restarts.
        get { return PlayerPrefs.GetInt("NotificationPopUp", 0);}
        set
        {
            PlayerPrefs.SetInt("NotificationPopUp", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The checks run in a fixed order, and the returned string names the first one that fails. The
    /// window opens only when all of them pass and at least one trigger holds.
    /// </summary>
    public static string CheckConditions()
    {
        if (!(GameStateManager.Current.Type == GameStateType.MainMenu))
           return "[TurnOnNotification] NotInMainMenu";

        if (AlreadyShowedInThisSession)
            return "[TurnOnNotification] AlreadyShowedInThisSession";

        if(NotificationManager.instance.AreNotificationsEnabled())
            return "[TurnOnNotification] NotificationsEnabled";

        if (UserProfile.Current.Data.Level < 6)
            return "[TurnOnNotification] Level under 6";

        var config = InitDataManager.instance.initData.GameConfig;

        if (DisplayedCount >= config.NotificationTurnOnAttempts)
            return string.Format("[TurnOnNotification] Window already showed {0} times, max is {1}", DisplayedCount,
                config.NotificationTurnOnAttempts);
        
        // First Facebook login means Facebook was not in use at app start but is now.
        bool firstFBLogin = !LoginManager.FacebookStatusOnAppStart && LoginManager.instance.UseFacebookToLogin;
        // The local player's result is read only when GameLogic is not null.
        bool wonLastMatch = GameManager.instance.GameLogic != null &&
                            GameManager.instance.LocalPlayer.Info.IsWinner;
        bool challenge = PlayFabChallengeRequest.WasAtLeastOneSent;

        if (firstFBLogin || wonLastMatch || challenge)
        {
            // Example: with all three triggers, the text becomes "[TurnOnNotification]  First FB
            // login, Won last match, challenge".
            string result = "[TurnOnNotification] ";
            if (firstFBLogin)
                result += " First FB login,";
            if (wonLastMatch)
                result += " Won last match,";
            if (challenge)
                result += " challenge";

            UIWindowManager.instance.GetWindow<UIWindowTurnOnNotification>(UIWindowId.TurnOnNotification).Open();
            AlreadyShowedInThisSession = true;
            DisplayedCount++;
            return result;
        }

        return "[TurnOnNotification] Madatory OK, but no non mandatory";
    }

    public void OnTurnOnClick()
    {
        // Off iOS, the Version is 0.0, so Major is 0 and the generic "app-settings:" URL is used.
        // On iOS 10 or later, the notifications settings URL with the bundle id is used.
        var iosVersion = Application.platform == RuntimePlatform.IPhonePlayer ? new Version(UnityEngine.iOS.Device.systemVersion) : new Version();
        string settingsUrl = iosVersion.Major >= 10 ? "App-Prefs:root=NOTIFICATIONS_ID&path=" + Application.bundleIdentifier : "app-settings:";

        Application.OpenURL(settingsUrl);
        Close();
    }
}
