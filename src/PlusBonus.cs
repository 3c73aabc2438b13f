/*
 * Bonus that, when a ball hits it, gives the current player an extra ball and shows a +1 effect
 * with a sound. It leaves its row immediately through DestroySelf rather than waiting for the turn
 * to end.
 */
using Assets.Scripts.GameModels;
using ZenleRix;
using UnityEngine;

public class PlusBonus : RowObject, IDestroyable
{
    public override ObjectType objectType
    {
        get { return ObjectType.PlusBonus; }
    }

    public override void OnHitByBall(Ball ball)
    {
        base.OnHitByBall(ball);
        logic.CurrentPlayer.AddBall();
        InstantiatePlusOneText();
        DestroySelf();

        Singleton<SoundManager>.instance.PlaySound(SoundId.Bonus_PlusOne);

    }

    private void InstantiatePlusOneText()
    {
        Instantiate(Singleton<EffectPool>.instance.BallPlus1, transform.position, Quaternion.identity);
    }
}
