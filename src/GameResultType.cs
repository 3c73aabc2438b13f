/// <summary>
/// How a match ended, seen from the player passed to GameManager.GameOver. GameOverBound casts 0 and
/// 1 to it, so Winner and Loser must keep those values. The names are sent to analytics.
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
