/*
 * Serializable board row: a position and an ordered list of row objects, created empty. Two rows
 * match when positions and object counts agree and each object equals the one at the same index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.GameModels
{
    [Serializable]
    public class RowModel
    {
        public int Position;
        public List<RowObjectModel> objects = new List<RowObjectModel>();
        public RowModel() { }

        public override bool Equals( object obj )
        {
            var o = obj as RowModel;
            if ( o == null )
                return false;

            if ( Position != o.Position )
                return false;

            if ( objects.Count != o.objects.Count )
                return false;

            for ( var i = 0; i < objects.Count; i++ )
            {
                // Equals is virtual, so a BrickObjectModel on this side also compares MaxValue and
                // rotation.
                if ( !objects[i].Equals( o.objects[i] ) )
                    return false;
            }

            return true;
        }

    }
}
