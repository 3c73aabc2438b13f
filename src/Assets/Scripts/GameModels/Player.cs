/*
 * Serializable per-side state: id, score, board, ball position as a float array and ball count.
 * Equals checks ball count and score, then the positions converted through
 * Utils.DeSerializeVector3 and compared as Vector3, then the board; Id plays no part.
 */
using Assets.Scripts.Utilities;

namespace Assets.Scripts.GameModels
{
    [System.Serializable]
    public class Player
    {
        public int Id;
        public int Score;
        public PlayerBoard Board;
        public float[] BallPosition;
        public int BallCount;

        public Player() { }

        public override bool Equals( object obj )
        {
            var o = obj as Player;
            if ( o == null )
                return false;

            if ( BallCount != o.BallCount )
                return false;

            if ( Score != o.Score )
                return false;

            if ( Utils.DeSerializeVector3(BallPosition) != Utils.DeSerializeVector3( o.BallPosition ) )
                return false;

            return Board.Equals( o.Board );
        }
    }
}
