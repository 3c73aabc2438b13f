/*
 * A settings window that edits a UserProfileSettings object: sound, language and, while Facebook
 * is linked, two status flags. Initialize shows the standard toggles, hides the iOS ones and loads
 * the values. The click handlers change only local fields and toggles; CloseInstantly writes them
 * back. Sound is also applied to SoundManager at once, and language to the localization service.
 * The Facebook button links or unlinks the account and shows a wait overlay until
 * OnFacebookLinkRefresh sets the callback flag.
 */
using System.Collections.Generic;
using Assets.Scripts.User;
using ZenleRix;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowSettings : UIWindow
{
	[SerializeField]
	private CustomToggle _soundToggle;

	[SerializeField]
	private CustomToggle _myStatusToggle;

	[SerializeField]
	private CustomToggle _friendsStatusToggle;

    [SerializeField]
    private CustomToggle _iOSSoundToggle;

    [SerializeField]
    private CustomToggle _iOSMyStatusToggle;

    [SerializeField]
    private CustomToggle _iOSFriendsStatusToggle;

    public CustomToggle SoundToggle { get { return _soundToggle; } }
	public CustomToggle MyStatusToggle { get { return _myStatusToggle; } }
	public CustomToggle FriendsStatusToggle { get { return _friendsStatusToggle; } }

    private bool _facebookCallbackCame;
    
    private bool _soundIsOn;
	private bool _myStatusOn;
	private bool _friendsStatusOn;

    /// <summary>
    /// Kept from Initialize and written in CloseInstantly, so Initialize must run before the window
    /// closes.
    /// </summary>
    private UserProfileSettings _settings;

	/// <summary>
	/// The order of this list is the order OnChangeLanguageClick cycles through.
	/// </summary>
	List<string> _languages = new List<string>{ "en", "pl", "pt" };
	string _currentLanguage = "en";

	public string CurrentLanguage
	{
		get { return _currentLanguage; }
		set
		{
			_currentLanguage = value;
			// Loads the flag sprite by language code; for example, "pl" loads "Flags/pl" from
			// Resources.
			Flag = Resources.Load<Sprite>("Flags/" + value);
		}
	}

	Sprite _flag;


	public Sprite Flag
	{
		get { return _flag; }
		set 
		{
			_flag = value; 
			NotifyProperty("Flag", value);
		}
	}

	private bool _fbLinked;
	public bool FBLinked
	{
		get { return _fbLinked; }
		set
		{
			_fbLinked = value;
			NotifyProperty("FBLinked", value);
		}
	}

	public void Initialize(UserProfileSettings settings)
    {
        _iOSSoundToggle.gameObject.SetActive(false);
        _iOSMyStatusToggle.gameObject.SetActive(false);
        _iOSFriendsStatusToggle.gameObject.SetActive(false);

        _soundToggle.gameObject.SetActive(true);
        _myStatusToggle.gameObject.SetActive(true);
        _friendsStatusToggle.gameObject.SetActive(true);

        _settings = settings;

		_soundIsOn = settings.Sound;
		SoundToggle.SetInstant(_soundIsOn);
		CurrentLanguage = settings.Language;

		FBLinked = LoginManager.instance.UseFacebookToLogin;
		// The status fields and toggles are loaded only when linked; otherwise they keep whatever
		// values they had before.
		if (FBLinked)
		{
			_myStatusOn = _settings.MyStatus;
			MyStatusToggle.SetInstant(_myStatusOn);
			_friendsStatusOn = _settings.FriendStatus;
			FriendsStatusToggle.SetInstant(_friendsStatusOn);
		}
	}

    public override void CloseInstantly()
    {
        // Language and sound are always saved. The two status flags are saved only while Facebook
        // is linked.
        _settings.Language = CurrentLanguage;
        _settings.Sound = _soundIsOn;

		if (FBLinked)
		{
			_settings.MyStatus = _myStatusOn;
			_settings.FriendStatus = _friendsStatusOn;
		}

		base.CloseInstantly();
    }

    public void OnSoundButtonClick()
	{
		_soundIsOn = !_soundIsOn;
		// Sound takes effect at once but reaches the settings object only on close.
		SoundManager.instance.SoundEnabled = _soundIsOn;
		SoundToggle.SetAnimated(_soundIsOn);
	}

	public void OnShowMyStatusButtonClick()
	{
		_myStatusOn = !_myStatusOn;
		MyStatusToggle.SetAnimated(_myStatusOn);
	}

	public void OnReceiveFriendStatusButtonClick()
	{
		_friendsStatusOn = !_friendsStatusOn;
		FriendsStatusToggle.SetAnimated(_friendsStatusOn);
	}

	public void OnChangeLanguageClick(bool direction)
	{
		var index = _languages.IndexOf(CurrentLanguage);
		var desiredIndex = index + (direction ? 1 : -1);
		// Wraps at both ends. From "pt" (index 2), forward gives 3, which becomes 0 ("en"). From
		// "en", back gives -1, which becomes 2 ("pt"). An unknown language has index -1, so
		// forward gives "en" and back gives -2, which becomes "pt".
		desiredIndex = desiredIndex < 0 ?
			_languages.Count - 1 : desiredIndex >= _languages.Count ?
			0 : desiredIndex;

		CurrentLanguage = _languages[desiredIndex];
		Foundation.LocalizationService.Instance.SetLanguage(CurrentLanguage);
	}

	public void OnFacebookLogoutClick()
	{
	    _facebookCallbackCame = false;
	    // The overlay stays up until _facebookCallbackCame turns true.
	    UIWaitForCondition.Instantiate(() => _facebookCallbackCame, null, UIScreenManager.instance.GetTopScreenRect().transform);

	    if (FBLinked)
		{
		    // The unlink result is not inspected; any reply refreshes the state.
		    LoginManager.instance.UnlinkFacebook((result) =>
		    {
		        OnFacebookLinkRefresh();
		    });
		}
		else
		{
			LoginManager.instance.LinkAccountWithFacebook();
			// Both success and failure lead to the refresh, which removes these handlers, so each
			// link attempt refreshes once.
			PlayFabLoginCalls.OnFBLinkSuccess += OnFacebookLinkRefresh;
			PlayFabLoginCalls.OnFBLoginFail += OnFacebookLinkRefresh;
		}
	}

	private void OnFacebookLinkRefresh()
	{
	    _facebookCallbackCame = true;
        // The linked state is read again from LoginManager after either outcome, and the status
        // toggles are reloaded if linked.
        FBLinked = LoginManager.instance.UseFacebookToLogin;
		if (FBLinked)
		{
		    _myStatusOn = _settings.MyStatus;
		    MyStatusToggle.SetInstant(_myStatusOn);
		    _friendsStatusOn = _settings.FriendStatus;
		    FriendsStatusToggle.SetInstant(_friendsStatusOn);
        }
		// Also runs after an unlink, where no handlers were added; removing an absent handler has
		// no effect.
		PlayFabLoginCalls.OnFBLinkSuccess -= OnFacebookLinkRefresh;
		PlayFabLoginCalls.OnFBLoginFail -= OnFacebookLinkRefresh;
	}
    

	public void OnTutorialReplayClick()
	{
		// The window closes before the tutorial starts.
		Close();
		GameManager.instance.StartTutorial();
	}

	public void OnPrivacyPolicyClick()
	{
		Application.OpenURL("http://m.legal.example/privacy");
	}

	public void OnTermsAndConditionsClick()
	{
		Application.OpenURL("http://m.legal.example/terms");
	}

	public void OnSupportClick()
	{
	    Application.OpenURL("https://support.legal.example/hc/en-us/requests/new");
    }
}
