using System;
using Assets.Scripts.Social;
using Assets.Scripts.User;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using ZenleRix;

/// <summary>
/// Signs the player in to the backend: as a guest by the device id (linking the Google Play
/// account when play services are on), or with Facebook; also links Facebook to a signed-in
/// guest. The events are static and outlive scene reloads, so listeners remove themselves.
/// </summary>
public static class PlayFabLoginCalls
{
    /// <summary>
    /// How the player signed in; the name goes to analytics (deviceId is reported as "Guest").
    /// </summary>
    public enum LoginPathways
    {
        deviceId,
        googlePlay,
        facebook
    }

    public static event Action<LoginResult> OnLoginSuccess;
    public static event Action<string> OnLoginFail;
    public static event Action<string, PlayFabAPIMethods> OnPlayFabError;
    public static event Action OnFBLoginFail;
    public static event Action OnFBLinkSuccess;

    public static LoginPathways LoginMethodUsed { get; private set; }

    private static readonly string[] FacebookPermissions = { "public_profile", "email", "user_friends" };

    // Each scene signs in anew (its managers wait for OnLoginSuccess), so the work below is
    // kept per scene, by its LoginManager: answers that come after a reload are dropped.
    private static LoginManager _signingIn;
    private static LoginManager _signedIn;
    private static LoginManager _facebookRunning;
    // Facebook was asked for while a sign-in was running: it links once that sign-in is done.
    private static LoginManager _facebookAfterLogin;

    private static LoginManager CurrentScene
    {
        get { return Singleton<LoginManager>.instance; }
    }

    private static bool IsCurrent(LoginManager scene)
    {
        return scene != null && scene == CurrentScene;
    }

    #region Guest (device) sign-in

    /// <summary>
    /// Signs in with the device id, creating the account on the first run. On Android with play
    /// services on, the Google Play account is then signed in and linked. A second start while
    /// one runs is ignored, so the managers load the profile once.
    /// </summary>
    public static void StartSocialLogin()
    {
        if (IsCurrent(_signingIn))
            return;
        var scene = _signingIn = CurrentScene;

        string deviceId = SystemInfo.deviceUniqueIdentifier;
        var info = new GetPlayerCombinedInfoRequestParams { GetUserAccountInfo = true };
        Action<LoginResult> onSuccess = result => { if (IsCurrent(scene)) OnDeviceLoginSuccess(result); };

        if (Application.platform == RuntimePlatform.Android)
        {
            PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest
            {
                AndroidDeviceId = deviceId,
                OS = SystemInfo.operatingSystem,
                AndroidDevice = SystemInfo.deviceModel,
                CreateAccount = true,
                InfoRequestParameters = info
            }, onSuccess, error => OnLoginError(scene, error, PlayFabAPIMethods.LoginWithAndroidDeviceID));
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PlayFabClientAPI.LoginWithIOSDeviceID(new LoginWithIOSDeviceIDRequest
            {
                DeviceId = deviceId,
                OS = SystemInfo.operatingSystem,
                DeviceModel = SystemInfo.deviceModel,
                CreateAccount = true,
                InfoRequestParameters = info
            }, onSuccess, error => OnLoginError(scene, error, PlayFabAPIMethods.LoginWithIOSDeviceID));
        }
        else
        {
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest
            {
                CustomId = deviceId,
                CreateAccount = true,
                InfoRequestParameters = info
            }, onSuccess, error => OnLoginError(scene, error, PlayFabAPIMethods.LoginWithCustomID));
        }
    }

    private static void OnDeviceLoginSuccess(LoginResult result)
    {
        LoginMethodUsed = LoginPathways.deviceId;

        if (Application.platform == RuntimePlatform.Android && CurrentScene.UseGooglePlayServices)
        {
            var scene = CurrentScene;
            if (Social.localUser.authenticated)
                OnGooglePlayAuthenticated(true, result);
            else
                Social.localUser.Authenticate(success => { if (IsCurrent(scene)) OnGooglePlayAuthenticated(success, result); });
            return;
        }

        FinishLogin(result);
    }

    /// <summary>
    /// The Google Play account becomes the account's custom id (ids starting with "g" mark the
    /// link), unless it is linked already.
    /// </summary>
    private static void OnGooglePlayAuthenticated(bool success, LoginResult result)
    {
        string googleId = success ? Social.localUser.id : null;
        if (string.IsNullOrEmpty(googleId))
        {
            Debug.Log("[PlayFabLoginCalls] Google Play sign-in failed");
            CurrentScene.UseGooglePlayServices = false;
            FinishLogin(result);
            return;
        }

        var account = result.InfoResultPayload != null ? result.InfoResultPayload.AccountInfo : null;
        if (account != null && account.CustomIdInfo != null && account.CustomIdInfo.CustomId == googleId)
        {
            LoginMethodUsed = LoginPathways.googlePlay;
            FinishLogin(result);
            return;
        }

        var scene = CurrentScene;
        PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest { CustomId = googleId }, linkResult =>
        {
            if (!IsCurrent(scene))
                return;
            LoginMethodUsed = LoginPathways.googlePlay;
            AnalyticsManager.LogSocial("GooglePlay", "Link", googleId);
            FinishLogin(result);
        }, error =>
        {
            if (!IsCurrent(scene))
                return;
            // Linked to another player already: this one goes on as a guest.
            RaisePlayFabError(error, PlayFabAPIMethods.LinkCustomID);
            FinishLogin(result);
        });
    }

    private static void FinishLogin(LoginResult result)
    {
        _signingIn = null;
        _signedIn = CurrentScene;

        if (OnLoginSuccess != null)
            OnLoginSuccess(result);

        if (IsCurrent(_facebookAfterLogin))
        {
            _facebookAfterLogin = null;
            StartFacebookLogin();
        }
    }

    private static void OnLoginError(LoginManager scene, PlayFabError error, PlayFabAPIMethods method)
    {
        if (!IsCurrent(scene))
            return;
        _signingIn = null;
        RaisePlayFabError(error, method);

        if (IsCurrent(_facebookAfterLogin))
        {
            _facebookAfterLogin = null;
            if (OnFBLoginFail != null)
                OnFBLoginFail();
        }

        if (OnLoginFail != null)
            OnLoginFail(error.ErrorMessage);
    }

    private static void RaisePlayFabError(PlayFabError error, PlayFabAPIMethods method)
    {
        if (OnPlayFabError != null)
            OnPlayFabError(error.GenerateErrorReport(), method);
    }

    #endregion

    #region Facebook

    /// <summary>
    /// Signs in to Facebook, then either links the Facebook account to the player signed in
    /// in this scene, or (at start) signs in to the backend with it.
    /// </summary>
    public static void StartFacebookLogin()
    {
        if (IsCurrent(_facebookRunning))
            return;

        if (IsCurrent(_signingIn))
        {
            _facebookAfterLogin = CurrentScene;
            return;
        }

        var scene = _facebookRunning = CurrentScene;
        bool linking = IsCurrent(_signedIn);
        if (!linking)
            _signingIn = scene;

        FacebookPlatform.Init(ready =>
        {
            if (!IsCurrent(scene))
                return;
            if (!ready)
            {
                OnFacebookFailed(linking, "Facebook is not available");
                return;
            }

            if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
                OnFacebookSignedIn(linking);
            else
                FB.LogInWithReadPermissions(FacebookPermissions, loginResult => { if (IsCurrent(scene)) OnFacebookLoginResult(loginResult, linking); });
        });
    }

    private static void OnFacebookLoginResult(ILoginResult result, bool linking)
    {
        if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || AccessToken.CurrentAccessToken == null)
        {
            OnFacebookFailed(linking, result == null ? "no answer" : result.Cancelled ? "cancelled" : result.Error);
            return;
        }

        OnFacebookSignedIn(linking);
    }

    private static void OnFacebookSignedIn(bool linking)
    {
        string token = AccessToken.CurrentAccessToken.TokenString;
        var scene = CurrentScene;

        if (linking)
        {
            PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest { AccessToken = token }, result =>
            {
                if (IsCurrent(scene)) OnFacebookAccountReady(true, null);
            }, error =>
            {
                if (IsCurrent(scene)) OnLinkFacebookError(error);
            });
        }
        else
        {
            PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest { AccessToken = token, CreateAccount = true }, result =>
            {
                if (IsCurrent(scene)) OnFacebookAccountReady(false, result);
            }, error =>
            {
                if (!IsCurrent(scene))
                    return;
                _facebookRunning = null;
                OnLoginError(scene, error, PlayFabAPIMethods.LoginWithFacebook);
                if (OnFBLoginFail != null)
                    OnFBLoginFail();
            });
        }
    }

    private static void OnLinkFacebookError(PlayFabError error)
    {
        RaisePlayFabError(error, PlayFabAPIMethods.LinkFacebookAccount);

        if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
        {
            // The Facebook account has its own player already: the game starts again as that player.
            _facebookRunning = null;
            CurrentScene.UseFacebookToLogin = true;
            LoginManager.ReloadGame();
            return;
        }

        OnFacebookFailed(true, error.ErrorMessage);
    }

    /// <summary>
    /// The backend knows the Facebook account: the Facebook profile is loaded (the friends list
    /// starts from it), friends who play become backend friends, and then the listeners hear of
    /// it, with Facebook already chosen as the way to sign in.
    /// </summary>
    private static void OnFacebookAccountReady(bool linking, LoginResult loginResult)
    {
        var scene = CurrentScene;
        scene.UseFacebookToLogin = true;
        LoginMethodUsed = LoginPathways.facebook;

        FacebookPlatform.Instance.fbLocalUser.LoadMe(loaded =>
        {
            if (!IsCurrent(scene))
                return;
            FacebookPlatform.RefreshFriends();
            _facebookRunning = null;

            if (!linking)
            {
                _signingIn = null;
                _signedIn = scene;
                ClaimFacebookRewardWhenProfileLoads();

                if (OnLoginSuccess != null)
                    OnLoginSuccess(loginResult);
                return;
            }

            var profiles = Singleton<UserProfileManager>.instance;
            if (profiles.IsLogIn && profiles.CurrentUser != null)
            {
                profiles.CurrentUser.FacebookLinked = true;
                profiles.RefreshFBData();
                profiles.CheckFBReward();
            }
            else
            {
                ClaimFacebookRewardWhenProfileLoads();
            }

            if (OnFBLinkSuccess != null)
                OnFBLinkSuccess();

            // Linked from the loading screen: nothing else moves the game on from there.
            var state = GameStateManager.Current;
            if (state != null && state.Type == GameStateType.Initializing && Singleton<GameManager>.instance.IsInitialized)
                Singleton<GameManager>.instance.CheckIfGoToMainMenu();
        });
    }

    /// <summary>
    /// The one-time Facebook reward is claimed once the profile is in (CheckFBReward skips it
    /// when it was used already).
    /// </summary>
    private static void ClaimFacebookRewardWhenProfileLoads()
    {
        var profiles = Singleton<UserProfileManager>.instance;
        Action<UserProfile> claim = null;
        claim = user =>
        {
            profiles.OnCurrentUserInitialize -= claim;
            profiles.CheckFBReward();
        };
        profiles.OnCurrentUserInitialize += claim;
    }

    /// <summary>
    /// Facebook sign-in failed. A link just reports it; at start the player goes on as a guest.
    /// </summary>
    private static void OnFacebookFailed(bool linking, string message)
    {
        Debug.Log("[PlayFabLoginCalls] Facebook sign-in failed: " + message);
        _facebookRunning = null;

        if (linking)
        {
            if (OnFBLoginFail != null)
                OnFBLoginFail();
            return;
        }

        _signingIn = null;
        CurrentScene.UseFacebookToLogin = false;
        if (OnFBLoginFail != null)
            OnFBLoginFail();
        StartSocialLogin();
    }

    #endregion
}
