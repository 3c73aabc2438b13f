/*
 * Request for the RedeemCoupon cloud function with the coupon code; the reply gives a status from
 * the enum below and the granted item instances.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Json;

public class PlayFabReedemCouponRequest : PlayFabBaseRequest<PlayFabReedemCouponRequest.CouponResponse>
{
    public PlayFabReedemCouponRequest(string coupon) : base("RedeemCoupon")
    {
        Coupon = coupon;
    }

    public string Coupon { get; private set; }

    public class CouponResponse
    {
        /// <summary>
        /// An enum field that is never set stays None (0), distinct from Success (4).
        /// </summary>
        public CouponResponseStatus status;
        public List<ItemInstance> items;
    }
    
    public enum CouponResponseStatus
    {
        None = 0,
        Used = 1,
        CouponCodeNotFound = 2,
        ItemAlreadyInInventory = 3,
        Success = 4
    }
}
