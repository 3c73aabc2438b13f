using System;
using Assets.Scripts.GameModels;
using Assets.Scripts.Utilities;
using Foundation;
using ZenleRix;
using UnityEngine;

/// <summary>
/// One side of the board (GameManager.BottomPlayer / TopPlayer), reused by every match. Its parts
/// are child components: rows, balls, drag and shoot handling, the ball counter, the bot's aim,
/// the main ball at the shooting point and the base that takes the balls back. A part left unset
/// in the scene is looked up among the children.
/// </summary>
public class PlayerController : MonoBehaviour
{
    [SerializeField] private PlayerType _type;

    [SerializeField] private RowsManager _rowsManager;
    [SerializeField] private BallsContainer _ballsContainer;
    [SerializeField] private DragHandler _dragHandler;
    [SerializeField] private ShootHandler _shootHandler;
    [SerializeField] private AvailableBallsText _availableBallsText;
    [SerializeField] private AutoShooter _autoShooter;
    [SerializeField] private MainBall _mainBall;
    [SerializeField] private ReturnBound _returnBound;

    /// <summary>
    /// The shooting point. Without one set, the main ball's object serves.
    /// </summary>
    [SerializeField] private Transform _pointer;

    /// <summary>
    /// Optional aim line shown at the shooting point while this side aims in the target zone.
    /// </summary>
    public DotGenerator aimView;

    private PlayerInfo _info;
    private bool _isAlerted;
    private int _score;
    private PlayerProps _playerProps;
    private bool _pointerStartKnown;
    private Vector3 _pointerStartPosition;

    public event Action<PlayerController, bool> onIsAlerted;

    /// <summary>
    /// Raised by AddBall with the new number of balls per volley.
    /// </summary>
    public event Action<PlayerController, int> onBallCollected;

    /// <summary>
    /// Raised with the emote key this player sent.
    /// </summary>
    public event Action<string> onMessageSend;

    public PlayerType Type
    {
        get { return _type; }
        set
        {
            _type = value;
            Info.Type = value;
        }
    }

    public bool IsLocal { get; set; }

    /// <summary>
    /// True from OnTurnStart to OnTurnEnd.
    /// </summary>
    public bool HasTurn { get; private set; }

    /// <summary>
    /// Whether a volley was fired in this player's latest turn. Cleared when a turn starts, set by
    /// the shoot handler; a new match starts with it set, as nothing was missed yet.
    /// </summary>
    public bool HasShotLastTurn { get; internal set; }

    public PlayerInfo Info
    {
        get { return _info ?? (_info = new PlayerInfo { Type = _type }); }
    }

    public int Score
    {
        get { return _score; }
        set
        {
            _score = value;
            Info.Score = value;
        }
    }

    public PlayerController Enemy
    {
        get { return GameManager.instance.GetEnemyOf(this); }
    }

    /// <summary>
    /// Set while one of this side's bricks is past the alert line; onIsAlerted is raised on every
    /// change.
    /// </summary>
    public bool IsAlerted
    {
        get { return _isAlerted; }
        set
        {
            if (_isAlerted == value)
                return;

            _isAlerted = value;
            if (onIsAlerted != null)
                onIsAlerted(this, value);
        }
    }

    public RowsManager rowsManager
    {
        get { return _rowsManager != null ? _rowsManager : (_rowsManager = GetComponentInChildren<RowsManager>(true)); }
        set { _rowsManager = value; }
    }

    public BallsContainer ballsContainer
    {
        get { return _ballsContainer != null ? _ballsContainer : (_ballsContainer = GetComponentInChildren<BallsContainer>(true)); }
        set { _ballsContainer = value; }
    }

    public DragHandler dragHandler
    {
        get { return _dragHandler != null ? _dragHandler : (_dragHandler = GetComponentInChildren<DragHandler>(true)); }
        set { _dragHandler = value; }
    }

    public ShootHandler shootHandler
    {
        get { return _shootHandler != null ? _shootHandler : (_shootHandler = GetComponentInChildren<ShootHandler>(true)); }
        set { _shootHandler = value; }
    }

    public AvailableBallsText availableBallsText
    {
        get { return _availableBallsText != null ? _availableBallsText : (_availableBallsText = GetComponentInChildren<AvailableBallsText>(true)); }
        set { _availableBallsText = value; }
    }

    public AutoShooter autoShooter
    {
        get { return _autoShooter != null ? _autoShooter : (_autoShooter = GetComponentInChildren<AutoShooter>(true)); }
        set { _autoShooter = value; }
    }

    public MainBall mainBall
    {
        get { return _mainBall != null ? _mainBall : (_mainBall = GetComponentInChildren<MainBall>(true)); }
        set { _mainBall = value; }
    }

    public ReturnBound returnBound
    {
        get { return _returnBound != null ? _returnBound : (_returnBound = GetComponentInChildren<ReturnBound>(true)); }
        set { _returnBound = value; }
    }

    public Transform pointer
    {
        get
        {
            if (_pointer == null && mainBall != null)
                _pointer = mainBall.transform;
            return _pointer;
        }
        set { _pointer = value; }
    }

    /// <summary>
    /// The player's profile in a networked match (or a replay); it fills the player card. The ball
    /// it names is used by MainBall.SetLocalBall for the remote side.
    /// </summary>
    public PlayerProps PlayerProps
    {
        get { return _playerProps; }
        set
        {
            _playerProps = value;
            if (value == null)
                return;

            Info.Name = value.Name;
            Info.Level = value.Level;
            if (!string.IsNullOrEmpty(value.Avatar))
                Info.Avatar = ResourcesManager.LoadAvatar(value.Avatar);
        }
    }

    /// <summary>
    /// This side as a network model: score, board, shooting point and balls per volley.
    /// </summary>
    public Player Model
    {
        get
        {
            return new Player
            {
                Id = (int)Type,
                Score = Score,
                Board = rowsManager.Model,
                BallPosition = Utils.SerializeVector3(pointer.position),
                BallCount = shootHandler.ammos
            };
        }
        set
        {
            Score = value.Score;
            rowsManager.Model = value.Board;
            pointer.position = Utils.DeSerializeVector3(value.BallPosition);
            shootHandler.ammos = value.BallCount;
        }
    }

    void Awake()
    {
        Info.Type = _type;
        HasShotLastTurn = true;
        RememberPointerStart();
    }

    void Update()
    {
        UpdateAimView();
    }

    /// <summary>
    /// Clears this side for a new match; every GameLogic calls it on both players.
    /// </summary>
    public void Reset()
    {
        RememberPointerStart();

        rowsManager.Reset();
        ballsContainer.Reset();
        ballsContainer.AllBallsShooted = false;
        dragHandler.Reset();
        shootHandler.Reset(mainBall != null ? mainBall.InitialCount : shootHandler.ammos);

        Score = 0;
        HasTurn = false;
        HasShotLastTurn = true;
        IsAlerted = false;

        if (_pointerStartKnown)
            pointer.position = _pointerStartPosition;
        if (returnBound != null)
            returnBound.firstBallReturnedToPointer = false;
        if (mainBall != null && mainBall.ball != null)
            mainBall.ball.EndPulsation();
        if (availableBallsText != null)
            availableBallsText.Reset();
        if (aimView != null)
            aimView.gameObject.SetActive(false);
    }

    public void OnTurnStart()
    {
        HasTurn = true;
        HasShotLastTurn = false;
        // Also ends a fake drag of the bot that a time-out stopped half way.
        dragHandler.Reset();
        shootHandler.OnTurnStart();
    }

    public void OnTurnEnd()
    {
        HasTurn = false;
        if (mainBall != null && mainBall.ball != null)
            mainBall.ball.EndPulsation();
    }

    /// <summary>
    /// A PlusBonus was picked up: one more ball from the next volley on.
    /// </summary>
    public void AddBall()
    {
        shootHandler.ammos++;

        if (onBallCollected != null)
            onBallCollected(this, shootHandler.ammos);
    }

    /// <summary>
    /// An emote chosen by this player. The screen shows the player's own bubble; online it goes to
    /// the opponent.
    /// </summary>
    public void SendPlayerMessage(string key)
    {
        if (NetworkGame.isOnline && NetworkGame.instance != null)
            NetworkGame.instance.client.SendPlayerMessage(key);

        if (onMessageSend != null)
            onMessageSend(key);
    }

    /// <summary>
    /// An emote from this player (the bot or the remote opponent), shown in its speech bubble.
    /// </summary>
    public void ReceiveMessage(string key)
    {
        Debug.Log("[PlayerController] " + Type + " says " + key);
        Info.Emotikon = LocalizationService.Instance.Get(key);
        Info.ShowEmoticon = true;
    }

    /// <summary>
    /// The camera turned half round: this side's numbers are turned too, so they stay upright.
    /// </summary>
    public void RotateTexts()
    {
        if (availableBallsText != null)
            availableBallsText.transform.Rotate(0f, 0f, 180f);

        foreach (var brick in rowsManager.GetObjectsOfType<Brick>())
        {
            if (brick.lifeText != null)
                brick.lifeText.transform.Rotate(0f, 0f, 180f);
        }
    }

    private void RememberPointerStart()
    {
        if (_pointerStartKnown || pointer == null)
            return;

        _pointerStartPosition = pointer.position;
        _pointerStartKnown = true;
    }

    private void UpdateAimView()
    {
        if (aimView == null)
            return;

        var drag = dragHandler;
        bool aiming = HasTurn && drag != null && drag.IsDragging && drag.IsInTargetZone
                      && shootHandler.Status == ShootState.canShoot;

        if (aimView.gameObject.activeSelf != aiming)
            aimView.gameObject.SetActive(aiming);
        if (!aiming)
            return;

        // The Top side aims downwards, so its line is turned half round.
        aimView.transform.position = pointer.position;
        aimView.transform.rotation = DragHandler.AngleToRotation(drag.Angle) * Quaternion.Euler(0f, 0f, Type == PlayerType.Top ? 180f : 0f);

        // A pull of ten zone radii or more shows the longest line.
        float fullPull = 10f * drag.safeZoneRadiusPx;
        aimView.UpdateView(fullPull > 0f ? Mathf.Clamp01(drag.GetDistance() / fullPull) : 1f);
    }
}
