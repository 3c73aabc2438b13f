/// <summary>
/// Request for the ClaimFBReward cloud function that logs the HCReward when Status is 0 and logs an
/// error otherwise.
/// </summary>
public class PlayFabClaimFBRewardRequest : PlayFabBaseRequest<PlayFabClaimFBRewardRequest.Response>
{
    public PlayFabClaimFBRewardRequest() : base("ClaimFBReward") { }

    protected override void OnResponse(Response response)
    {
        // Null means the result didn't deserialize; errors from the call itself skip this hook.
        if (response == null || response.Status != 0)
        {
            UnityEngine.Debug.LogError("[PlayFabClaimFBRewardRequest] Response ERROR");
        }
        else
        {
          UnityEngine.Debug.Log("[PlayFabClaimFBRewardRequest] Claimed: " + response.HCReward + " cash");
        }
    }

    public class Response
    {
        public int Status;
        public int HCReward;
	}
}
