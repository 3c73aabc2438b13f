/*
 * Turns drag gestures into an aim angle, a pull distance and drag and zone flags for one player,
 * and raises events and network moves when these change. Update runs only in the game state on
 * this player's turn. A human goes through HandleInput while no balls are out and the shooter is
 * free. In a non-PvP game the top player is driven by a coroutine that either sweeps toward an
 * angle or replays a recorded drag from the movesFull resource. Remote input arrives through
 * ApplyNetworkInput.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Utilities;
using ZenleRix;
using UnityEngine;

public class DragHandler : MonoBehaviour {

    /// <summary>
    /// Angles are clamped only when turned into a rotation, e.g. 100 becomes 83; the Angle property
    /// itself is not clamped.
    /// </summary>
    public const float rotationLimit = 83;

    /// <summary>
    /// Fractions of screen height that Update turns into pixels, e.g. 48.6 px radius and 32.4 px
    /// distance on a 1080-pixel-high screen.
    /// </summary>
    public const float safeZoneRadius = 4.5f / 100;

    public const float safeZoneDistance = 3f / 100;
    public float safeZoneRadiusPx;

    public float safeZoneDistancePx;

    public PlayerController player;

    public static bool InputEnabled = true;

    private bool isDragging;

    public Vector2 startTouchPoint;

    public Vector2 currentTouchPoint;

    public Vector2 lastFrameTouchPoint;

    private float angle;

    private float distance;

    private float currentAIAngle;

    private List<NetworkMove> _moves = new List<NetworkMove>();

    private IEnumerator currentDragRoutine;
    private int _tapCount;
    private bool isInTargetZone;
    /// <summary>
    /// True while an AI drag coroutine runs, which keeps Update from starting another one.
    /// </summary>
    private bool IsRandomDragActive;

    public static Quaternion AngleToRotation(float angle) {
        angle = Mathf.Clamp(angle, -rotationLimit, rotationLimit);
        return Quaternion.Euler(0, 0, angle);
    }

    public static Vector2 RotationToVector(Quaternion rot, PlayerType player)
    {
        // Rotates a unit vector about Z: up for the bottom player, down for the top one, so one
        // angle mirrors between sides; e.g. 30 degrees for Bottom gives about (-0.5, 0.87).
        return player == PlayerType.Bottom ? (Vector2)(rot * (Vector3)Vector2.up) : (Vector2)(rot * (Vector3)Vector2.down);
    }
    public static Vector2 AngleToVector(float angle, PlayerType player)
    {
        return RotationToVector(AngleToRotation(angle), player);
    }

    public bool IsDragging {
        get { return isDragging; }
        set
        {
            if (value && !player.HasTurn)
                Debug.LogError("drag when not my turn");
            // Events, and the zone reset on release, happen only on a real change while
            // onDragingChange has a subscriber; the field is written first so listeners read the
            // new state.
            bool changed = onDragingChange != null && ((isDragging && !value) || (value && !isDragging));
            isDragging = value;
            if (changed) {
                onDragingChange(isDragging);
                if(!isDragging)
                    IsInTargetZone = false;
            }
        }
    }
    public float Angle
    {
        get { return angle; }
        set
        {
            // Equal values return early, so events and network moves go out only on a real change;
            // IsInTargetZone works the same way.
            if (angle == value){
                return;
            }
            angle = value;
            if (onAngleChange != null) {
                onAngleChange(angle);
            }
            SendNetworkInput();
        }
    }

    public bool IsInTargetZone
    {
        get { return isInTargetZone; }
        set
        {
            if (isInTargetZone == value) {
                return;
            }
            isInTargetZone = value;
            if (onTargetZoneChange != null) {
                onTargetZoneChange(isInTargetZone);
            }
            SendNetworkInput();
        }
    }

    public event Action<float> onAngleChange;
    public event Action<bool> onTargetZoneChange;
    public event Action<bool> onDragingChange;
    private List<SimplerPackOfMoves> FakeMoves = new List<SimplerPackOfMoves>();

    /// <summary>
    /// An online local player with a valid connection sends the current state; any local player,
    /// online or not, also appends it to the recording that StartRecording resets each own turn.
    /// Distance always comes from the touch points.
    /// </summary>
    public void SendNetworkInput() {
        if (GameManager.instance.GameLogic == null)
            return;
        if (NetworkGame.isOnline && player.IsLocal && GameManager.instance.GameLogic.IsConnectionValid)
        {
            NetworkGame.instance.client.SendMove(new NetworkMove()
            {
                angle = angle,
                inZone = isInTargetZone,
                isdraging = isDragging,
                distance = ComputeDistance()
            });
        }

        if (player.IsLocal)
        {
            _moves.Add(new NetworkMove()
            {
                angle = angle,
                inZone = isInTargetZone,
                isdraging = isDragging,
                distance = ComputeDistance()
            });
        }
    }

	// Use this for initialization
	void Awake () {
 	    if (player == null) {
            player = GetComponentInParent<PlayerController>();
        }
	}

    void Start()
    {
        GameManager.instance.onTurnChanged += OnTurnChanged;
        GameManager.instance.onGameEnd += OnGameEnded;

        LoadTextFileMoves();
    }

    private void OnGameEnded(PlayerController playerController, GameResultType gameResultType)
    {
        if (currentDragRoutine != null)
            StopCoroutine(currentDragRoutine);
    }

    void LoadTextFileMoves()
    {
        var txt = Resources.Load<TextAsset>("movesFull");
        // One JSON pack per line; null results and packs of 20 moves or fewer are skipped, and
        // each kept pack is keyed by its final angle.
        var moves = txt.text.Split('\n');
        foreach (var move in moves)
        {
            PackOfMoves packOfMoves = JsonUtility.FromJson<PackOfMoves>(move);
            if(packOfMoves != null && packOfMoves.moves.Count > 20)
                FakeMoves.Add(new SimplerPackOfMoves()
                {
                    lastAngle = packOfMoves.moves.Last().angle,
                    moves = packOfMoves.moves
                });
        }
    }

    void LoadBinaryFileMoves()
    {
        var txt = Resources.Load<TextAsset>("moves");
        List<PackOfMoves> loadedPacks = CustomTypes.ObjectFromByteArray(txt.bytes) as List<PackOfMoves>;
        FakeMoves =
            loadedPacks
                .Where(s => s != null && s.moves.Count > 10)
                .Select(s => new SimplerPackOfMoves()
                {
                    lastAngle = s.moves.Last().angle,
                    moves = s.moves
                })
                .ToList();
    }

    private List<NetworkMove> GetBestNetworkMoveListFor(float angle)
    {
        // ClosestTo gets each pack's final angle as the key and the requested angle as the target,
        // so the chosen drag ends near the AI's aim.
        var closest = FakeMoves.ClosestTo(s => s.lastAngle, angle);
        return closest.moves;
    }

    void OnTurnChanged(PlayerType type) {
        _tapCount = 0;
        if (!player.IsLocal) {
            return;
        }
        if (type == player.Type) {
            StartRecording();
        }
        else if (type != player.Type)
        {
            SendToServer();
        }
        
    }

    void SendToServer()
    {
    }

    private IEnumerator SendWWW(string s)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
        WWW w = new WWW("recorder.example/recorder.php", bytes);
        yield return w;
    }

    private void StartRecording()
    {
        _moves = new List<NetworkMove>();
    }

    // Update is called once per frame
    void Update () {
        if (GameManager.instance == null)
            return;

        if (GameManager.instance.gameState != GameManager.GameState.game)
            return;

        if (NetworkGame.isOnline && !GameManager.instance.currentPlayer.IsLocal)
            return;

        if (player.HasTurn) {

            safeZoneRadiusPx = safeZoneRadius * Screen.height;
            safeZoneDistancePx = safeZoneDistance * Screen.height;
            // The top player in a non-PvP game is the AI; its coroutine starts only when none is
            // running and the shooter is free.
            if (!GameManager.instance.Pvp && GameManager.instance.currentPlayer.Type == PlayerType.Top) {
                //AI makes is own input
                if (!IsRandomDragActive && player.shootHandler.Status == ShootHandler.ShootStatus.FreeToMove) {

                    if (GameManager.instance.IsFTUEActive) {
                        // In the first-time tutorial the AI shoots straight (angle 0) with a plain
                        // sweep, and from wave 2 on it does not aim at all.
                        if (GameManager.instance.GameLogic.CurrentWave >= 2)
                            return;
                        currentAIAngle = 0;
                        currentDragRoutine = RandomDrag(currentAIAngle);
                    } else {
                        currentAIAngle = player.autoShooter.ComputeShootAngle();
                        currentDragRoutine = BetterRandomDrag(currentAIAngle);
                    }
                    StartCoroutine(currentDragRoutine);
                }
            }else if(player.ballsContainer.transform.childCount == 0 && player.shootHandler.Status == ShootHandler.ShootStatus.FreeToMove)
            {
                HandleInput();
            }
            else
            {
                // While balls are out or the shooter is busy, drag state is cleared so a held
                // press does not carry into the next shot.
                IsDragging = false;
                IsInTargetZone = false;
                _dragTypeInitialized = false;
            }
        }
    }

    private void ShowHelper()
    {
        UIScreenManager.instance.GetScreen<UIScreenInGame>(UIScreenId.InGame).Tutorial.ShowInstant();
    }

    private bool _dragTypeInitialized = false;

    private void HandleInput() {
        // InputEnabled only blocks starting a press; releases are always handled so a drag can
        // end.
        if (Input.GetMouseButtonDown(0) && InputEnabled) {
            IsDragging = true;
            // The count resets when a drag reaches the zone or the turn changes, so three presses
            // without a real drag show the helper.
            _tapCount++;
            if (_tapCount >= 3)
                ShowHelper();

            startTouchPoint = Input.mousePosition;
            currentTouchPoint = startTouchPoint;
            lastFrameTouchPoint = startTouchPoint;
        }

        if (Input.GetMouseButtonUp(0)) {
            IsDragging = false;
            IsInTargetZone = false;
            _dragTypeInitialized = false;
            startTouchPoint = Vector2.zero;
        }

        if (isDragging) {
            lastFrameTouchPoint = currentTouchPoint;
            currentTouchPoint = Input.mousePosition;
            IsInTargetZone = IsInTargetingZone();

            if (!_dragTypeInitialized && IsInTargetZone) {
                //Disable tutorial when player give a little drag
                _tapCount = 0;
                // Once set it stays true in this code, so later drags all aim opposite the pull.
                _isReverseDrag = true;
                UIScreenManager.instance.GetScreen<UIScreenInGame>(UIScreenId.InGame).Tutorial.Hide();
                _dragTypeInitialized = true;
            }
            // Vector2.Angle gives an unsigned 0 to 180; the sign comes from the horizontal move.
            // Example in reverse mode: start (500,500), current (400,400) gives (100,100), 45
            // degrees from up, and since the finger moved left Angle becomes -45, aiming up-right.
            var tempAngle = Vector2.Angle((_isReverseDrag ? 1 : -1) * (startTouchPoint - currentTouchPoint), Vector2.up);
            if (startTouchPoint.x > currentTouchPoint.x) {

                Angle = (_isReverseDrag ? -1 : 1) * tempAngle;
            } else {
                Angle = (_isReverseDrag ? 1 : -1) * tempAngle;
            }
        } else {
            currentTouchPoint = Vector2.zero;
            lastFrameTouchPoint = currentTouchPoint;
        }

    }
    public bool IsInTargetingZone() {
        // True when the finger is no more than safeZoneDistancePx above the start and at least
        // safeZoneRadiusPx from it; with a 48.6 px radius a 40 px pull is outside and a 60 px pull
        // inside.
        return (startTouchPoint.y - currentTouchPoint.y > -safeZoneDistancePx) &&
               (Vector3.Distance(startTouchPoint, currentTouchPoint) >= safeZoneRadiusPx);
    }

    public float GetDistance() {
        // Local players measure the pull from the touch points; otherwise the value from network
        // input or the AI coroutines is used.
        if (player.IsLocal) {
            return ComputeDistance();
        } else {
            return distance;
        }
    }

    private float ComputeDistance() {
        return new Vector2(startTouchPoint.x - currentTouchPoint.x, startTouchPoint.y - currentTouchPoint.y ).magnitude;
    }

    /// <summary>
    /// Waits 0.8 to 2.5 s, presses, steps through the recorded path, then releases and, in
    /// gameplay, fires at the requested angle.
    /// </summary>
    public IEnumerator BetterRandomDrag(float angle) {
        IsRandomDragActive = true;
        List<NetworkMove> path = GetBestNetworkMoveListFor(angle);
        yield return new WaitForSeconds(UnityEngine.Random.Range(.8f, 2.5f));
        bool pressed = true;
        IsInTargetZone = pressed;
        IsDragging = pressed;
        int index = 0;
        while (index < path.Count)
        {
            var move = path[index];
            var left = path.Count - index;
            yield return null;
            // r runs from 0 to the moves left, exclusive, so with 20 or fewer left the 30% easing
            // frame always runs and with 10 or fewer the 50% one too, slowing the drag's end.
            int r = UnityEngine.Random.Range(0, left);
            if (UnityEngine.Random.value < .02f)
            {
                yield return Break();
            }
            if (r < 20)
            {
                Angle = Mathf.Lerp(Angle, move.angle, .3f);
                distance = Mathf.Lerp(distance, move.distance, .3f);
                yield return null;
            }
            if (r < 10)
            {
                Angle = Mathf.Lerp(Angle, move.angle, .5f);
                distance = Mathf.Lerp(distance, move.distance, .5f); 
                yield return null;
            }
            Angle = move.angle;
            distance = move.distance;
            index++;
        }

        Angle = Mathf.Lerp(Angle, Angle, .3f);
        yield return null;
        Angle = Mathf.Lerp(Angle, Angle, .3f);
        yield return null;
        Angle = Mathf.Lerp(Angle, Angle, .3f);
        yield return null;
        Angle = angle;
        // The shot fires only in the gameplay state, but the flags are cleared either way.
        if (GameStateManager.Current.Type == GameStateType.PlayingGameplay) {
            player.shootHandler.MakeLocalShoot(angle);
        }
        IsRandomDragActive = pressed = false;
        pressed = false;
        IsInTargetZone = pressed;
        IsDragging = pressed;
    }

    IEnumerator Break()
    {
        // One break in five releases for 0.5 to 3 s, re-presses at a random angle within ±83 and
        // eases back over 20 frames, e.g. from -40 to a last angle of 10 at 2.5 degrees a frame,
        // while distance regrows from 0. Otherwise it holds for 0.5 to 2 s.
        if (UnityEngine.Random.value < .2f)
        {
            float lastDistance = distance;
            float lastAngle = Angle;
            bool pressed = false;
            IsInTargetZone = pressed;
            IsDragging = pressed;
            var end = Time.time + UnityEngine.Random.Range(0.5f, 3);
            while (Time.time < end)
            {
                yield return null;
            }
            pressed = true;
            IsInTargetZone = pressed;
            IsDragging = pressed;
            int steps = 20;
            distance = 0;
            Angle = UnityEngine.Random.Range(-rotationLimit, rotationLimit);
            var distanceStep = lastDistance / steps;
            var angleStep = (lastAngle - Angle) / steps;
            for (int i = 0; i < steps; i++)
            {
                Angle = Angle + angleStep;
                distance = distance + distanceStep;
                yield return null;
            }
        }
        else
        {
            var end = Time.time + UnityEngine.Random.Range(.5f, 2f);
            while (Time.time < end)
            {
                yield return null;
            }
        }
    }

    public void FireNow() {
        // Only acts on a running AI drag: it is stopped and the shot fires at once at the target
        // angle.
        if (IsRandomDragActive) {
            StopCoroutine(currentDragRoutine);
            Angle = currentAIAngle;
            if (GameStateManager.Current.Type == GameStateType.PlayingGameplay) {
                player.shootHandler.MakeLocalShoot(Angle);
            }
            IsDragging = false;
            IsInTargetZone = false;
            IsRandomDragActive = false;
        }
    }
    public IEnumerator RandomDrag(float angle) {
        IsRandomDragActive = true;
        yield return new WaitForSeconds(UnityEngine.Random.Range(.8f, 1.5f));
        IsDragging = true;
        IsInTargetZone = true;
        // 1 to 4 sweeps, as the int range excludes 5.
        int moves = UnityEngine.Random.Range(1, 5);
        for (int i = moves; i > 0; i--)
        {
            // Sweep i aims within ±(i-1)*30 of angle, clamped to ±90, so the spread narrows and
            // the last sweep lands exactly on angle; e.g. angle 0 with three sweeps gives targets
            // in ±60, ±30, then 0.
            float targetAngle = Mathf.Clamp(UnityEngine.Random.Range(angle - (i - 1)*30, angle + (i - 1)*30), -90, 90);
            while (Mathf.Abs(Angle - targetAngle)  > 0.0001f)
            {
                // Distance would take 50 frames to grow from zero to ten safe radii; the angle
                // moves up to i degrees a frame at a random rate.
                distance = Mathf.MoveTowards(distance, safeZoneRadiusPx * 10, safeZoneRadiusPx / 5);
                Angle = Mathf.MoveTowards(Angle, targetAngle, UnityEngine.Random.value*i  );
                yield return null;
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.2f*i));
        }

        yield return new WaitForSeconds(UnityEngine.Random.Range(.5f, 1.2f));
        if (GameStateManager.Current.Type == GameStateType.PlayingGameplay) {
            player.shootHandler.MakeLocalShoot(angle);
        }
        IsDragging = false;
        IsInTargetZone = false;
        IsRandomDragActive = false;
    }

    public void StopDrag() {
        IsDragging = false;
        startTouchPoint = Vector2.zero;
        StopAllCoroutines();
    }

    public void ApplyNetworkInput(NetworkMove move) {
        // Moves for a player without the turn are ignored; the setters raise the same events as
        // local input.
        if (!player.HasTurn) {
            return;
        }
        IsDragging = move.isdraging;
        IsInTargetZone = move.inZone;
        Angle = move.angle;
        distance = move.distance;
    }

    public void Reset() {
        IsDragging = false;
        IsInTargetZone = false;
        startTouchPoint = Vector2.zero;
        distance = 0;
        // Clearing this lets Update start a new AI drag.
        IsRandomDragActive = false;
        StopAllCoroutines();
    }

    private bool _isReverseDrag = false;

}
