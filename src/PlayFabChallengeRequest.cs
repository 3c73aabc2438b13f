/*
 * Request for the StartChallenge cloud function with the target player, arena, sender name and
 * FbId; building any instance sets a shared static flag.
 */
using UnityEngine;

public class PlayFabChallengeRequest : PlayFabBaseRequest<PlayFabChallengeRequest.Response>
{
    public string PlayerId;
    public string ArenaId;
    public string PlayerName;
    public string SenderFbIdId;

    public PlayFabChallengeRequest(string playerId, string myPlayerName, string arenaId, string senderFbId) : base("StartChallenge")
    {
        ArenaId = arenaId;
        PlayerId = playerId;
        PlayerName = myPlayerName;
        SenderFbIdId = senderFbId;
        // Set at construction rather than on a successful reply, and only ever set to true here,
        // so it stays true once any request is created.
        WasAtLeastOneSent = true;
    }
    
    public static bool WasAtLeastOneSent { get; private set; }
    
    protected override void OnResponse(Response response)
    {
        // The base hook is empty, so this override only adds a log line.
        base.OnResponse(response);
        
        Debug.Log("Response");
    }

    public class Response
    {
        bool PushSent;
    }
}
