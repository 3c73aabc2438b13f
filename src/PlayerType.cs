/// <summary>
/// Side of the board. None (the default) marks a side that was never set.
/// </summary>
public enum PlayerType
{
    None,
    Bottom,
    Top
}
