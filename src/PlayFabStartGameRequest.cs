/// <summary>
/// Builds a StartGame request that carries arena, opponent and ball ids, and receives a Response
/// with a status code and the game record.
/// </summary>
public class PlayFabStartGameRequest : PlayFabBaseRequest<PlayFabStartGameRequest.Response>
{
    public class Response
    {
        public int Status;
        public PlayFabGame Game;
    }
    
    public string ArenaId;
    public string OpponentId;
    public string BallId;

    public PlayFabStartGameRequest(string arenaId, string opponentId, string ballId)
        : base("StartGame")
    {
        ArenaId = arenaId;
        OpponentId = opponentId;
        BallId = ballId;
    }

    protected override void OnResponse(Response response)
    {
       
        // Status 0 counts as success; a null response or any other status returns at once.
        if (response == null || response.Status != 0)
            return;
    }
}
