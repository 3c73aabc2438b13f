/*
 * Tracks one player's balls in play and raises onAllBallsDestroyed once the list is empty after
 * AllBallsShooted has been set. AllBallsShooted is cleared before the event fires, so it fires
 * once per volley. Reset only destroys the GameObjects; Update then drops the dead entries on a
 * later frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenleRix;
using UnityEngine;

public class BallsContainer : MonoBehaviour
{
    public PlayerController player;
    public List<Ball> balls;


    public event Action<PlayerController> onAllBallsDestroyed;

    public void AddBall(Ball ball)
    {
        balls.Add(ball);
    }

    public bool AllBallsShooted { get; set; }

    void Awake()
    {
        if (player == null)
        {
            player = GetComponentInParent<PlayerController>();
        }
    }
    void Update()
    {
        // Destroyed Unity objects compare equal to null, so this drops balls destroyed since the
        // last frame.
        balls.RemoveAll(s => s == null);
        if (balls.Count == 0 && AllBallsShooted)
        {
            AllBallsShooted = false;

            player.returnBound.firstBallReturnedToPointer = false;

            if (onAllBallsDestroyed != null)
                onAllBallsDestroyed(player);

        }
    }
    public int childCount()
    {
        return balls.Count;
    }

    public void Reset()
    {
        var ballsToDestroy = balls.ToList();

        foreach (var ball in ballsToDestroy)
        {
            Destroy(ball.gameObject);
        }
    }
}
