/*
 * Request for the ClaimFreeGift cloud function. When a reply is null or has a nonzero Status, it
 * takes the configured FreeSCReward back out of the local user's SoftCurrency and logs an error.
 */
using ZenleRix;
using Core.InitData;

public class PlayFabClaimFreeGiftRequest : PlayFabBaseRequest<PlayFabClaimFreeGiftRequest.Response>
{
  public PlayFabClaimFreeGiftRequest() : base("ClaimFreeGift") { }

  protected override void OnResponse(Response response)
  {
    if (response == null || response.Status != 0)
    {
      // Not reached when the call itself fails, since ErrorCallback skips OnResponse; only a null
      // or nonzero-status reply subtracts.
      Singleton<UserProfileManager>.instance.CurrentUser.Inventory.SoftCurrency -= Singleton<InitDataManager>.instance.initData.GameConfig.FreeSCReward;

      UnityEngine.Debug.LogError("[PlayFabClaimFreeGiftRequest] Response ERROR");
    }
    else
    {
      UnityEngine.Debug.Log("[PlayFabClaimFreeGiftRequest] Claimed: " + response.SCReward + " coins");
    }
  }

  public class Response
  {
    public int Status;
    public string ClaimedTime;
    public int SCReward;
	}
}
