/*
 * Request for the BroadcastOnlineVer2 cloud function, carrying the player name, FbId and a list of
 * friends identified by PlayfabId; the reply holds a list of status flags.
 */
using System.Collections.Generic;

public class PlayFabBroadcastOnlineRequest : PlayFabBaseRequest<PlayFabBroadcastOnlineRequest.Response>
{
    public string PlayerName;
    public string FbId;
    public List<Player> Friends;

    public PlayFabBroadcastOnlineRequest(string playerName, List<Player> friends, string fbId) : base("BroadcastOnlineVer2")
    {
        PlayerName = playerName;
        Friends = friends;
        FbId = fbId;
    }
    
    public class Player
    {
        public string PlayfabId;
    }
    
    public class Response
    {
        public List<bool> status;
    }
}
