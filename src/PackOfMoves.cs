/*
 * Serializable lists of NetworkMove; the simpler form also stores a last angle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PackOfMoves
{
    public List<NetworkMove> moves;
}

[Serializable]
public class SimplerPackOfMoves
{
    public List<NetworkMove> moves;
    public float lastAngle;
}
