/*
 * Queues arena-challenge notices about friends and shows them one at a time in a single pop-up
 * window. Each kind of notice is a PopUpData subclass. It supplies its texts, a Validate check
 * that runs just before display, and accept and cancel actions that call the friends client,
 * PlayFab requests or other windows. ShowPopup is the static entry point: it finds the window
 * through UIWindowManager, drops queued notices for the same player of equal or lower rank,
 * enqueues the new one and may close a weaker notice already on screen for that player. ShowNext
 * dequeues until a notice validates, fills the bound properties and starts a timer that cancels
 * the notice when PopupTime runs out. Every hide calls ShowNext again one frame later, so the
 * queue drains one notice per showing.
 */
using Assets.Scripts.User;
using Assets.Scripts.Audio;
using Assets.Scripts.Managers;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Utilities;
using Core.InitData;
using Foundation;
using ZenleRix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowArenaChallengePopUp : UIWindow
{
    /// <summary>
    /// Base for one queued notice, keyed by PlayerId; subclasses decide the wording, whether the
    /// notice is still worth showing (Validate) and what each button does.
    /// </summary>
    public abstract class PopUpData
    {
        public string ArenaId;
        public string PlayerId;
        FriendItem _friendItem;

        /// <summary>
        /// A lower value ranks higher: ShowPopup removes queued notices of the same player whose
        /// value is equal or greater, and a displayed notice is closed for a new one with a smaller
        /// value; Important is used only as a queue key when ShowPopup is called with important
        /// set.
        /// </summary>
        public enum Type
        {
            Important = -2,
            CantPlay = -1,
            ChallengeAccepted = 0,
            ChallengeReceived = 1,
            PreviouslyChallenged = 2,
            FriendOnline = 3,
            FriendRecentlyOnline = 4,
        }

        public abstract string Text { get; }
        public abstract string OKText { get; }
        public abstract string CancelText { get; }

        public abstract Type PopUpType { get; }
        public PopUpData()
        {
            Debug.Log("crating "+GetType());
        }
        public virtual void OnAcceptClick() { }
        public virtual void OnCancelClick() { }

        /// <summary>
        /// Null when PlayerId is not in the friend list, which the window treats as "no picture
        /// yet".
        /// </summary>
        public Sprite Avatar
        {
            get
            {
                if (FriendItem != null)
                    return FriendItem.Picture;
                return null;
            }
        }

        public string PlayerName
        {
            get
            {
                if (FriendItem != null)
                    return FriendItem.FirstName;
                return null;
            }
        }

        /// <summary>
        /// Looked up lazily by PlayFab id and cached once found; while no match exists the result
        /// stays null and the search repeats on every access.
        /// </summary>
        public FriendItem FriendItem
        {
            get
            {
                return _friendItem ?? (_friendItem = FacebookFriendsManager.instance.FriendItems.FirstOrDefault(s => s.PlayFabId == PlayerId));
            }
        }

        /// <summary>
        /// Called by ShowNext right after dequeuing; returning false skips the notice, and an
        /// override may re-queue something else instead.
        /// </summary>
        public virtual bool Validate()
        {
            return true;
        }
    }

    public class ChallengeReceivedPopUpData : PopUpData
    {
        public bool IsDirect;
        public override string Text
        {
            get
            {
                return string.Format(LocalizationService.Instance.Get("Challenge.Received"), PlayerName.Bold(), LocalizationService.Instance.Get("Arena." + ArenaId + ".Name").Bold());
            }
        }

        public override string OKText
        {
            get
            {
                return LocalizationService.Instance.Get("Text.Accept");
            }
        }

        public override string CancelText
        {
            get
            {
                return LocalizationService.Instance.Get("Text.Reject");
            }
        }

        /// <summary>
        /// If no affordable arena is found, the player is sent to the not-enough-funds window
        /// (whose action opens the shop on SCPack items) and the challenger is told this player
        /// can't play; otherwise a failed response queues an immediate CantPlay notice for the
        /// challenger.
        /// </summary>
        public override void OnAcceptClick()
        {
            var arena = ArenaManager.instance.GetAffordableArena(ArenaId);
            if (arena == null)
            {
                var notEnoughFunds = UIWindowManager.instance.GetWindow<UIWindowNotEnoughFunds>(UIWindowId.NotEnoughFunds);
                notEnoughFunds.Initialize(false, () =>
                {
                    var uiShop = UIWindowManager.instance.GetWindow<UIWindowShop>(UIWindowId.Shop);
                    uiShop.Initialize(ItemClass.SCPack);
                    uiShop.Open();
                });
                notEnoughFunds.Open();

                NetworkManager.instance.FriendsClient.CantPlayRightNow(PlayerId);
                return;
            }

            bool success = NetworkManager.instance.FriendsClient.ResponseToChalange(PlayerId, ArenaId);
            if (!success)
                ShowPopup(new CantPlayPopUpData(PlayerId), true);
            else
                BattleBreakGoliath.Instance.ChallengeEvent(BattleBreakGoliath.ChallengeAction.accepted);
        }

        /// <summary>
        /// Rejecting, or letting the timer run out (ClosePopup calls this too), deletes the stored
        /// challenge and tells the challenger this player can't play now.
        /// </summary>
        public override void OnCancelClick()
        {
            new PlayFabDeleteChallengeRequest(PlayerId).Call();

            NetworkManager.instance.FriendsClient.CantPlayRightNow(PlayerId);
        }

        public override Type PopUpType
        {
            get
            {
                return Type.ChallengeReceived;
            }
        }

        /// <summary>
        /// Three ways to drop the notice: without a lobby connection it is re-queued in 3 seconds;
        /// a sender outside the friend list has no name or picture to show; an offline sender is
        /// turned into a PreviouslyChallenged notice that is only queued (showNow false), so
        /// ShowNext's next pass can pick it up.
        /// </summary>
        public override bool Validate()
        {
            if (!NetworkManager.instance.FriendsClient.IsConnectedToLobby)
            {
                NetworkManager.instance.StartCoroutine(ReAddNotificationInCoupleSeconds());
                Debug.Log("Challenge rescheduled, waiting for lobby");
                return false;
            }
            else if (FriendItem == null)
            {
                // Not in the friend list, so there is no name or picture to show: dropped.
                return false;
            }
            else if (!FriendItem.IsOnline)
            {
                ShowPopup(new PreviouslyChallengedPopUpData { PlayerId = PlayerId }, false);
                return false;
            }

            // When an affordable arena is found, ArenaId is replaced by that arena's id, and that
            // id is the one sent on accept; when none is found the original id is kept and
            // OnAcceptClick shows the funds window.
            var arena = ArenaManager.instance.GetAffordableArena(ArenaId);

            if (arena != null)
                this.ArenaId = arena.Id;

            return true;
        }

        /// <summary>
        /// PopUpData is not a MonoBehaviour, so Validate runs this on NetworkManager;
        /// ShowPopup(this) again clears this player's queued notices of ChallengeReceived rank or
        /// lower before re-queuing.
        /// </summary>
        IEnumerator ReAddNotificationInCoupleSeconds()
        {
            yield return new WaitForSeconds(3);
            ShowPopup(this);
        }
    }

    public class FiendRecentlyOnlinePopUpData : PopUpData
    {
        public override string Text
        {
            get
            {
                return string.Format(LocalizationService.Instance.Get("Challenge.RecentlyOnline"), PlayerName.Bold());
            }
        }

        public override string OKText
        {
            get
            {
                return LocalizationService.Instance.Get("Challenge.Challenge");
            }
        }

        public override string CancelText
        {
            get
            {
                return LocalizationService.Instance.Get("Text.Close");
            }
        }

        /// <summary>
        /// The friend is searched again here rather than taken from the cached FriendItem; the
        /// challenge window is initialised with whatever entry that search returns.
        /// </summary>
        public override void OnAcceptClick()
        {
            var friend = FacebookFriendsManager.instance.FriendItems.FirstOrDefault(s => s.PlayFabId == PlayerId);
            var window = UIWindowManager.instance.GetWindow<UIWindowArenaChallenge>(UIWindowId.ArenaChallenge);
            window.Initialize(friend);
            window.Open();
        }

        /// <summary>
        /// Shown only for a listed friend who can currently be challenged; the base check then
        /// always passes.
        /// </summary>
        public override bool Validate()
        {
            // A player who is not in the friend list can't be challenged, so the notice is dropped.
            if (FriendItem == null || !FriendItem.CanChallenge)
                return false;

            return base.Validate();
        }

        public override Type PopUpType
        {
            get
            {
                return Type.FriendRecentlyOnline;
            }
        }
    }
    public class FiendOnlinePopUpData : PopUpData
    {

        public override string Text
        {
            get
            {
                return string.Format(LocalizationService.Instance.Get("Challenge.Online"), PlayerName.Bold());
            }
        }

        public override string OKText
        {
            get
            {
                return LocalizationService.Instance.Get("Challenge.Challenge");
            }
        }

        public override string CancelText
        {
            get
            {
                return LocalizationService.Instance.Get("Text.Close");
            }
        }

        public override void OnAcceptClick()
        {
            var friend = FacebookFriendsManager.instance.FriendItems.FirstOrDefault(s => s.PlayFabId == PlayerId);
            var window = UIWindowManager.instance.GetWindow<UIWindowArenaChallenge>(UIWindowId.ArenaChallenge);
            window.Initialize(friend);
            window.Open();
        }

        public override Type PopUpType
        {
            get
            {
                return Type.FriendOnline;
            }
        }

        /// <summary>
        /// A missing friend entry does not block this notice, only an entry that is offline or
        /// can't be challenged does; after that, the notice needs the user's FriendStatus setting
        /// on and the game not in gameplay.
        /// </summary>
        public override bool Validate()
        {
            if (FriendItem != null)
            {
                if (!FriendItem.IsOnline || !FriendItem.CanChallenge)
                    return false;
            }
            return UserProfile.Current.Settings.FriendStatus && !(GameStateManager.Current.Type == GameStateType.PlayingGameplay);
        }
    }

    public class ChallengeAcceptedPopUpData : PopUpData
    {
        /// <summary>
        /// Time.time of the latest accept that the friends client reported as successful.
        /// </summary>
        public static float LastAcceptedWithSuccess;

        public override string Text
        {
            get
            {
                return string.Format(LocalizationService.Instance.Get("Challenge.Accepted"), PlayerName.Bold());
            }
        }

        public override string OKText
        {
            get
            {
                return LocalizationService.Instance.Get("Text.Yes");
            }
        }

        public override string CancelText
        {
            get
            {
                return LocalizationService.Instance.Get("Text.No");
            }
        }

        /// <summary>
        /// On success every other queued ChallengeAccepted notice is removed, since only one
        /// accepted challenge can be answered; on failure a CantPlay notice is shown at once.
        /// </summary>
        public override void OnAcceptClick()
        {
            bool success = NetworkManager.instance.FriendsClient.AcceptChalange(PlayerId, ArenaId);

            if (!success)
                ShowPopup(new CantPlayPopUpData(PlayerId), true);
            else
            {
                RemovePopups(PopUpType);
                LastAcceptedWithSuccess = Time.time;
            }

        }

        public override void OnCancelClick()
        {
            new PlayFabDeleteChallengeRequest(PlayerId).Call();

            NetworkManager.instance.FriendsClient.CantPlayRightNow(PlayerId);

        }

        public override Type PopUpType
        {
            get
            {
                return Type.ChallengeAccepted;
            }
        }
        /// <summary>
        /// Dropped, with the challenger told this player can't play, when no affordable arena is
        /// found; otherwise ArenaId becomes that arena's id before OnAcceptClick uses it.
        /// </summary>
        public override bool Validate()
        {
            var arena = ArenaManager.instance.GetAffordableArena(ArenaId);

            if (arena == null)
            {
                NetworkManager.instance.FriendsClient.CantPlayRightNow(PlayerId);
                return false;
            }

            ArenaId = arena.Id;
            return true;
        }
    }

    public class CantPlayPopUpData : PopUpData
    {

        /// <summary>
        /// Private so that a CantPlay notice can't be built without the player id that ShowPopup
        /// and Avatar depend on.
        /// </summary>
        private CantPlayPopUpData() { }
        public CantPlayPopUpData(string playfabId)
        {
            PlayerId = playfabId;
        }

        public override string Text
        {
            get
            {
                return string.Format(LocalizationService.Instance.Get("Challenge.CantPlay"), PlayerName.Bold());
            }
        }

        /// <summary>
        /// Null text makes Init disable the OK button, leaving only Close; with no cancel override,
        /// closing or timing out does nothing beyond hiding.
        /// </summary>
        public override string OKText
        {
            get
            {
                return null;
            }
        }

        public override string CancelText
        {
            get
            {
                return LocalizationService.Instance.Get("Text.Close");
            }
        }

        public override Type PopUpType
        {
            get
            {
                return Type.CantPlay;
            }
        }
    }

    public class PreviouslyChallengedPopUpData : PopUpData
    {

        public override string Text
        {
            get
            {
                return string.Format(LocalizationService.Instance.Get("Challenge.ReceivedButOffline"), PlayerName.Bold());
            }
        }

        public override string OKText
        {
            get
            {
                return LocalizationService.Instance.Get("Challenge.Challenge");
            }
        }

        public override string CancelText
        {
            get
            {
                return LocalizationService.Instance.Get("Text.Close");
            }
        }

        public override void OnAcceptClick()
        {
            var friend = FacebookFriendsManager.instance.FriendItems.FirstOrDefault(s => s.PlayFabId == PlayerId);
            var window = UIWindowManager.instance.GetWindow<UIWindowArenaChallenge>(UIWindowId.ArenaChallenge);
            window.Initialize(friend);
            window.Open();
        }

        /// <summary>
        /// Closing this reminder also deletes the stored challenge, so the same missed challenge is
        /// not reported again.
        /// </summary>
        public override void OnCancelClick()
        {
            new PlayFabDeleteChallengeRequest(PlayerId).Call();

            NetworkManager.instance.FriendsClient.CantPlayRightNow(PlayerId);
        }

        public override Type PopUpType
        {
            get
            {
                return Type.PreviouslyChallenged;
            }
        }
    }

    /// <summary>
    /// Each setter below stores the value and pushes it through NotifyProperty under the property's
    /// own name, so the bound view updates.
    /// </summary>
    string _text;
    public string Text
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value;
            NotifyProperty("Text", value);
        }
    }

    string _OKtext;
    public string OKText
    {
        get
        {
            return _OKtext;
        }
        set
        {
            _OKtext = value;
            NotifyProperty("OKText", value);
        }
    }

    string _Canceltext;
    public string CancelText
    {
        get
        {
            return _Canceltext;
        }
        set
        {
            _Canceltext = value;
            NotifyProperty("CancelText", value);
        }
    }

    bool _okButtonEnabled;
    public bool OKButtonEnabled
    {
        get
        {
            return _okButtonEnabled;
        }
        set
        {
            _okButtonEnabled = value;
            NotifyProperty("OKButtonEnabled", value);
        }
    }
    bool _cancelButtonEnabled;
    public bool CancelButtonEnabled
    {
        get
        {
            return _cancelButtonEnabled;
        }
        set
        {
            _cancelButtonEnabled = value;
            NotifyProperty("CancelButtonEnabled", value);
        }
    }

    Sprite _picture;
    public Sprite Picture
    {
        get
        {
            return _picture;
        }
        set
        {
            _picture = value;
            NotifyProperty("Picture", value);
        }
    }

    /// <summary>
    /// Pending notices keyed by their Type, or by Important when flagged; the notice on screen is
    /// held separately in currentData.
    /// </summary>
    PriorityQueue<PopUpData.Type, PopUpData> queue = new PriorityQueue<PopUpData.Type, PopUpData>();
    PopUpData currentData;

    /// <summary>
    /// Example: with FriendOnline (3) and ChallengeAccepted (0) queued for player A, a new
    /// ChallengeReceived (1) for A removes the FriendOnline entry, keeps the accepted one, and
    /// closes an on-screen FriendOnline for A; the closing comparison uses the notice's own Type
    /// even when important is set.
    /// </summary>
    public static void ShowPopup(PopUpData popUp, bool showNow = true, bool important = false)
    {
        var uiWindow = UIWindowManager.instance.GetWindow<UIWindowArenaChallengePopUp>(UIWindowId.ArenaChallengePopUp);

        uiWindow.queue.Remove(s => s.PlayerId == popUp.PlayerId && s.PopUpType >= popUp.PopUpType);

        uiWindow.queue.Enqueue(popUp, important ? PopUpData.Type.Important : popUp.PopUpType);

        uiWindow.HideIfDisplayingCurrentPlayerbutLowerPriority(popUp.PlayerId, popUp.PopUpType);
        if (showNow)
            uiWindow.ShowNext();
    }

    public static void RemovePopups(PopUpData.Type popUpType)
    {
        var uiWindow = UIWindowManager.instance.GetWindow<UIWindowArenaChallengePopUp>(UIWindowId.ArenaChallengePopUp);

        uiWindow.queue.Remove(s => s.PopUpType == popUpType);
    }

    /// <summary>
    /// Close fires onHiddenEvent, so the queue moves on to the next notice, which can be the one
    /// just added.
    /// </summary>
    void HideIfDisplayingCurrentPlayerbutLowerPriority(string playerId, PopUpData.Type priority)
    {
        if (gameObject.activeSelf && playerId == currentData.PlayerId && priority < currentData.PopUpType)
        {
            Debug.Log(string.Format("Dissmised {0} to show {1}", currentData.PopUpType, priority));

            Close();
        }
    }

    /// <summary>
    /// ShowNext waits for the friend list, so finishing it triggers a pass; reaching the main menu
    /// triggers one more.
    /// </summary>
    void Start()
    {
        onHiddenEvent += OnHiddenEvent;

        FacebookFriendsManager.instance.OnFriendsInitialized += ShowNext;
        GameStateManager.instance.onStateChanged += OnGameStateChanged;
    }

    /// <summary>
    /// Unsubscribes on the first main-menu state, so this flush happens only once; later passes
    /// come from hides and new notices.
    /// </summary>
    void OnGameStateChanged(GameStateType current)
    {
        if (current == GameStateType.MainMenu)
        {
            GameStateManager.instance.onStateChanged -= OnGameStateChanged;
            ShowNext();
        }
    }

    /// <summary>
    /// The next notice is shown one frame later through a coroutine on the manager, because this
    /// window's object may be inactive after hiding and Unity can't run coroutines on an inactive
    /// object.
    /// </summary>
    void OnHiddenEvent(UIWindow uiWindow)
    {
        UIWindowManager.instance.StartCoroutine(ShowNextCorutine());
    }

    IEnumerator ShowNextCorutine()
    {
        yield return 0;
        ShowNext();
    }

    /// <summary>
    /// Does nothing while a notice is on screen, the queue is empty, friends aren't loaded, the
    /// game is initialising or searching for an opponent, or the offline data is outdated; the
    /// queued notices wait for a later call.
    /// </summary>
    public void ShowNext()
    {
        if (queue.IsEmpty() || gameObject.activeInHierarchy || !FacebookFriendsManager.instance.FriendsInitialized)
            return;

        if (GameStateManager.Current.Type == GameStateType.Initializing || GameStateManager.Current.Type == GameStateType.SearchingOpponent || OfflineManager.IsOutdated)
            return;

        var item = queue.Dequeue();

        if (item == null)
        {
            Debug.LogError("Null item in queue");
            return;
        }

        // A rejected notice is discarded and the next one is tried; each recursive call dequeues
        // one item, so the recursion ends by the time the queue is empty, even when Validate
        // queued a replacement.
        if (!item.Validate())
        {
            ShowNext();
            return;
        }

        Init(item);
        Open();

        closePopup = ClosePopup();
        StartCoroutine(closePopup);
    }

    private void Init(PopUpData data)
    {
        currentData = data;
        Picture = data.Avatar;
        Text = data.Text;
        OKText = data.OKText;
        CancelText = data.CancelText;

        // A null label hides or disables its button; only CantPlay returns a null OK text.
        OKButtonEnabled = OKText != null;
        CancelButtonEnabled = CancelText != null;
    }

    /// <summary>
    /// Handle of the running auto-close coroutine, kept so that a button click can stop it before
    /// closing.
    /// </summary>
    IEnumerator closePopup;

    /// <summary>
    /// After PopupTime seconds the notice counts as cancelled: OnCancelClick runs, which for a
    /// received challenge rejects it. While the picture is still null it is read again each frame,
    /// so an avatar that appears later still shows.
    /// </summary>
    IEnumerator ClosePopup()
    {
        float hideTime = InitDataManager.instance.initData.GameConfig.PopupTime;

        float start = Time.time;

        while (Time.time - start < hideTime)
        {
            if (Picture == null)
                Picture = currentData.Avatar;
            yield return 0;
        }

        currentData.OnCancelClick();
        Close();
    }

    /// <summary>
    /// The timer is stopped first, so it can't also fire the cancel action once the accept action
    /// has run.
    /// </summary>
    public void OnAcceptChallengeClick()
    {
        StopCoroutine(closePopup);
        currentData.OnAcceptClick();
        Close();
    }

    public void OnCancelChallengeClick()
    {
        StopCoroutine(closePopup);
        currentData.OnCancelClick();
        Close();
    }
}
