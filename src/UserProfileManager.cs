/*
 * Builds the signed-in player's profile and keeps it in CurrentUser and UserProfile.Current. After
 * an online login it requests PlayFab combined info; FillUserData turns that into settings, data
 * and inventory and then requests statistics for FillUserStats. After an offline login both
 * results are read from PlayerPrefs copies written by earlier online runs. FillUserStats must come
 * last, because it sets IsLogIn and raises OnCurrentUserInitialize. The class also sets display
 * names, grants daily, free and Facebook rewards, and registers debug console commands.
 */
using ZenleRix;
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.User;
using Assets.Scripts.Social;
using Assets.Scripts.Items;
using Assets.Scripts.Managers;
using UnityEngine.SocialPlatforms;
using Core.InitData;

public class UserProfileManager : Singleton<UserProfileManager>
{
    /// <summary>
    /// Replaced with a new object on every FillUserData call, so references kept from an earlier
    /// load point to the old profile.
    /// </summary>
    public UserProfile CurrentUser;
    
    public bool IsLogIn { get; private set; }
    public int SessionCount { get { return sessionCount; } private set { sessionCount = value; } }
    private int sessionCount;

    

    /// <summary>
    /// Holds only the callback from the latest SetDisplayName call, for the result and failure
    /// handlers to invoke.
    /// </summary>
    private Action<bool, PlayFabErrorCode> onSetusername;

    void Start()
    {
        LoginManager.instance.OnLoginSuccess += OnLoginSuccess;
        LoginManager.instance.OnOfflineLogin += OnOfflineLogin;
        DebugConsole.RegisterCommand("achievements", LoadAchievments);
        DebugConsole.RegisterCommand("achievementsdesc", LoadAchievementDescriptions);
        DebugConsole.RegisterCommand("settings", OpenSettings);
        DebugConsole.RegisterCommand("mopub", TestMoPub);
    }
    /// <summary>
    /// Debug command: creates a new GameObject carrying the demo GUI component.
    /// </summary>
    private object TestMoPub(string[] args)
    {
        GameObject mopub = new GameObject("MoPub");
        mopub.AddComponent<MoPubDemoGUI>();
        return "mopub inited";
    }
    /// <summary>
    /// Debug command: a second argument, if given, is opened as the URL. Otherwise an iPhone on
    /// system version 10 or higher gets the notification settings path for this bundle, and
    /// anything else gets "app-settings:"; off iPhone the empty Version has Major 0, so it takes
    /// that last branch.
    /// </summary>
    private object OpenSettings(string[] args)
    {
        Version systemVersion = Application.platform == RuntimePlatform.IPhonePlayer ? new Version(UnityEngine.iOS.Device.systemVersion) : new Version();
        var settingsUrl = args.Length > 1 ? args[1] : systemVersion.Major >= 10 ? "App-Prefs:root=NOTIFICATIONS_ID&path=" + Application.bundleIdentifier : "app-settings:";
        Debug.Log("the settings url is:" + settingsUrl);
        Application.OpenURL(settingsUrl);
        return settingsUrl;
    }
    /// <summary>
    /// Debug command: the descriptions are logged later by the callback; the returned text is only
    /// the console reply.
    /// </summary>
    private object LoadAchievementDescriptions(string[] args) {
        
        Social.Active.LoadAchievementDescriptions(CallbackAchivmentsDescription);
        // there is also this LoadAchievements that loads the achievment 
        return "acheivements";
    }


    /// <summary>
    /// Debug command: logs each achievement's id, percentage and flags when the callback arrives.
    /// </summary>
    private object LoadAchievments(string[] args)
    {
        
        Social.Active.LoadAchievements(CallbackAchivmentsProgress);
        
        return "loading...";
    }

    void CallbackAchivmentsDescription(IAchievementDescription[] descriptions) {
        foreach (var desc in descriptions)
        {
          Debug.Log(desc.title +"   " +desc.achievedDescription+"    " + desc.achievedDescription+"   " + desc.unachievedDescription);
        }
    }
    void CallbackAchivmentsProgress(IAchievement[] achievements) {
        foreach (IAchievement ach in achievements)
        {
            Debug.Log(ach.id + "  " + ach.percentCompleted + "% is completed " + ach.completed + "  " + ach.hidden);
        }
  
    }

    private void OnOfflineLogin()
    {
        // Reads the JSON that FillUserData and FillUserStats cached during earlier online
        // sessions.
        string userprofileAsJson = PlayerPrefs.GetString(OfflineManager.DataSetKey.UserProfile1.ToString());
        GetPlayerCombinedInfoResult result = PlayFab.Json.PlayFabSimpleJson.DeserializeObject<GetPlayerCombinedInfoResult>(userprofileAsJson);

        string userprofileStatAsJson = PlayerPrefs.GetString(OfflineManager.DataSetKey.UserProfileStats.ToString());
        GetPlayerStatisticsResult resultStat = PlayFab.Json.PlayFabSimpleJson.DeserializeObject<GetPlayerStatisticsResult>(userprofileStatAsJson);

        // Order matters: FillUserData creates CurrentUser, which FillUserStats then fills.
        FillUserData(result);
        FillUserStats(resultStat);
    }

    /// <summary>
    /// Requests currency, account info, inventory and both user data sets in one call; the result
    /// goes to FillUserData.
    /// </summary>
    private void OnLoginSuccess()
    {
        //User data is not set, try downloading it
        var request = new GetPlayerCombinedInfoRequest
        {
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
            {
                GetUserVirtualCurrency = true,
                GetUserAccountInfo = true,
                GetUserInventory = true,
                GetUserData = true,
                GetUserReadOnlyData = true
            }
        };
        PlayFabClientAPI.GetPlayerCombinedInfo(request, FillUserData, PlayFabCalls.OnPlayFabCallbackError);

    }

    /// <summary>
    /// PlayerPrefs returns 0 for a missing key, so the first counted session is 1; each profile
    /// load adds one.
    /// </summary>
    private void ChangeSessionCount()
    {
        SessionCount = PlayerPrefs.GetInt("Session") + 1; 
        PlayerPrefs.SetInt("Session", SessionCount);
    }

    /// <summary>
    /// Returns at once when there is no profile. Without a PlayFab id the name is just "Guest";
    /// otherwise it is "Guest_" plus the id from its ninth character on, so "0123456789ABCDEF"
    /// gives "Guest_89ABCDEF". Under Facebook login, the first space-separated word of the Facebook
    /// user name replaces it.
    /// </summary>
    public void RefreshFBData()
    {
        if (CurrentUser == null)
            return;

        if (string.IsNullOrEmpty(CurrentUser.PlayFabId))
        {
            CurrentUser.DisplayName = "Guest";
            return;
        }
        else
        {
            CurrentUser.DisplayName = "Guest_" + CurrentUser.PlayFabId.Substring(8);
        }

        CurrentUser.Settings.LoadAvatar(CurrentUser.Settings.Avatar);
        if (LoginManager.instance.UseFacebookToLogin)
        {
            string[] nameParts = FacebookPlatform.Instance.localUser.userName.Split(new char[] { ' ' });
            CurrentUser.DisplayName = nameParts.Length == 0 ? CurrentUser.DisplayName : nameParts[0];
        }

        BaseItem facebookAvatar;

        // if the shop manager didnt initialize yet the item is not loaded on the AllItemsDictionary yet.
        if (ShopManager.instance.AllItemsDictionary != null)
        {
            if (ShopManager.instance.AllItemsDictionary.TryGetValue("fb_avatar", out facebookAvatar))
            {
                (facebookAvatar as SelectableItem).CheckIfFacebookName();

            }
        }

    }

    /// <summary>
    /// Called by the PlayFab callback when online and directly from OnOfflineLogin. It bumps the
    /// session count and rebuilds the profile from the payload. Google Play counts as linked only
    /// when a custom id starting with "g" exists.
    /// </summary>
    private void FillUserData(GetPlayerCombinedInfoResult result)
    {
        ChangeSessionCount();

        UserProfile.Current = CurrentUser = new UserProfile();
        CurrentUser.PlayFabId = result.InfoResultPayload.AccountInfo.PlayFabId;
        CurrentUser.Settings = new UserProfileSettings(result.InfoResultPayload.UserData);
        CurrentUser.Data = new UserProfileData(result.InfoResultPayload.UserReadOnlyData);
        CurrentUser.Inventory = new UserProfileInventory(result.InfoResultPayload.UserInventory, result.InfoResultPayload.UserVirtualCurrency, result.InfoResultPayload.UserVirtualCurrencyRechargeTimes, ShopManager.instance);

        CurrentUser.FacebookLinked = result.InfoResultPayload.AccountInfo.FacebookInfo != null;
        CurrentUser.GameCenterLinked = result.InfoResultPayload.AccountInfo.GameCenterInfo != null;
        CurrentUser.GooglePlayLinked = result.InfoResultPayload.AccountInfo.CustomIdInfo != null && result.InfoResultPayload.AccountInfo.CustomIdInfo.CustomId.StartsWith("g");

        RefreshFBData();

        // Online only: statistics are requested, the raw result is cached for offline logins, a
        // blank PlayFab display name is filled from the platform user, and an unset language takes
        // the current localization language.
        if (OfflineManager.OfflineMode == false)
        {
            PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), FillUserStats, PlayFabCalls.OnPlayFabCallbackError);
            PlayerPrefs.SetString(OfflineManager.DataSetKey.UserProfile1.ToString(), PlayFab.Json.PlayFabSimpleJson.SerializeObject(result));

            if (result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName.IsNullOrWhiteSpace())
            {
                TrySetUsernameForUser();
            }

            if (CurrentUser.Settings.Language == null)
            {
                CurrentUser.Settings.Language = Foundation.LocalizationService.Instance.Language.Abbreviation;
            }
        }

    }

    /// <summary>
    /// Sets IsLogIn and raises OnCurrentUserInitialize only after statistics are in place, so
    /// listeners receive a complete profile; online, the result is also cached for offline use.
    /// </summary>
    private void FillUserStats(GetPlayerStatisticsResult result)
    {
        CurrentUser.Statistics = new UserProfileStats(result.Statistics);
        IsLogIn = true;

        if (OfflineManager.OfflineMode == false)
            PlayerPrefs.SetString(OfflineManager.DataSetKey.UserProfileStats.ToString(), PlayFab.Json.PlayFabSimpleJson.SerializeObject(result));

        Debug.Log("[UserProfileManager] User Profile downloaded");

        if (OnCurrentUserInitialize != null)
            OnCurrentUserInitialize(CurrentUser);
    }

    public event Action<UserProfile> OnCurrentUserInitialize;
    public event Action<UserProfile> OnClaimedFreeCoins;
    private void TrySetUsernameForUser()
    {
        if (UnityEngine.Social.localUser.authenticated)
        {
            string userName = UnityEngine.Social.localUser.userName;
            SetDisplayName(userName);
        }
    }

    /// <summary>
    /// Reports failure with the PlayFab error code to the caller's callback, then passes the error
    /// to the shared handler.
    /// </summary>
    private void OnSetUsernameFail(PlayFabError error)
    {
        if (onSetusername != null)
            onSetusername(false, error.Error);
        PlayFabCalls.OnPlayFabCallbackError(error);
    }

    /// <summary>
    /// Takes the name the server returned; success is reported with error code 0.
    /// </summary>
    private void ResultCallback(UpdateUserTitleDisplayNameResult result)
    {
        CurrentUser.DisplayName = result.DisplayName;
        if (onSetusername != null)
            onSetusername(true, 0);

    }


    /// <summary>
    /// A blank name sends nothing, returns false and never calls the callback; otherwise true means
    /// only that the request was sent. The callback is stored before the check, replacing any
    /// earlier one.
    /// </summary>
    public bool SetDisplayName(string userName, Action<bool, PlayFabErrorCode> onSetonServer = null)
    {
        onSetusername = onSetonServer;
        if (!userName.IsNullOrWhiteSpace())
        {
            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest()
            {
                DisplayName = userName
            }
        , ResultCallback, OnSetUsernameFail);
            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// Sends the claim request and adds the reward locally at once, without waiting for a result.
    /// Rewards are indexed by level minus one, so level 1 reads levels[0].
    /// </summary>
    public void ClaimDailyGift()
    {
        PlayFabClaimDailyGiftRequest request = new PlayFabClaimDailyGiftRequest();
        request.Call();

        List<PlayerLevel> levels = InitDataManager.instance.initData.PlayerLevel;

        CurrentUser.Inventory.SoftCurrency += levels[CurrentUser.Data.Level - 1].DailyGiftSCReward;
        // Stored as device UTC time.
        CurrentUser.Data.DailyGiftClaimedTime = DateTime.UtcNow;

    }

    /// <summary>
    /// Same pattern as ClaimDailyGift but with the flat free reward, followed by the
    /// OnClaimedFreeCoins event and an analytics entry.
    /// </summary>
    public void ClaimFreeGift()
    {
        PlayFabClaimFreeGiftRequest request = new PlayFabClaimFreeGiftRequest();
        request.Call();

        CurrentUser.Inventory.SoftCurrency += InitDataManager.instance.initData.GameConfig.FreeSCReward;
        CurrentUser.Data.FreeGiftClaimedTime = DateTime.UtcNow;
        if (OnClaimedFreeCoins != null)
            OnClaimedFreeCoins(CurrentUser);


        AnalyticsManager.LogGamePlay("ClaimedFreeCoins", "NONE", 0);
    }

    /// <summary>
    /// The used flag is set before the request, so repeated calls grant the hard currency at most
    /// once for the loaded profile data.
    /// </summary>
    public void CheckFBReward()
    {
        if (CurrentUser.Data.FBRewardUsed == true)
            return;

        CurrentUser.Data.FBRewardUsed = true;
        PlayFabClaimFBRewardRequest request = new PlayFabClaimFBRewardRequest();
        request.Call();

        CurrentUser.Inventory.HardCurrency += InitDataManager.instance.initData.GameConfig.FBLoginReward;

    }

    /// <summary>
    /// Creates an empty profile with no PlayFab id or statistics; unlike FillUserData, it leaves
    /// UserProfile.Current and the session count unchanged.
    /// </summary>
    public void SetOfflineUserProfile()
    {
        CurrentUser = new UserProfile();
        CurrentUser.Settings = new UserProfileSettings(new Dictionary<string, UserDataRecord>());
        CurrentUser.Data = new UserProfileData(new Dictionary<string, UserDataRecord>());
        CurrentUser.Inventory = new UserProfileInventory(new List<ItemInstance>(), new Dictionary<string, int>(), new Dictionary<string, VirtualCurrencyRechargeTime>(), ShopManager.instance);
    }

}
