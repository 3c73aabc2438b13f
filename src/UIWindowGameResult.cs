/*
 * Presents the end-of-match result window and its animated sequence. Initialize stores the current
 * user profile, the game info and the experience, and notifies bound views of each. Open hides the
 * XP text and the prize and rematch panels, then starts the animations one frame later. The prize
 * panel pops in while the XP label fades and moves, the winner's coin growth is notified, and then
 * the prize panel shrinks and the rematch button appears. Closing clears both click subscribers.
 */
using Foundation;
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using Assets.Scripts.GameModels;
using Assets.Scripts.Managers;
using Assets.Scripts.User;

public class UIWindowGameResult : UIWindow
{
    [SerializeField]
    private TextMeshProUGUI _xpText;
    [SerializeField]
    private RectTransform _xpRect;
    [SerializeField]
    private RectTransform _xpRectTo;
    [SerializeField]
    private RectTransform _xpRectFrom;
    [SerializeField]
    private RectTransform _localPlayerRect;
    [SerializeField]
    private RectTransform _localPlayerRectTo;
    [SerializeField]
    private RectTransform _localPlayerRectFrom;
    [SerializeField]
    private RectTransform _opponentPlayerRect;
    [SerializeField]
    private RectTransform _opponentPlayerRectTo;
    [SerializeField]
    private RectTransform _opponentPlayerRectFrom;
    [SerializeField]
    private RectTransform _prizeRect;
    [SerializeField]
    private RectTransform _rematchRect;

    private UserProfile _userProfile;
    private int _experience;

    public GameInfo GameInfo;

    public event Action onRematchClick;
    public event Action onBackButtonClick;

    public UserProfile UserProfile
    {
        get { return _userProfile; }
        private set 
        { 
            _userProfile = value;
            NotifyProperty("UserProfile", value);
        }
    }
    public int Experience
    {
        get { return _experience; }
        set 
        {
            _experience = value; 
            NotifyProperty("Experience", value);
        }
    }
    /// <summary>
    /// Always returns 0. The actual growth amount is pushed through NotifyProperty in
    /// PrizeAnimation.
    /// </summary>
    public int OpponentPlayerCoinGrowth
    {
        get { return 0; }
    }
    public int LocalPlayerCoinGrowth
    {
        get { return 0; }
    }

    public void Initialize(GameInfo gameInfo, int experience)
    {  
        UserProfile = UserProfileManager.instance.CurrentUser;
        GameInfo = gameInfo;
        Experience = experience;
    }

    public override void Open()
    {
        // The XP text starts fully transparent, so nothing shows before the animation starts a
        // frame later.
        SetTextAlpha(0f);
        _prizeRect.gameObject.SetActive(false);
        _rematchRect.gameObject.SetActive(false);

        base.Open();

        // Stopping earlier coroutines keeps a reopen from running two prize sequences at once.
        StopAllCoroutines();
        StartCoroutine(WaitFrameToAnimate());
    }

    public override void Close()
    {
        base.Close();

        // Subscribers are dropped after closing, so handlers from an earlier match never fire and
        // each opener must subscribe again.
        onRematchClick = null;
        onBackButtonClick = null;
    }

    private IEnumerator WaitFrameToAnimate()
    {
        // Animations begin only after the frame in which the window opened has finished.
        yield return new WaitForEndOfFrame();
        StartAnimation();
    }

    private void StartAnimation()
    {
        ShowPrizePanel();
        XPAnimation();
        StartCoroutine(PrizeAnimation());
    }

    private void ShowPrizePanel()
    {
        _prizeRect.gameObject.SetActive(true);
        _prizeRect.localScale = Vector3.zero;
        LeanTween.scale(_prizeRect.gameObject, Vector3.one, 0.3f).setEaseOutBack();
    }

    private void HidePrizePanel()
    {
        // ShowRematchButton runs only after the shrink completes, so the prize panel and the
        // rematch button never show together.
        LeanTween.scale(_prizeRect.gameObject, Vector3.zero, 0.3f).setEaseInBack().setOnComplete(ShowRematchButton);
    }

    private void ShowRematchButton()
    {
        SoundManager.instance.PlaySound(SoundId.Rematch_Appear);

        _prizeRect.gameObject.SetActive(false);
        _rematchRect.gameObject.SetActive(true);
        _rematchRect.localScale = Vector3.zero;
        LeanTween.scale(_rematchRect.gameObject, Vector3.one, 0.3f).setEaseOutBack();
    }

    private void HideRematchButton()
    {
        LeanTween.scale(_rematchRect.gameObject, Vector3.zero, 0.3f).setEaseInBack().setOnComplete(() =>
        {
            _rematchRect.gameObject.SetActive(false);
        });
    }

    private void XPAnimation()
    {
        // Alpha jumps to 1 and eases to 0 over 2.5 seconds, so the XP label appears at once and
        // fades while it moves from the From anchor to the To anchor.
        LeanTween.value(1f, 0f, 2.5f).setEaseInQuart().setOnUpdate(SetTextAlpha);
        _xpRect.position = _xpRectFrom.position;
        LeanTween.move(_xpRect.gameObject, _xpRectTo, 2.5f);
    }

    private IEnumerator PrizeAnimation()
    {
        // Measured from the start of the animation, the coins sound plays at 0.5 s, the prize
        // panel starts shrinking at 3.2 s, and the rematch button starts appearing at about 3.5 s.
        yield return new WaitForSeconds(0.5f);
        SoundManager.instance.PlaySound(SoundId.Coins);

        // Coin growth is reported for whichever side won, and the amount is the game's Prize in
        // both cases.
        if (GameInfo.LocalPlayer.IsWinner)
        {
            NotifyProperty("LocalPlayerCoinGrowth", GameInfo.Prize);
        }
        else
        {
            NotifyProperty("OpponentPlayerCoinGrowth", GameInfo.Prize);
        }
        yield return new WaitForSeconds(2.7f);

        HidePrizePanel();
    }

    private void SetTextAlpha(float alpha)
    {
        var color = _xpText.color;
        color.a = alpha;
        _xpText.color = color;
    }

    public void OnBackButtonClick()
    {
        // Subscribers are called before the window closes, because Close clears them.
        if (onBackButtonClick != null)
        {
            onBackButtonClick();
        }
        Close();
    }

    public void OnRematchButtonClick()
    {
        // A rematch needs soft currency at least equal to the current arena's entry fee. For
        // example, 90 against a fee of 100 opens the not-enough-funds window instead of starting a
        // rematch.
        if(UserProfileManager.instance.CurrentUser.Inventory.SoftCurrency < ArenaManager.instance.CurrentArena.EntryFee)
        {
            UIWindowNotEnoughFunds window = ZenleRix.Singleton<UIWindowManager>.instance.GetWindow<UIWindowNotEnoughFunds>(UIWindowId.NotEnoughFunds);
            // The delegate opens the shop initialized with the SCPack item class.
            window.Initialize(false, delegate()
            {
                UIWindowShop shop = ZenleRix.Singleton<UIWindowManager>.instance.GetWindow<UIWindowShop>(UIWindowId.Shop);
                shop.Initialize(ItemClass.SCPack);
                shop.Open();
            });
            window.Open();
        }
        else
        {
            // The rematch button shrinks and deactivates while the subscribers start the rematch.
            HideRematchButton();
            if (onRematchClick != null)
            {
                onRematchClick();
            }
        }
    }
}
