/*
 * Request for the DeleteChallenge cloud function with the target PlayerId; the reply type has no
 * fields, so a non-null reply only signals that one arrived.
 */
using PlayFab;
using UnityEngine;

public class PlayFabDeleteChallengeRequest : PlayFabBaseRequest<PlayFabDeleteChallengeRequest.Response>
{
    public string PlayerId;

    public PlayFabDeleteChallengeRequest(string playerId) : base("DeleteChallenge")
    {
        this.PlayerId = playerId;
    }

    public class Response
    {
        
    }
}
