/*
 * Bonus that, when hit, queues itself for removal at the end of the turn and sends the ball off at
 * a random angle from its up vector. The top player's copy is turned 180 degrees at Start, so that
 * vector points the other way.
 */
using Assets.Scripts;
using Assets.Scripts.GameModels;
using Assets.Scripts.Board;
using UnityEngine;

public class BounceBonus : RowObject
{
    public override ObjectType objectType => ObjectType.BounceBonus;

    public override void OnHitByBall(Ball ball)
    {
        base.OnHitByBall(ball);
        logic.ToBeDestroyedAtEndOfTurn.Add(this);

        SetRandomBallDirection(ball);

        SoundManager.instance.PlaySound(SoundId.Bonus_Bounce);
    }

    void Start()
    {
        if (Parent.player.Type == PlayerType.Top)
        {
            transform.Rotate(0f, 0f, 180f);
        }
    }

    private void SetRandomBallDirection(Ball ball)
    {
        // The value is an angle in degrees that rotates transform.up about the z axis. The
        // resulting vector becomes the ball's next direction.
        var direction = RowsGenerator.Random.Next(-60, 60);

        ball.SetNextDirection(Quaternion.Euler(0f, 0f, direction) * transform.up);
    }


}
