/*
 * Wraps one friend's data as bindable properties, and each setter raises a change notification
 * under a key so bound UI refreshes. Initialize copies a FacebookFriendInfo into those properties
 * and, for installed friends, registers a status callback with the friends client. That callback
 * drives IsOnline, which also re-announces BackgroundColor, and may open a challenge popup.
 * Picture downloads lazily on first read. Invite clicks go through a Facebook app request whose
 * callback marks the item invited. CompareTo orders online friends ahead of offline ones.
 */
using Assets.Scripts.Managers;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.User;
using Foundation;
using Foundation.Databinding;
using ZenleRix;
using System;
using System.Collections;
using UnityEngine;
using LocalizationService = Foundation.LocalizationService;

public class FriendItem : Foundation.Databinding.ObservableObject, IComparable
{
    public static Color DefaultItemColor;
    public static Color OnlineItemColor;

    private Sprite _picture;
    public Sprite Picture
    {
        get
        {
            // The first read with no sprite starts LoadPicture and returns null; the flag is never
            // cleared, so repeated reads do not start a second download.
            if (_picture == null && !_pictureIsBeingLoaded)
            {
                _pictureIsBeingLoaded = true;
                StartCoroutine(LoadPicture(_friendInfo.PictureUrl));
            }
            return _picture;
        }

        set
        {
            _picture = value;
            NotifyProperty("Picture", value);
        }
    }

    private string _name;
    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            NotifyProperty("Name", value);
        }
    }
    private string _firstName;
    public string FirstName
    {
        get { return _firstName; }
        set
        {
            _firstName = value;
            NotifyProperty("FirstName", value);
        }
    }

    private bool _isOnline;
    public bool IsOnline
    {
        get { return _isOnline; }
        set
        {
            _isOnline = value;
            NotifyProperty("IsOnline", value);
            // BackgroundColor is derived from IsOnline, so its change is announced here; nothing
            // else notifies it.
            NotifyProperty("BackgroundColor", BackgroundColor);
        }
    }

    private bool _installed;
    public bool Installed
    {
        get { return _installed; }
        set
        {
            _installed = value;
            NotifyProperty("Installed", value);
        }
    }

    private bool _invited;
    public bool Invited
    {
        get { return _invited; }
        set
        {
            _invited = value;
            NotifyProperty("Invited", value);
        }
    }

    private bool _canChallenge;
    public bool CanChallenge
    {
        get { return _canChallenge; }
        set
        {
            _canChallenge = value;
            NotifyProperty("CanChallenge", value);
        }
    }

    private bool _challengeButtonEnabled = true;
    public bool ChallengeButtonEnabled
    {
        get { return _challengeButtonEnabled; }
        set
        {
            _challengeButtonEnabled = value;
            NotifyProperty("ChallengeButtonEnabled", value);
        }
    }

    private int _level;
    public int Level
    {
        // A zero level, the unset default, reads as 1, though the setter stores and notifies the
        // raw value.
        get { return _level == 0 ? 1 : _level; }
        set
        {
            _level = value;
            NotifyProperty("Level", value);
        }
    }

    private int _softCurrency = -1;
    public int SoftCurrency
    {
        get { return _softCurrency; }
        set
        {
            _softCurrency = value;
            // The binding key is "SC", not the property name, so bindings for this value must use
            // that key.
            NotifyProperty("SC", value);
        }
    }

    private int _totalWinnings;
    public int TotalWinnings
    {
        get { return _totalWinnings; }
        set
        {
            _totalWinnings = value;
            NotifyProperty("TotalWinnings", value);
        }
    }

    private bool _totalWinningsInitialized;
    public bool TotalWinningsInitialized
    {
        get { return _totalWinningsInitialized; }
        set
        {
            _totalWinningsInitialized = value;
            NotifyProperty("TotalWinningsInitialized", value);
        }
    }

    private bool _isInviteSent;

    public string PlayFabId
    {
        get
        {
            return _friendInfo.PlayFabId;
        }
    }

    public string FacebookId
    {
        get
        {
            return _friendInfo.FacebookId;
        }
    }

    public Color BackgroundColor { get { return IsOnline ? OnlineItemColor : DefaultItemColor; } }

    public DateTime LastOnlineTime { get; set; }

    private bool _pictureIsBeingLoaded;
    private Assets.Scripts.Managers.FacebookFriendInfo _friendInfo;

    // List helpers-
    private ScrollItemDisabler _scrollItemDisabler;

    /// <summary>
    /// Resets IsOnline to false and CanChallenge to true; only friends with Installed set are
    /// registered under their PlayFabId, so only they receive status changes.
    /// </summary>
    public void Initialize(Assets.Scripts.Managers.FacebookFriendInfo friendInfo)
    {
        _friendInfo = friendInfo;

        Name = _friendInfo.Name;
        FirstName = _friendInfo.FirstName;
        Installed = _friendInfo.Installed;

        IsOnline = false;
        CanChallenge = true;

        if (Installed)
        {
            ZenleRix.Singleton<NetworkManager>.instance.FriendsClient.AddFriend(PlayFabId, OnStatusChangeAction);
        }
    }

    /// <summary>
    /// Each failed request is disposed and retried after two seconds, so the loop ends only when a
    /// response has an empty error.
    /// </summary>
    private IEnumerator LoadPicture(string url)
    {
        WWW www;
        while (true)
        {
            www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                break;
            }

            www.Dispose();
            yield return new WaitForSeconds(2);
        }

        Picture = www.texture.ToSprite();
        www.Dispose();
        NotifyProperty("Picture", Picture);
    }

    /// <summary>
    /// Any status other than Online counts as offline; each Online report opens the challenge
    /// popup, and every report makes the friends manager recompute.
    /// </summary>
    private void OnStatusChangeAction(ExitGames.Client.Photon.LoadBalancing.Player player, BattleBreakLobbyFriendsClient.FriendStatus friendStatus)
    {
        IsOnline = friendStatus == BattleBreakLobbyFriendsClient.FriendStatus.Online;

        if (IsOnline)
        {
            UIWindowArenaChallengePopUp.ShowPopup(new UIWindowArenaChallengePopUp.FiendOnlinePopUpData() { PlayerId = PlayFabId }, true, false);
        }

        ZenleRix.Singleton<FacebookFriendsManager>.instance.RecomputeOnlineFriends();
    }

    public void OnChallengeClick()
    {
        var window = ZenleRix.Singleton<UIWindowManager>.instance.GetWindow<UIWindowArenaChallenge>(UIWindowId.ArenaChallenge);
        window.Initialize(this);
        window.Open();
    }

    public void OnInviteClick()
    {
        // The localized title is a format string that takes the application's product name;
        // FBInviteCallback handles the outcome.
        Facebook.Unity.FB.AppRequest(
            LocalizationService.Instance.Get("Text.FBInviteMessage"),
            new[] { FacebookId },
            maxRecipients: 50,
            data: string.Empty,
            callback: FBInviteCallback,
            title: string.Format(LocalizationService.Instance.Get("Text.FBInviteTitle"), Application.productName));
    }

    private void FBInviteCallback(Facebook.Unity.IAppRequestResult result)
    {
        // Errors are only logged and cancellations ignored; a completed request marks the friend
        // invited, reports one sent invite and logs it.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError(result.Error);
        }
        else if (!result.Cancelled)
        {
            Invited = true;

            BattleBreakGoliath.Instance.FBInvite("sent", 1);
            ZenleRix.Singleton<FacebookFriendsManager>.instance.InvitationLog.LogInvitation(this);
        }
    }


    public static FriendItem FromUserProfile(UserProfile userProfile)
    {
        // FirstName is the text before the first space, so "Ann Lee" gives "Ann" and a one-word
        // name gives the whole name.
        return new FriendItem
        {
            FirstName = userProfile.DisplayName.Split(' ')[0],
            Name = userProfile.DisplayName,
            Level = userProfile.Data.Level,
            Installed = true,
            Picture = userProfile.Settings.CurrentAvatar
        };
    }

    public static FriendItem GetRandom()
    {
        var result = new FriendItem();
        var friendName = string.Empty;
        result.Picture = ResourcesManager.LoadBotAvatarAndName(out friendName);
        result.Name = friendName;
        // The integer overload excludes the upper bound, so levels run from 1 to 49.
        result.Level = UnityEngine.Random.Range(1, 50);
        return result;
    }

    #region IComparable

    /// <summary>
    /// Sorts online friends first, then alphabetically by name.
    /// </summary>
    public int CompareTo(object obj)
    {
        FriendItem otherItem = obj as FriendItem;
        if (otherItem == null)
        {
            throw new ArgumentException("Object is not Preson");
        }

        // false orders before true, so negating puts online items first: this online and the other
        // offline gives 1, returned as -1; ties fall to string.Compare on names.
        var compRes = IsOnline.CompareTo(otherItem.IsOnline);
        if (compRes == 0)
        {
            return string.Compare(_name, otherItem._name); // online status is same - sort by name
        }

        return -compRes;
    }

    #endregion

    public override string ToString()
    {
        return Name + (IsOnline ? " ONLINE" : string.Empty);
    }
}
