using System;
using System.Collections;
using System.Collections.Generic;
using ZenleRix;
using Foundation;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using Assets.Scripts.Managers;
using Assets.Scripts.Settings;
using Assets.Scripts.Tools;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Manages all login platforms and its state.
/// </summary>
public class LoginManager : Singleton<LoginManager>
{
    public static bool FacebookStatusOnAppStart = false;

    #region Fields

    public bool UseFacebookToLogin
    {
        get { return PlayerPrefs.GetString("FacebookLogin", "Disabled") == "Enabled"; }
        set
        {
            PlayerPrefs.SetString("FacebookLogin", value ? "Enabled" : "Disabled");
            PlayerPrefs.Save();

            if (!value) {
                Debug.LogError("FBLOGIN turned off");
            }
        }
    }

    public bool UseGuestToLogin
    {
        get { return PlayerPrefs.GetString("GuestLogin", "Disabled") == "Enabled"; }
        set
        {
            PlayerPrefs.SetString("GuestLogin", value ? "Enabled" : "Disabled");
            PlayerPrefs.Save();
        }
    }

    public bool UseGooglePlayServices
    {
        get { return PlayerPrefs.GetString("GooglePlay", "Enabled") == "Enabled"; }
        set
        {
            PlayerPrefs.SetString("GooglePlay", value ? "Enabled" : "Disabled");
            PlayerPrefs.Save();

            if (OnUseGooglePlayServices != null)
                OnUseGooglePlayServices(value);
        }
    }
    #endregion


    public event Action OnLoginSuccess;
    public event Action OnOfflineLogin;
    public event Action<bool> OnUseGooglePlayServices;

    protected override void Awake()
    {
        base.Awake();

        PlayFabLoginCalls.OnLoginFail += PlayFabLoginCallsOnOnLoginFail;
        PlayFabLoginCalls.OnLoginSuccess += PlayFabLoginCallsOnOnLoginSuccess;
        PlayFabLoginCalls.OnPlayFabError += PlayFabLoginCallsOnOnPlayFabError;

        InitPlatforms();
        if (FirstRun)
        {
            FacebookStatusOnAppStart = UseFacebookToLogin;
        }

        FirstRun = false;
    }

    private void Start()
    {
        DebugConsole.RegisterCommand("Reload", Reload);
        DebugConsole.RegisterCommand("Reset", Reset);
        DebugConsole.RegisterCommand("FB", FacebookLoginCMD);
        DebugConsole.RegisterCommand("FindObj", FindObj);

        StartLogInProcedure();
    }

    public void StartLogInProcedure()
    {
        Debug.Log("Start Loading Procedure");
        if (UseFacebookToLogin)
        {
            PlayFabLoginCalls.StartFacebookLogin();}
        else
            PlayFabLoginCalls.StartSocialLogin();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        PlayFabLoginCalls.OnLoginFail -= PlayFabLoginCallsOnOnLoginFail;
        PlayFabLoginCalls.OnLoginSuccess -= PlayFabLoginCallsOnOnLoginSuccess;
        PlayFabLoginCalls.OnPlayFabError -= PlayFabLoginCallsOnOnPlayFabError;
    }

    public void LinkAccountWithFacebook()
    {
        PlayFabLoginCalls.StartFacebookLogin();
    }

    public void UnlinkFacebook(Action<UnlinkFacebookAccountResult> callback = null)
    {
        if (!UseFacebookToLogin)
            return;

        UseFacebookToLogin = false;
        UseGuestToLogin = false;
        FB.LogOut();
        if (callback != null)
            callback(new UnlinkFacebookAccountResult());
        ReloadGame();
    }

    #region Debug Console methods


    private object FindObj(string[] args)
    {
        if (args.Length < 2)
        {
            return " daj tekst";
        }

        var allObjects = FindObjectsOfType<GameObject>();
        foreach (var gameObject in allObjects)
        {
            if (gameObject.name.Contains(args[1]))
            {
                Debug.Log("Found: " + gameObject.name);
            }
        }

        return "success";
    }

    private object Reset(string[] args)
    {
        PlayerPrefs.DeleteAll();
        return "restart Game";
    }

    private object FacebookLoginCMD(string[] args)
    {
        PlayFabLoginCalls.StartFacebookLogin();
        return "FB login";
    }

    private object Reload(string[] args)
    {
        ReloadGame();

        return string.Empty;
    }

    #endregion

    #region LoginCallBacks

    private void PlayFabLoginCallsOnOnPlayFabError(string message, PlayFabAPIMethods method)
    {
         Debug.LogError(string.Format("PlayFab Error in {0} : {1}", method, message), this);
    }

    private void PlayFabLoginCallsOnOnLoginSuccess(LoginResult logindata)
    {
        Debug.Log("Login Success: " + logindata.PlayFabId);

        if (OnLoginSuccess != null)
            OnLoginSuccess();
    }

    public void PlayFabLoginCallsOnOnLoginFail(String message)
    {
        UIWindowConfirmation window = UIWindowManager.instance.GetWindow<UIWindowConfirmation>(UIWindowId.Confirmation);

        window.Initialize(UIWindowConfirmation.Options.Ok | UIWindowConfirmation.Options.Cancel,
                          LocalizationService.Instance.Get("Text.Long.CheckInternetConnection"),
                          LocalizationService.Instance.Get("Text.CantConnect"));

        window.SetButtonCancel(Offline, LocalizationService.Instance.Get("Text.PracticeVsBot"));

        window.SetButtonOk(Retry, LocalizationService.Instance.Get("Text.Connect"));

        if (window.IsTweening)
            StartCoroutine(WaitToOpenConfirmation(window));
        else
            window.Open();
    }

    private IEnumerator WaitToOpenConfirmation(UIWindowConfirmation window)
    {
        while (window.IsTweening)
        {
            yield return new WaitForEndOfFrame();
        }
        window.Open();
    }

    private int waitingtime;

    private void StartLoginAfterSeconds()
    {
        waitingtime += 2;
        StartCoroutine(WaitForLogin(waitingtime));
    }

    private void Retry()
    {
        StartLoginAfterSeconds();
    }

    private IEnumerator WaitForLogin(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        StartLogInProcedure();
    }
    #endregion

    #region Google play services

    private void InitPlatforms()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
    }

    public void LinkAccountWithGooglePlayOrGamecenter()
    {
        if (Social.localUser.authenticated)
            Social.ShowAchievementsUI();
        else
            Social.localUser.Authenticate(OnAuthLink);
    }

    private void OnAuthLink(bool success)
    {
        if (success)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest() { CustomId = Social.localUser.id }, OnLinkGooglePlaySuccess, OnLinkGooglePlayFailed);
                UseGooglePlayServices = true;
            }
            else
            {
                Debug.Log("Social authentication failed: wrong platfrom");
            }
        }
    }

    private void OnLinkGooglePlayFailed(PlayFabError error)
    {
        Debug.Log("OnLinkGooglePlayFailed" + error.Error);
    }

    private void OnLinkGooglePlaySuccess(LinkCustomIDResult result)
    {
        UserProfileManager.instance.CurrentUser.GooglePlayLinked = true;
        AnalyticsManager.LogSocial("GooglePlay", "Link", ((LinkCustomIDRequest)result.Request).CustomId);
    }
    #endregion


    public void Offline()
    {
        waitingtime = 0;
        OfflineManager.OfflineMode = true;
        UserProfileManager.instance.SetOfflineUserProfile();
        Arena arena = ArenaManager.instance.CurrentArena;
        GameManager.instance.PlayWithBot();
    }

    #region Utility

    internal static void ReloadGame()
    {
        SceneManager.LoadScene(0);
    }
    #endregion

#if UNITY_ANDROID
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Debug.Log("get focus, GPGS status: " + Social.Active.localUser.authenticated);
        }
    }
#endif

    public static bool FirstRun = true;
}
