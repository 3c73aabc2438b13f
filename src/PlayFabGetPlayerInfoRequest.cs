/// <summary>
/// Request for the GetPlayerInfo cloud function with a PlayerId; the reply gives that player's SC
/// and Level.
/// </summary>
public class PlayFabGetPlayerInfoRequest : PlayFabBaseRequest<PlayFabGetPlayerInfoRequest.Response>
{
    public string PlayerId;

    public PlayFabGetPlayerInfoRequest(string playerId) : base("GetPlayerInfo")
    {
        PlayerId = playerId;
    }

    public class Response
    {
        public int SC;
        public int Level;

    }
}
