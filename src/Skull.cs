/*
 * Hazard that destroys any ball touching it and queues itself for end-of-turn removal; it is
 * turned 180 degrees in rotated network games.
 */
using Assets.Scripts.GameModels;
using ZenleRix;
using UnityEngine;

public class Skull : RowObject, IDestroyable
{
    public override ObjectType objectType
    {
        get { return ObjectType.Skull; }
    }

    void Start()
    {
        if (NetworkGame.IsRotated)
            transform.Rotate(0, 0, 180);
    }

    public override void OnHitByBall(Ball ball)
    {
        base.OnHitByBall(ball);
        logic.ToBeDestroyedAtEndOfTurn.Add(this);

        ball.DestroyBall(true);

        Singleton<SoundManager>.instance.PlaySound(SoundId.Bonus_Skull);

    }
}
