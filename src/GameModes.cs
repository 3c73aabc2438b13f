using System;

/// <summary>
/// Rule variations of a match. The name is part of the matchmaking room name, so both players
/// must use the same value.
/// </summary>
[Flags]
public enum GameModes
{
    None = 0,
    UnlimitedBallsLife = 1,
    BrickLifeCap = 2
}
