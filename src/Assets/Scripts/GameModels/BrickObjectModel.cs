/*
 * A row object that also carries MaxValue and a half-brick rotation byte. Two bricks are equal
 * only when both extras match and the base checks on position, type and value also pass.
 */
namespace Assets.Scripts.GameModels
{
    [System.Serializable]
    public class BrickObjectModel : RowObjectModel
    {
        public int MaxValue;

        public byte HalfBrickRotation;

        public BrickObjectModel( ObjectType type ) : base( type ) { }

        public override bool Equals( object obj )
        {
            var o = obj as BrickObjectModel;
            if ( o == null )
                return false;

            if ( MaxValue != o.MaxValue )
                return false;

            if ( HalfBrickRotation != o.HalfBrickRotation )
                return false;

            return base.Equals( o );
        }
    }
}
