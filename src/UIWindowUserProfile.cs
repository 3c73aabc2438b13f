/*
 * Shows a user profile, the release version and the Google Play sign-in state. Initialize sets the
 * profile and reads the sign-in flag from LoginManager. Sign-out clears both the window flag and
 * LoginManager's flag, then signs out of Play Games. When the app regains focus, a coroutine waits
 * one frame. If LoginManager still expects Google Play but Play Games is not authenticated, it
 * clears the flags and signs out.
 */
using System.Collections;
using Assets.Scripts.User;
using ZenleRix;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class UIWindowUserProfile : UIWindow
{
    private UserProfile _userProfile;
    private bool _isSignedToGooglePlay;

    public UserProfile UserProfile
    {
        get { return _userProfile; }
        set
        {
            _userProfile = value;
            NotifyProperty("UserProfile", value);
        }
    }

    public string GameVersion
    {
        get { return BuildInfo.instance.ReleaseVersion; }
    }

	public bool IsSignedToGooglePlay 
	{ 
		get { return _isSignedToGooglePlay; }
		set 
		{ 
			_isSignedToGooglePlay = value;
			NotifyProperty("IsSignedToGooglePlay", value);
		}
	}

	public void Initialize(UserProfile userProfile)
    {
        UserProfile = userProfile;
        IsSignedToGooglePlay = LoginManager.instance.UseGooglePlayServices;
    }

    public void OnAvatarClick()
    {
        var window = UIWindowManager.instance.GetWindow<UIWindowShop>(UIWindowId.Shop);
        // Opens the shop window initialized to the avatar item class.
        window.Initialize(ItemClass.Avatar);
        window.Open();
    }

	public void OnGooglePlaySignOutClick()
	{
	    // The chained assignment sets LoginManager's flag to false first, then gives the window
	    // property the same value.
	    IsSignedToGooglePlay = LoginManager.instance.UseGooglePlayServices = false;
        PlayGamesPlatform.Instance.SignOut();
	}

	public void OnPlayServicesClick()
	{
		LoginManager.instance.LinkAccountWithGooglePlayOrGamecenter();
	}

    private void OnApplicationFocus(bool focus)
    {
        if(!focus)
            return;

        StartCoroutine(WaitToCheckIfGPAuthenticated());
    }

    private IEnumerator WaitToCheckIfGPAuthenticated()
    {
        // One frame is skipped before the authentication state is checked.
        yield return null;
        if (LoginManager.instance.UseGooglePlayServices && !PlayGamesPlatform.Instance.IsAuthenticated())
        {
            IsSignedToGooglePlay =  LoginManager.instance.UseGooglePlayServices = false;
            PlayGamesPlatform.Instance.SignOut();
        }
    }
}
