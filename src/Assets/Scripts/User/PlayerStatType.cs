namespace Assets.Scripts.User
{
    /// <summary>
    /// Player statistics kept by the backend. Names are the statistic names; values must run 0, 1,
    /// 2 in declaration order.
    /// </summary>
    public enum PlayerStatType
    {
        Total_Games,
        Total_Wins,
        Total_Coins_Won,
        /// <summary>
        /// Minutes since 1970 UTC, set at each login.
        /// </summary>
        Last_Login,
        Player_Level
    }
}
