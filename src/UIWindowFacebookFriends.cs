/*
 * Shows two friend lists, installed and invitable, with a search filter and an invite-all action.
 * Open resets the list and the filter and starts the slide-in. Unless both lists are already
 * loaded, it then calls Initialize. Initialize starts two coroutines that poll
 * FacebookFriendsManager until each list is ready, hand that list to the recycled list and set a
 * flag. ShowFriendsOnTweenEnd waits for both flags and for the tween to end before it sets
 * IsInitialized and refreshes the list. The two load flags are never cleared, so later opens skip
 * loading, while IsInitialized is reset on every open and instant close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Managers;
using Assets.Scripts.Multiplayer;
using Facebook.Unity;
using Foundation;
using ZenleRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowFacebookFriends : UIWindow
{
    [SerializeField]
    private TMP_InputField _inputField;

    [SerializeField]
    private FriendRecycledList _friendRecycledList;

    /// <summary>
    /// Both colours are copied into FriendItem's static colour fields when Initialize runs, so
    /// every friend item shares them.
    /// </summary>
    public Color DefaultItemColor;
    public Color OnlineItemColor;
    
    private List<FriendItem> _installedFriends;
    private List<FriendItem> _invitableFriends;

    private bool _isInitialized;
    private string _filterString;
    private bool _wasInitialized;
    /// <summary>
    /// Set by the loading coroutines and never reset, so once both are true, Open and Initialize do
    /// no further loading.
    /// </summary>
    private bool _invitableInitialized;
    private bool _installedInitialized;

    /// <summary>
    /// Each setter stores the value and passes it to NotifyProperty under the property's own name.
    /// </summary>
    public List<FriendItem> InstalledFriends
    {
        get { return _installedFriends; }
        set
        {
            _installedFriends = value;
            NotifyProperty("InstalledFriends", value);
        }
    }

    public List<FriendItem> InvitableFriends
    {
        get { return _invitableFriends; }
        set
        {
            _invitableFriends = value;
            NotifyProperty("InvitableFriends", value);
        }
    }

    /// <summary>
    /// False while the lists load or the window slides in; set true by ShowFriendsOnTweenEnd, and
    /// false again on each Open and CloseInstantly.
    /// </summary>
    public bool IsInitialized
    {
        get { return _isInitialized; }
        set
        {
            _isInitialized = value;
            NotifyProperty("IsInitialized", value);
        }
    }
    
    public string FilterString
    {
        get { return _filterString; }
        set
        {
            _filterString = value;
            NotifyProperty("FilterString", value);
        }
    }

    public override void Open()
    {
        _friendRecycledList.Init();
        IsInitialized = false;
        // Clearing the text and the list filter makes each open start unfiltered; FilterString
        // itself is not touched.
        _inputField.text = string.Empty;
        OnSearchEndEdit(string.Empty);
        base.Open();

        // Started before the early return, so it also runs on a reopen with both lists loaded; it
        // then waits only for the tween.
        StartCoroutine(ShowFriendsOnTweenEnd());
        
        if(_invitableInitialized && _installedInitialized)
            return;
        
        Initialize();
    }

    private IEnumerator ShowFriendsOnTweenEnd()
    {
        // Checked every frame; if either list never arrives, IsInitialized stays false and the
        // list is not refreshed.
        yield return new WaitWhile(() => IsTweening || !(_invitableInitialized && _installedInitialized));

        IsInitialized = true;
        _friendRecycledList.Refresh();
    }

    private void Initialize()
    {
        if(_invitableInitialized && _installedInitialized)
            return;

        FriendItem.DefaultItemColor = DefaultItemColor;
        FriendItem.OnlineItemColor = OnlineItemColor;

        // The two coroutines run independently, so the lists may arrive in either order.
        StartCoroutine(WaitForFriendsCoroutine());
        StartCoroutine(WaitForInvitableFriendsCoroutine());

        // Removed first: a reopen before both lists arrive runs this again.
        FacebookFriendsManager.instance.onOnlineCountChange -= OnOnlineCountChange;
        FacebookFriendsManager.instance.onOnlineCountChange += OnOnlineCountChange;

        
        // Checked on every Initialize call, so the message can show again on a reopen made before
        // both lists arrive.
        if(NetworkManager.instance.FriendsClient.CantConnect)
            NetworkManager.instance.ShowCantConnectToPhoton();
    }

    private void OnOnlineCountChange(int count)
    {
        // The count itself is not used; any change only re-sorts the list by online state.
        _friendRecycledList.UpdateOnlineSorting();
    }
    
    private IEnumerator WaitForInvitableFriendsCoroutine()
    {
        yield return new WaitWhile(() => !FacebookFriendsManager.instance.InvitableFriendsInitialized);
        
        // The recycled list gets a new List copy of the invitable items, not the manager's own
        // list.
        _friendRecycledList.UpdateAllInvitableFriends(new List<FriendItem>(FacebookFriendsManager.instance.InvitableFriendItems));
        _invitableInitialized = true;
    }

    private IEnumerator WaitForFriendsCoroutine()
    {
        yield return new WaitWhile(() => !FacebookFriendsManager.instance.FriendsInitialized);
        
        // Unlike the invitable list, the manager's FriendItems object is passed as it is.
        _friendRecycledList.UpdateAllInstalledFriends(FacebookFriendsManager.instance.FriendItems);
        _installedInitialized = true;
    }

    private void OnSearchEndEdit(string value)
    {
        // Passes the text straight to the recycled list's filter.
        _friendRecycledList.UpdateFilter(value);
    }

    public void OnInviteAllButtonClick()
    {
        // Sends one request to at most 50 friends not yet marked Invited, taken in list order. The
        // recipient cap is also 50. The title is the localized format filled with the product
        // name.
        FB.AppRequest(
            LocalizationService.Instance.Get("Text.FBInviteMessage"),
            FacebookFriendsManager.instance.InvitableFriendItems.Where(s => !s.Invited).Select(s => s.FacebookId).Take(50),
            null,
            null,
            50,
            string.Empty,
            String.Format(LocalizationService.Instance.Get("Text.FBInviteTitle"), Application.productName),
            FBInviteCallback);
    }

    private void FBInviteCallback(IAppRequestResult result)
    {
       if(!string.IsNullOrEmpty(result.Error))
           Debug.LogError(result.Error);
       else if(!result.Cancelled)
       {
           // Recomputes the first 50 uninvited items rather than reading back the sent IDs. It
           // matches the request only if the list order and Invited flags have not changed in
           // between. Example: 120 invitable friends with 30 already invited leaves 90 uninvited,
           // and the first 50 of them are marked.
           var invited =
               FacebookFriendsManager.instance.InvitableFriendItems.Where(s => !s.Invited).Take(50).ToList();
           
           foreach (var friendItem in invited)
               friendItem.Invited = true;
           
           FacebookFriendsManager.instance.InvitationLog.LogInvitation(invited);

           // Reports the number of friends marked, under the label "sent".
           BattleBreakGoliath.Instance.FBInvite("sent", invited.Count);
       }
       else
       {
           Debug.Log("Cancelled");
       }
    }

    public void OnBackButtonClick()
    {
        Close();
    }

    public override void CloseInstantly()
    {
        // Reset so the next open shows the loading state until both lists and the tween are done.
        IsInitialized = false;
        base.CloseInstantly();
    }
}
