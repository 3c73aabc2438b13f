/*
 * Ability that fires its LaserEffect from OnDestroy. If no laser is assigned, it takes the one on
 * its own GameObject.
 */
using UnityEngine;

public class BallAbility_Bomb : BallAbility
{
    public LaserEffect laser;

    void Awake()
    {
        if (laser == null)
        {
            laser = GetComponent<LaserEffect>();
        }
    }

    public override void OnDestroy()
    {
        laser.TriggerLaserEffect();
    }
}
