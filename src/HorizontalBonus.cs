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
        // Copies the row first, since taking damage may remove bricks from it while it is being
        // walked.
        var brickInRow = Parent.ToList();
        foreach (var overlapBonus in brickInRow)
        {
            var brick = overlapBonus as Brick;
            if (brick != null)
                brick.CheckTakeDamage(ball);
        }
    }
}
