/// <summary>
/// Holds one game's start and end times, arena, opponent and win flag.
/// </summary>
public class PlayFabGame
{
    public string StartTime;
    public string EndTime;
    public string ArenaId;
    public string OpponentId;
    public bool Winner;
}
