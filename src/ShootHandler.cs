using System;
using System.Collections;
using ZenleRix;
using UnityEngine;

/// <summary>
/// Where a player is in the shot of the current turn.
/// </summary>
public enum ShootState
{
    canShoot,
    shooting,
    shooted,
    /// <summary>The turn has begun; its row is not on the board yet.</summary>
    waitingForRow
}

/// <summary>
/// Fires one player's volley: ammos copies of the main ball, one after another from the shooting
/// point, all in the aimed direction. A local player shoots on releasing a drag in the target zone;
/// the bot and replays call MakeLocalShoot, the opponent's shot arrives through MakeNetworkShoot.
/// GameLogic enables this component only while the player may shoot; the volley itself keeps
/// going after it is disabled.
/// </summary>
public class ShootHandler : MonoBehaviour
{
    /// <summary>
    /// The names callers use for "this player may still shoot this turn".
    /// </summary>
    public static class ShootStatus
    {
        public const ShootState FreeToMove = ShootState.canShoot;
        public const ShootState WaitingForShoot = ShootState.canShoot;
    }

    public static class States
    {
        public const ShootState ShootHandlerWaiting = ShootState.canShoot;
    }

    /// <summary>
    /// Seconds between two balls of a volley.
    /// </summary>
    public float timeBetweenBalls = 0.1f;

    public PlayerController player;

    /// <summary>
    /// Balls per volley; PlusBonus adds one for the following volleys.
    /// </summary>
    public int ammos = 5;

    /// <summary>
    /// Balls of the current volley not fired yet.
    /// </summary>
    public int ballsToShoot;

    public ShootState Status { get; set; }

    /// <summary>
    /// Angle of the shot and the side that made it, raised once per volley before the first ball.
    /// </summary>
    public event Action<float, PlayerType> onMadeShoot;

    /// <summary>
    /// Balls still to fire after this one, and the shooter.
    /// </summary>
    public event Action<int, PlayerController> onBallFired;

    private DragHandler _hookedDragHandler;

    void Awake()
    {
        if (player == null)
            player = GetComponentInParent<PlayerController>();
        HookDragHandler();
    }

    void Start()
    {
        HookDragHandler();
    }

    void OnEnable()
    {
        HookDragHandler();
        if (Status == ShootState.waitingForRow)
            Status = ShootState.canShoot;
    }

    void OnDestroy()
    {
        if (_hookedDragHandler != null)
            _hookedDragHandler.onDragingChange -= OnDragingChange;
    }

    private void HookDragHandler()
    {
        if (_hookedDragHandler != null || player == null || player.dragHandler == null)
            return;

        _hookedDragHandler = player.dragHandler;
        _hookedDragHandler.onDragingChange += OnDragingChange;
    }

    /// <summary>
    /// A drag ends: the zone flag still holds its value from the drag. Only a real pointer release
    /// shoots; drags stopped by a time-out or by the bot's fake drag do not.
    /// </summary>
    private void OnDragingChange(bool isDragging)
    {
        if (isDragging || !Input.GetMouseButtonUp(0))
            return;

        var dragHandler = player.dragHandler;
        if (!dragHandler.IsInTargetZone)
            return;

        // The opponent's drag is driven by network moves; its shot arrives separately.
        if (NetworkGame.isOnline && !player.IsLocal)
            return;

        MakeLocalShoot(dragHandler.Angle);
    }

    /// <summary>
    /// A shot decided on this device. Online, the local player's shot is also sent to the opponent.
    /// </summary>
    public void MakeLocalShoot(float angle)
    {
        if (!enabled || !CanShoot())
        {
            Debug.Log("[ShootHandler] " + player.Type + " can't shoot now (" + Status + ")");
            return;
        }

        if (NetworkGame.isOnline && player.IsLocal && NetworkGame.instance != null)
            NetworkGame.instance.client.SendShoot(angle);

        Shoot(angle);
    }

    /// <summary>
    /// The opponent's shot received from the network; nothing is sent back.
    /// </summary>
    public void MakeNetworkShoot(float angle)
    {
        if (!CanShoot())
        {
            Debug.LogWarning("[ShootHandler] network shot of " + player.Type + " ignored (" + Status + ")");
            return;
        }

        Shoot(angle);
    }

    private bool CanShoot()
    {
        return player.HasTurn && Status == ShootState.canShoot;
    }

    private void Shoot(float angle)
    {
        Status = ShootState.shooting;
        player.HasShotLastTurn = true;

        // The template and origin are taken now: the first ball back may move the pointer before
        // the last one leaves.
        var template = player.mainBall.ball;
        var origin = player.pointer.position;
        var direction = (Vector3)DragHandler.AngleToVector(angle, player.Type);

        Debug.Log("[ShootHandler] " + player.Type + " shoots " + ammos + " balls at " + angle.ToString("0.0") + " degrees");

        if (onMadeShoot != null)
            onMadeShoot(angle, player.Type);

        StartCoroutine(FireBalls(template, origin, direction));
    }

    private IEnumerator FireBalls(Ball template, Vector3 origin, Vector3 direction)
    {
        var container = player.ballsContainer;
        container.AllBallsShooted = false;
        ballsToShoot = ammos;

        while (ballsToShoot > 0)
        {
            // A match that ended meanwhile gets no more balls.
            if (GameManager.instance.gameState != GameManager.GameState.game)
                break;

            // The position is given here because the ball reads it in Awake.
            var ball = Instantiate(template, origin, Quaternion.identity, container.transform);
            ball.name = template.name;
            // A main-ball marker copied along with the template stays behind.
            var copiedMarker = ball.GetComponent<MainBall>();
            if (copiedMarker != null)
                Destroy(copiedMarker);
            ball.player = player;
            ball.Size = template.Size;
            if (!ball.gameObject.activeSelf)
                ball.gameObject.SetActive(true);

            container.AddBall(ball);
            ball.Shoot(direction);

            ballsToShoot--;
            if (onBallFired != null)
                onBallFired(ballsToShoot, player);

            if (ballsToShoot > 0)
                yield return new WaitForSeconds(timeBetweenBalls);
        }

        ballsToShoot = 0;
        container.AllBallsShooted = true;
        Status = ShootState.shooted;
    }

    /// <summary>
    /// A new turn: the whole volley is available again. In the tutorial the bot starts aiming at
    /// once (it relies on starting before the turn's row raises the wave); otherwise aim and shot
    /// wait for the turn's row: GameLogic enables this handler once the row is on the board.
    /// </summary>
    public void OnTurnStart()
    {
        ballsToShoot = ammos;
        if (GameManager.instance.IsFTUEActive)
        {
            Status = ShootState.canShoot;
            return;
        }
        Status = ShootState.waitingForRow;
        enabled = false;
    }

    /// <summary>
    /// Start of a match: any volley still being fired stops and the ball count goes back to the
    /// initial one.
    /// </summary>
    public void Reset(int initialAmmos)
    {
        StopAllCoroutines();
        ammos = initialAmmos;
        ballsToShoot = ammos;
        Status = ShootState.canShoot;
    }
}
