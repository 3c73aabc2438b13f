/*
 * Line bonus that damages the bricks sharing its column position on both players' boards.
 */
using System.Collections.Generic;
using Assets.Scripts.GameModels;
using ZenleRix;

public class VerticalBonus : LineBonus
{
    public override ObjectType objectType
    {
        get { return ObjectType.VerticalBonus; }
    }

    protected override void DamageAllBricksInLine(Ball ball)
    {
        DamageAllBrickInColumnInManager(Singleton<GameManager>.instance.TopPlayer.rowsManager, ball);
        DamageAllBrickInColumnInManager(Singleton<GameManager>.instance.BottomPlayer.rowsManager, ball);
    }

    private void DamageAllBrickInColumnInManager(RowsManager manager, Ball ball)
    {
        // Bricks are gathered first and damaged afterwards, so damage that changes rows does not
        // disturb the scan. Example: a bonus at position 3 hits position 3 in every row of this
        // manager.
        var brickToDamage = new List<Brick>();
        foreach (var row in manager.rows)
        {
            row.ForEach<Brick>(brick =>
            {
                if (brick.position == position)
                    brickToDamage.Add(brick);
            });
        }
        foreach (var brick in brickToDamage)
        {
            brick.CheckTakeDamage(ball);
        }
    }
}
