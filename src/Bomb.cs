/*
 * Row object that acts only on its first ball hit. It halves or refills bricks within one cell in
 * its column and row, plays its laser twice, and then destroys itself. The column sweep covers
 * rows within Range of its own row in the owner's RowsManager. A bomb in row 0 also sweeps the
 * enemy's manager.
 */
using System.Linq;
using ZenleRix;
using Assets.Scripts;
using Assets.Scripts.GameModels;
using Assets.Scripts.Board;
using UnityEngine;

public class Bomb : RowObject, IDestroyable
{
    public override ObjectType objectType => ObjectType.Bomb;


    const int Range = 1;
    private LaserEffect laserEffect;
    private bool used;
    private int laserEffectCount;


    protected override void Awake()
    {
        base.Awake();
        laserEffect = GetComponent<LaserEffect>();
    }

    /// <summary>
    /// The used flag makes later hits return at once while the laser is still playing.
    /// </summary>
    public override void OnHitByBall(Ball ball)
    {
        if (used)
            return;

        used = true;

        base.OnHitByBall(ball);

        DamageAllBrickInColumnInManager(Parent.player.rowsManager, ball);
        DamageAllBrickInLine(ball);


        if (Parent.position == 0)
        {
            DamageAllBrickInColumnInManager(Parent.player.Enemy.rowsManager, ball);
        }
        
        SoundManager.instance.PlaySound(SoundId.Bonus_Laser);

        laserEffect.TriggerLaserEffect();
        laserEffect.onEffectEnd += LaserEffectOnEffectEnd;
    }

    private void LaserEffectOnEffectEnd()
    {
        // Post-increment: the first effect end sees 0 < 1 and replays the laser, while the second
        // sees 1 and destroys the bomb. With Range 1 the laser therefore plays twice.
        if (laserEffectCount++ < Range)
        {
            laserEffect.TriggerLaserEffect();
            SoundManager.instance.PlaySound(SoundId.Bonus_Laser);
        }
        else
        {
            DestroySelf();
        }
    }

    void DamageAllBrickInColumnInManager(RowsManager manager, Ball ball)
    {
        var RowPos = Parent.position;
        // Rows whose position is within Range of this row. With Range 1, a bomb in row 3 covers
        // rows 2 to 4, and only bricks at the bomb's own column position are hit.
        var inRange = manager.rows.Where(s => Mathf.Abs(s.position - RowPos) <= Range);
        foreach (var row in inRange)
        {
            row.ForEach<Brick>(brick =>
            {
                if (brick.position == position)
                {
                    brick.HitByBomb(ball);
                }
            });
        }

    }

    void DamageAllBrickInLine(Ball ball)
    {
        // Bricks in the bomb's own row whose column is within Range. A bomb at column 4 reaches
        // columns 3 to 5.
        Parent.ForEach<Brick>(brick =>
        {
            if (Mathf.Abs(position - brick.position) <= Range)
            {
                brick.HitByBomb(ball);
            }
        });
    }
}
