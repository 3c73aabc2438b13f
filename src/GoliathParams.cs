/// <summary>
/// Parameter names of the analytics events the game posts through BattleBreakGoliath.
/// </summary>
public enum GoliathParams
{
    country,
    login_type,
    platform,
    server_version,
    display_name,
    email,
    session_length,
    match_id,
    duration,
    is_challenge,
    is_rematch,
    /// <summary>
    /// True for a match against the bot.
    /// </summary>
    is_c_match,
    tier,
    match_result,
    action,
    friends_number,
    timestamp
}
