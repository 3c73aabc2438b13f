/*
 * Base for laser bonuses: a ball hit damages the subclass's line of bricks, plays the laser effect
 * and sound, and queues the bonus for end-of-turn removal.
 */
using Assets.Scripts.GameModels;
using ZenleRix;
using UnityEngine;

public abstract class LineBonus : RowObject
{
    private LaserEffect laserEffect;

    protected override void Awake()
    {
        base.Awake();
        // A LaserEffect component must sit on the same object, or the hit handler fails.
        laserEffect = GetComponent<LaserEffect>();
    }

    public override void OnHitByBall(Ball ball)
    {
        base.OnHitByBall(ball);
        DamageAllBricksInLine(ball);
        laserEffect.TriggerLaserEffect();
        logic.ToBeDestroyedAtEndOfTurn.Add(this);

        Singleton<SoundManager>.instance.PlaySound(SoundId.Bonus_Laser);

    }

    protected abstract void DamageAllBricksInLine(Ball ball);
}
