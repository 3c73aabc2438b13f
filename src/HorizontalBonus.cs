/*
 * Line bonus that damages every brick in its own row.
 */
using System.Linq;
using Assets.Scripts.GameModels;

public class HorizontalBonus : LineBonus
{
    public override ObjectType objectType
    {
        get { return ObjectType.HorizontalBonus; }
    }

    protected override void DamageAllBricksInLine(Ball ball)
    {
        // Works on a copy, so damage that changes the row does not alter the loop.
        var rowObjects = Parent.ToList();
        foreach (var rowObject in rowObjects)
        {
            var brick = rowObject as Brick;
            if (brick != null)
                brick.CheckTakeDamage(ball);
        }
    }
}
