/*
 * Drives the in-match HUD. Awake builds the emoticon buttons and subscribes to language changes,
 * which OnDestroy undoes. Init, run from Show, subscribes to the GameManager's turn and
 * missed-shot events, stores the GameInfo and replays the current turn one frame later; Hide
 * closes the dropdowns and unsubscribes. Each turn change updates the avatar pulse, the tutorial,
 * both players' HasTurn flags, and a coroutine that copies the turn timer into TimeLeft every
 * frame. The back button closes one open element per press, in a fixed priority order.
 */
using Assets.Scripts.GameModels;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.new_UI;
using Assets.Scripts.new_UI.Menu;
using Assets.Scripts.RoutineRunner.Task;
using Foundation.Databinding;
using ZenleRix;
using Foundation;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIScreenInGame : UIScreen
{
    [SerializeField]
    private RectTransform _localAvatarRect;
    private GameInfo _gameInfo;
    public GameInfo GameInfo
    {
        get { return _gameInfo; }
        private set
        {
            _gameInfo = value;
            NotifyProperty("GameInfo", value);
        }
    }

    public ObservableList<EmoticonButton> Emoticons = new ObservableList<EmoticonButton>();

    private UITutorial _tutorial;
    public UITutorial Tutorial { get { return _tutorial ?? (_tutorial = GetComponentInChildren<UITutorial>(true)); } }

    private UITutorialInfo _tutorialInfo;
    public UITutorialInfo TutorialInfo { get { return _tutorialInfo ?? (_tutorialInfo = GetComponentInChildren<UITutorialInfo>(true)); } }

    private EmoticonSelectionPanel _emoticonSelectionPanel;
    public EmoticonSelectionPanel EmoticonSelectionPanel { get { return _emoticonSelectionPanel ?? (_emoticonSelectionPanel = GetComponentInChildren<EmoticonSelectionPanel>(true)); } }

    private InGameDropDownPanel _inGameDropDownPanel;
    public InGameDropDownPanel InGameDropDownPanel { get { return _inGameDropDownPanel ?? (_inGameDropDownPanel = GetComponentInChildren<InGameDropDownPanel>(true)); } }

    private float _timeLeft;
    public float TimeLeft
    {
        get { return _timeLeft; }
        set
        {
            _timeLeft = value;
            NotifyProperty("TimeLeft", value);
        }
    }

    /// <summary>
    /// Both speech bubble getters return empty; bubble text reaches bindings only as the value
    /// passed to NotifyProperty.
    /// </summary>
    public string LocalSpeechBubbleText
    {
        get
        {
            return string.Empty;
        }
    }

    public string OpponentSpeechBubbleText
    {
        get
        {
            return string.Empty;
        }
    }

    public string NetworkInfoBubbleText
    {
        get;
        set;
    }


    public string MissedTurnBubbleText
    {
        get;
        set;
    }

    private IEnumerator _updateTimerCoroutine;
    #region UIScreen Implementation
    protected override void Awake()
    {
        base.Awake();
        EmoticonSelectionPanel.gameObject.SetActive(false);

        // The bound is inclusive, giving 11 buttons with ids "Basic_EmotePack.text_0" to
        // "Basic_EmotePack.text_10"; each id doubles as its localization key.
        for (int i = 0; i <= 10; i++)
        {
            string emoticonId = "Basic_EmotePack.text_" + i;
            var emoticonButton = new EmoticonButton();
            emoticonButton.Id = emoticonId;
            emoticonButton.Text = LocalizationService.Instance.Get(emoticonId);
            emoticonButton.Callback = OnEmoticonClick;
            Emoticons.Add(emoticonButton);
        }

        LocalizationService.OnLanguageChanged += OnLanguageChanged;
    }

    protected override void Init(object args)
    {
        // Handlers are added on every Init and removed only in Hide, and C# events keep
        // duplicates, so Show needs a Hide before the next Show.
        ZenleRix.Singleton<GameManager>.instance.onTurnChanged += OnTurnChanged;
        ZenleRix.Singleton<GameManager>.instance.onPlayerForgotToShot += ShowMissedTurnText;
        if (args is GameInfo)
        {
            GameInfo = args as GameInfo;
            // OnTurnChanged reads _gameInfo, so a GameInfo must arrive before any turn event; the
            // player type is captured now and applied at the end of the frame.
            StartCoroutine(DelayedFirstTurnChanged(ZenleRix.Singleton<GameManager>.instance.currentPlayer.Type));
        }

        // NetworkInfoBubbleText starts null and ShowNetworkInfoCustomMessage skips equal values,
        // so this notifies only when an earlier message is still showing.
        ShowNetworkInfoCustomMessage(null);
    }

    public override void Hide()
    {
        base.Hide();
        CloseDropDowns();

        ZenleRix.Singleton<GameManager>.instance.onTurnChanged -= OnTurnChanged;
        ZenleRix.Singleton<GameManager>.instance.onPlayerForgotToShot -= ShowMissedTurnText;
    }
    #endregion
    #region Private Methods

    private IEnumerator DelayedFirstTurnChanged(PlayerType type)
    {
        yield return new WaitForEndOfFrame();
        OnTurnChanged(type);
    }

    /// <summary>
    /// The argument is treated as a key: its localized text goes to the local bubble and the key
    /// itself is sent to the opponent.
    /// </summary>
    private void OnEmoticonClick(string text)
    {
        NotifyProperty("LocalSpeechBubbleText", LocalizationService.Instance.Get(text));
        ZenleRix.Singleton<GameManager>.instance.LocalPlayer.SendPlayerMessage(text);
        EmoticonSelectionPanel.Hide();
    }

    public void ShowClockIsTicking()
    {
        NotifyProperty("LocalSpeechBubbleText", LocalizationService.Instance.Get("Text.Tutorial.ClockIsTicking"));
    }

    public void ShowMissedTurnText()
    {
        MissedTurnBubbleText = LocalizationService.Instance.Get("Text.TurnTimeOut");
        NotifyProperty("MissedTurnBubbleText", MissedTurnBubbleText);
    }

    public void ShowNetworkInfoCustomMessage(string text)
    {
        if (NetworkInfoBubbleText == text)
        {
            return;
        }
        NetworkInfoBubbleText = text;
        NotifyProperty("NetworkInfoBubbleText", text);
    }

    private void OnTurnChanged(PlayerType type)
    {
        if (_gameInfo.LocalPlayer.Type == type)
        {
            // The scale is reset before each tween so repeated turns do not compound; the
            // ping-pong grows to 1.2 over 0.3 seconds and comes back once.
            _localAvatarRect.localScale = Vector3.one;
            LeanTween.scale(_localAvatarRect.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.3f).setLoopPingPong(1).setEaseInQuad();
            Tutorial.ShowDelayed();
        }
        else
        {
            Tutorial.Hide();
        }
        // Each flag is set by matching type, so exactly one side holds the turn when the type
        // matches one of them.
        _gameInfo.LocalPlayer.HasTurn = _gameInfo.LocalPlayer.Type == type;
        _gameInfo.OpponentPlayer.HasTurn = _gameInfo.OpponentPlayer.Type == type;

        // Only one timer coroutine runs at a time; while the FTUE is active none is started, and
        // TimeLeft keeps its last value.
        if (_updateTimerCoroutine != null)
        {
            StopCoroutine(_updateTimerCoroutine);
            _updateTimerCoroutine = null;
        }

        if (!ZenleRix.Singleton<GameManager>.instance.IsFTUEActive)
        {
            StartCoroutine(_updateTimerCoroutine = UpdateTimerCoroutine());
        }

        if (ZenleRix.Singleton<GameManager>.instance.GameLogic.ShowTurnMessage)
        {
            ShowTurnInfoText(_gameInfo.LocalPlayer.HasTurn);
        }
    }

    void OnWrongTurnClicked()
    {
        ShowTurnInfoText(false, true);
    }

    private void OnLanguageChanged(LocalizationService localizationService)
    {
        foreach (EmoticonButton emoticon in Emoticons)
        {
            emoticon.Text = LocalizationService.Instance.Get(emoticon.Id);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The language event is static and holds a reference to this screen, so it is released
        // here rather than in Hide.
        LocalizationService.OnLanguageChanged -= OnLanguageChanged;
    }
    #endregion
    #region Public Methods
    public void OnShowEmoticonPanelClick()
    {
        EmoticonSelectionPanel.Show();
    }

    public void OnShowInGameDropDownPanelClick()
    {
        InGameDropDownPanel.OnOpenDropDownPanel();
    }

    public void OnCloseDropDownsButtonClick()
    {
        CloseDropDowns();

        // Closing the dropdowns during the opponent's turn reminds the player whose turn it is,
        // without stacking reminders.
        if (!ZenleRix.Singleton<GameManager>.instance.LocalPlayer.HasTurn)
        {
            ShowTurnInfoText(false, true);
        }
    }

    /// <summary>
    /// Returns true if either panel was open, which lets OnBackButtonPress spend a press on closing
    /// them.
    /// </summary>
    public bool CloseDropDowns()
    {
        bool anyDropdownOpened = false;

        if (EmoticonSelectionPanel.gameObject.activeSelf)
        {
            EmoticonSelectionPanel.Hide();
            anyDropdownOpened = true;
        }

        if (InGameDropDownPanel.gameObject.activeSelf)
        {
            InGameDropDownPanel.OnCloseDropDownPanel();
            anyDropdownOpened = true;
        }

        return anyDropdownOpened;
    }
    #endregion
    #region Animators

    UIFloatText _lastFloatText = null;
    private void ShowTurnInfoText(bool isLocal, bool doNotStack = false)
    {
        // A non-stacking request is skipped while any earlier float text is still referenced;
        // normal turn messages always create a new one.
        if (doNotStack && _lastFloatText != null)
        {
            return;
        }

        _lastFloatText = UIFloatText.Instantiate(ZenleRix.Singleton<UIScreenManager>.instance.GetTopScreenRect());
        if (!isLocal)
        {
            ZenleRix.Singleton<SoundManager>.instance.PlaySound(SoundId.Turn_Opponent);
            _lastFloatText.Show(LocalizationService.Instance.Get("Text.OpponentsTurn"), new Color(0.5f, 0.17578125f, 0.203125f, 0.5f), 300f);
        }
        else
        {
            ZenleRix.Singleton<SoundManager>.instance.PlaySound(SoundId.Turn_Local);
            _lastFloatText.Show(LocalizationService.Instance.Get("Text.YourTurn"), -300f);
        }
    }

    #endregion

    #region Routines
    private IEnumerator UpdateTimerCoroutine()
    {
        var timer = ZenleRix.Singleton<GameManager>.instance.GameLogic.Timer;
        while (true)
        {
            TimeLeft = timer.TimeLeftForTurn01;
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion

    #region Back Button
    /// <summary>
    /// Each step returns once it acts: dropdowns, then the game result window, the level-up window
    /// and the top window; only when none is open does the press reach the exit button handler.
    /// </summary>
    public override void OnBackButtonPress()
    {
        if (CloseDropDowns())
        {
            return;
        }

        var gameResultWindow = ZenleRix.Singleton<UIWindowManager>.instance.GetWindow<UIWindowGameResult>(UIWindowId.GameResult);
        if (gameResultWindow.isActiveAndEnabled)
        {
            gameResultWindow.OnBackButtonClick();
            return;
        }

        var lvlUpEffectWindow = ZenleRix.Singleton<UIWindowManager>.instance.GetWindow<UIWindowLevelUp>(UIWindowId.LevelUp);
        if (lvlUpEffectWindow.isActiveAndEnabled)
        {
            lvlUpEffectWindow.OnCloseButtonClick();
            return;
        }

        if (ZenleRix.Singleton<UIWindowManager>.instance.CloseTop(isBackClosing: true))
        {
            return;
        }

        InGameDropDownPanel.OnExitButtonClick();
    }
    #endregion
}
