/*
 * Serializable board of one player as an ordered list of rows, with the constant
 * NumberOfBrickPerRow set to 9. Two boards are equal when they hold the same number of rows and
 * each row equals its counterpart at the same index.
 */
using System.Collections.Generic;

namespace Assets.Scripts.GameModels
{
    [System.Serializable]
    public class PlayerBoard
    {
        public const int NumberOfBrickPerRow = 9;
        public List<RowModel> Rows;

        public PlayerBoard() { }

        public override bool Equals( object obj )
        {
            var o = obj as PlayerBoard;
            if ( o == null )
                return false;

            if ( Rows.Count != o.Rows.Count )
                return false;

            for ( var i=0;i<Rows.Count;i++ )
			{
                if ( !Rows[i].Equals( o.Rows[i] ) )
                    return false;
			}

            return true;
        }
    }
}
