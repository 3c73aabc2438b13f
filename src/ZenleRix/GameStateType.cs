namespace ZenleRix
{
    /// <summary>
    /// The application's top-level states. OfflineMenu has no state object of its own; the
    /// manager sends it to Initializing, which retries the sign-in.
    /// </summary>
    public enum GameStateType
    {
        Initializing,
        MainMenu,
        OfflineMenu,
        SearchingOpponent,
        PlayingGameplay,
        AfterGameplay
    }
}
