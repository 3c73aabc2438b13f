/// <summary>
/// Windows held by UIWindowManager, one of each.
/// </summary>
public enum UIWindowId
{
    ArenaChallenge,
    ArenaChallengePopUp,
    BallInformation,
    BundleItem,
    Confirmation,
    DailyGift,
    FacebookFriends,
    FacebookLogin,
    FreeCoins,
    GameResult,
    GameResultMessage,
    LevelUp,
    NotEnoughFunds,
    RateUs,
    Settings,
    Shop,
    TurnOnNotification,
    UserProfile,
    WatchMoreVideos
}
