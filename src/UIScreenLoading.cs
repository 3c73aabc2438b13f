/*
 * Runs the loading and login screen. Show subscribes to the game-initialized and
 * Facebook-login-failure events, and Hide removes both. IsLoading is true on every Init and turns
 * false once the game initializes, or when a Facebook login fails without Facebook being the
 * chosen method. When Facebook or guest login is chosen and the user is logged in, initialization
 * hands off to the GameManager's main-menu check.
 */
using Foundation.Databinding;
using ZenleRix;
using UnityEngine;

public class UIScreenLoading : UIScreen
{
    private bool _isLoading = true;
    public bool IsLoading
    {
        get { return _isLoading; }
        set
        {
            _isLoading = value;
            NotifyProperty("IsLoading", value);
        }
    }
    #region UIScreen Implementation
    public override void Show(object args)
    {
        base.Show(args);
        ZenleRix.Singleton<GameManager>.instance.onGameInitialized += OnGameInitialized;
        PlayFabLoginCalls.OnFBLoginFail += OnFBLoginFail;
    }

    protected override void Init(object args)
    {
        IsLoading = true;
    }

    private void OnGameInitialized()
    {
        var user = ZenleRix.Singleton<UserProfileManager>.instance.CurrentUser;
        IsLoading = false;

        if (ZenleRix.Singleton<LoginManager>.instance.UseFacebookToLogin || ZenleRix.Singleton<LoginManager>.instance.UseGuestToLogin)
        {
            if (ZenleRix.Singleton<UserProfileManager>.instance.IsLogIn)
            {
                ZenleRix.Singleton<GameManager>.instance.CheckIfGoToMainMenu();
            }
        }
    }

    public void OnLoginWithFacebookClick()
    {
        IsLoading = true;
        ZenleRix.Singleton<LoginManager>.instance.LinkAccountWithFacebook();
    }

    private void OnFBLoginFail()
    {
        if (!ZenleRix.Singleton<LoginManager>.instance.UseFacebookToLogin)
        {
            IsLoading = false;
        }

    }

    public override void Hide()
    {
        base.Hide();
        ZenleRix.Singleton<GameManager>.instance.onGameInitialized -= OnGameInitialized;
        PlayFabLoginCalls.OnFBLoginFail -= OnFBLoginFail;
    }

    public void OnPlayAsGuestClick()
    {
        // When logged out, this click only starts login and shows loading without setting the
        // guest flag; a click once logged in sets the flag and proceeds.
        if (!ZenleRix.Singleton<UserProfileManager>.instance.IsLogIn)
        {
            ZenleRix.Singleton<LoginManager>.instance.StartLogInProcedure();
            IsLoading = true;
            return;
        }

        ZenleRix.Singleton<LoginManager>.instance.UseGuestToLogin = true;
        ZenleRix.Singleton<GameManager>.instance.CheckIfGoToMainMenu();
    }


    public override void OnBackButtonPress()
    {
        // Back presses are ignored while loading; otherwise they close the top window, or ask to
        // confirm exit if none was open.
        if (IsLoading)
        {
            return;
        }
        
        if (ZenleRix.Singleton<UIWindowManager>.instance.CloseTop(isBackClosing: false))
        {
            return;
        }

        ZenleRix.Singleton<UIWindowManager>.instance.ShowExitConfirmation();
    }
    #endregion
}
