/// <summary>
/// Analytics event names the game posts through BattleBreakGoliath.
/// </summary>
public enum GoliathEvent
{
    init,
    session,
    match,
    match_details,
    facebook_invite,
    challenge
}
