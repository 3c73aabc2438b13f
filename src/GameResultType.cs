/// <summary>
/// How a match ended, seen from the player passed to GameManager.GameOver. The names are sent to
/// analytics.
/// </summary>
public enum GameResultType
{
    Winner = 0,
    Loser = 1,
    None,
    user_quitted,
    user_disconnected,
    CLEANIG
}
