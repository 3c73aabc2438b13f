/*
 * Request for the EndGame cloud function that sends the arena, the win flag and the BallId. The
 * reply carries a Status and a PlayFabGame, which reach callers through the callback, while the
 * override itself takes no action on either.
 */
using Assets.Scripts.Level;
using Assets.Scripts.Managers;
using Assets.Scripts.Users;
using UnityEngine;

public class PlayFabEndGameRequest : PlayFabBaseRequest<PlayFabEndGameRequest.Response>
{
    public string ArenaId;
    public bool IsWinner;
    public string BallId;

    public PlayFabEndGameRequest(string arenaId, bool isWinner, string ballId) : base("EndGame")
    {
        ArenaId = arenaId;
        IsWinner = isWinner;
        BallId = ballId;
    }

    protected override void OnResponse(Response response)
    {
        base.OnResponse(response);
        if (response != null && response.Status != 0)
        {
            return;
        }
    }

    public class Response
    {
        public int Status;
        public PlayFabGame Game;
    }
}
