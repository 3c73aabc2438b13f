/*
 * Drag input a player sends to the opponent, which applies it there.
 */
using System;
using UnityEngine;

[Serializable]
public class NetworkMove
{
    public float angle;
    public float distance;
    public bool inZone;
    public bool isdraging;
}
