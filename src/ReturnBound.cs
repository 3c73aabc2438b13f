using Assets.Scripts;
using UnityEngine;

/// <summary>
/// The strip in front of a player's base that takes that player's balls back. The first ball of a
/// volley to come back moves the shooting point to where it landed. The other player's balls pass
/// through it to the base wall behind. Its collider is on the same object, and it sits under the
/// player rather than under the walls, so reaching it does not wear the ball.
/// </summary>
public class ReturnBound : MonoBehaviour, IHitable
{
    /// <summary>
    /// The side whose balls come back here. Left unset, it is the PlayerController above it or
    /// the one that lists this bound.
    /// </summary>
    public PlayerController player;

    /// <summary>
    /// Set by the first returning ball of a volley, cleared when all the volley's balls are gone.
    /// </summary>
    public bool firstBallReturnedToPointer;

    public PlayerController Owner
    {
        get
        {
            if (player == null)
                player = GetComponentInParent<PlayerController>();
            if (player == null && GameManager.instance != null)
            {
                if (GameManager.instance.BottomPlayer != null && GameManager.instance.BottomPlayer.returnBound == this)
                    player = GameManager.instance.BottomPlayer;
                else if (GameManager.instance.TopPlayer != null && GameManager.instance.TopPlayer.returnBound == this)
                    player = GameManager.instance.TopPlayer;
            }
            return player;
        }
    }

    public void OnHitByBall(Ball ball)
    {
        var owner = Owner;
        if (ball == null || owner == null || ball.player != owner)
            return;

        if (!firstBallReturnedToPointer)
        {
            firstBallReturnedToPointer = true;

            // Only the x changes: the shooting point stays on its base line.
            var pointer = owner.pointer;
            pointer.position = new Vector3(ball.transform.position.x, pointer.position.y, pointer.position.z);
        }

        ball.DestroyBall();
    }
}
