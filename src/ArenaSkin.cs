using System;
using UnityEngine;

/// <summary>
/// One board look: the background picture, its tint, and the colour of the texts drawn on the
/// board.
/// </summary>
[Serializable]
public class ArenaSkin
{
    public ArenaSkinId id;
    public Sprite background;
    public Color backgroundTint = Color.white;
    public Color textColor = Color.white;
}
