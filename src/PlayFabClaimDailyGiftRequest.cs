/// <summary>
/// Request for the ClaimDailyGift cloud function that logs the SCReward when the reply's Status is
/// 0 and logs an error otherwise.
/// </summary>
public class PlayFabClaimDailyGiftRequest : PlayFabBaseRequest<PlayFabClaimDailyGiftRequest.Response>
{
  public PlayFabClaimDailyGiftRequest() : base("ClaimDailyGift") { }

  protected override void OnResponse(Response response)
  {
    // Null here means the result could not be deserialized; failed calls never reach OnResponse.
    if (response == null || response.Status != 0)
    {
      UnityEngine.Debug.LogError("[PlayFabClaimDailyGiftRequest] Response ERROR");
    }
    else
    {
      UnityEngine.Debug.Log("[PlayFabClaimDailyGiftRequest] Claimed: " + response.SCReward + " coins");
    }
  }

  public class Response
  {
    public int Status;
    public string ClaimedTime;
    public int SCReward;
	}
}
