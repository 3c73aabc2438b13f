/*
 * Serializable object in a row with a type, a slot position and a value held as an ObscuredInt.
 * The ObscuredInt is excluded from serialization; the serialization callbacks copy it through the
 * plain int ValueS, so a round trip restores Value. Equals compares position, type and the
 * encrypted forms of Value.
 */
using System.Runtime.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Assets.Scripts.GameModels
{
    [System.Serializable]
    public class RowObjectModel
    {
        public ObjectType Type;
        public int Position;

        [System.NonSerialized]
        public ObscuredInt Value;
        int ValueS;

        public RowObjectModel( ObjectType type )
        {
            Type = type;
        }

        public RowObjectModel( ObjectType type, int position )
        {
            this.Type = type;
            this.Position = position;
        }

        public override bool Equals( object obj )
        {
            var o = obj as RowObjectModel;
            if ( o == null )
                return false;

            if ( Position != o.Position )
                return false;

            if ( Type != o.Type )
                return false;

            if (Value.GetEncrypted() != o.Value.GetEncrypted())
                return false;

            return true;
        }

        /// <summary>
        /// OnSerializing runs before the fields are written, so ValueS already holds the current
        /// Value when it is stored; OnDeserialized runs after ValueS is read back.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingMethod( StreamingContext context )
        {
            ValueS = Value;
        }

        [OnDeserialized]
        internal void OnDeserializedMethod( StreamingContext context )
        {
            Value = ValueS;
        }
    }
}
