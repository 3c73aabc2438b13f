// Stand-in for the Google Play Games plug-in's client configuration (sign-in service client): built once and handed to PlayGamesPlatform.InitializeInstance.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
