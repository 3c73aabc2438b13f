/*
 * Brick variant identified to the rest of the game as ObjectType.DiamondBrick.
 */
using Assets.Scripts.GameModels;

namespace Assets.Scripts.Board.RowObjects
{
    public class DiamondBrick : Brick
    {
        public override ObjectType objectType
        {
            get { return ObjectType.DiamondBrick; }
        }
    }
}
