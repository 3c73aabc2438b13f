/// <summary>
/// Sends a WatchAd request and handles its reply, read as a claim-free-gift response, by checking
/// the status and then adjusting or logging the soft-currency reward.
/// </summary>
public class PlayFabWatchAdRequest : PlayFabBaseRequest<PlayFabClaimFreeGiftRequest.Response>
{
    public class Response
    {
        public int Status;
        public int SCReward;
    }
    
    public PlayFabWatchAdRequest()
        : base("WatchAd")
    {
    }

    protected override void OnResponse(PlayFabClaimFreeGiftRequest.Response response)
    {
        // A null reply or any nonzero Status counts as failure.
        if (response == null || response.Status != 0)
        {
            // On failure, the configured video ad reward is subtracted from the current user's
            // soft currency before the error is logged.
            ZenleRix.Singleton<UserProfileManager>.instance.CurrentUser.Inventory.SoftCurrency -=
                ZenleRix.Singleton<Core.InitData.InitDataManager>.instance.initData.GameConfig.VideoAdReward;
            UnityEngine.Debug.LogError("[PlayFabWatchAdRequest] Response ERROR");
        }
        else
        {
            UnityEngine.Debug.Log("[PlayFabWatchAdRequest] Claimed: " + response.SCReward + " coins");
        }
    }
}
