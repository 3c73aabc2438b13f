/*
 * On each brick hit, spawns the pool's horizontal laser prefab at the ball, parents it to the ball
 * so it moves with it, and triggers it.
 */
using UnityEngine;
using ZenleRix;


public class BallAbility_Horizontal : BallAbility
{
    void Awake()
    {

    }

    public override void OnHitBrick(Brick _brick)
    {
        var laser = GameObject.Instantiate(EffectPool.instance.Ability_Laser_Horisontal, transform.position, Quaternion.identity).GetComponent<LaserEffect>();
        laser.transform.parent = transform;
        laser.TriggerLaserEffect();
    }
}
