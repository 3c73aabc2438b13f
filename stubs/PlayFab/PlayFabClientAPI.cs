// Stand-in for the PlayFab client SDK's PlayFabClientAPI (backend service client): every call the game makes, answered by the backend stand-in on a later frame.
using System;
using PlayFab.ClientModels;
using PlayFab.StandIn;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn()
        {
            return Backend.SessionPlayFabId != null;
        }

        // ---- sign-in and linking ----
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("LoginWithCustomID", request, resultCallback, errorCallback, customData, Backend.LoginWithCustomID, false, Backend.SetSession);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("LoginWithAndroidDeviceID", request, resultCallback, errorCallback, customData, Backend.LoginWithAndroidDeviceID, false, Backend.SetSession);
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("LoginWithIOSDeviceID", request, resultCallback, errorCallback, customData, Backend.LoginWithIOSDeviceID, false, Backend.SetSession);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("LoginWithFacebook", request, resultCallback, errorCallback, customData, Backend.LoginWithFacebook, false, Backend.SetSession);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("LinkFacebookAccount", request, resultCallback, errorCallback, customData, Backend.LinkFacebookAccount);
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("LinkCustomID", request, resultCallback, errorCallback, customData, Backend.LinkCustomID);
        }

        // ---- player profile ----
        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("GetPlayerCombinedInfo", request, resultCallback, errorCallback, customData, Backend.GetPlayerCombinedInfo);
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("GetPlayerStatistics", request, resultCallback, errorCallback, customData, Backend.GetPlayerStatistics);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("UpdateUserData", request, resultCallback, errorCallback, customData, Backend.UpdateUserData);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("UpdateUserTitleDisplayName", request, resultCallback, errorCallback, customData, Backend.UpdateUserTitleDisplayName);
        }

        // ---- title data, time, catalog, store, purchases ----
        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("GetTitleData", request, resultCallback, errorCallback, customData, Backend.GetTitleData);
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("GetTime", request, resultCallback, errorCallback, customData, Backend.GetTime);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("GetCatalogItems", request, resultCallback, errorCallback, customData, Backend.GetCatalogItems);
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("GetStoreItems", request, resultCallback, errorCallback, customData, Backend.GetStoreItems);
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("PurchaseItem", request, resultCallback, errorCallback, customData, Backend.PurchaseItem);
        }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("ValidateGooglePlayPurchase", request, resultCallback, errorCallback, customData, Backend.ValidateGooglePlayPurchase);
        }

        // ---- cloud script, events, push ----
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("ExecuteCloudScript", request, resultCallback, errorCallback, customData, CloudScripts.Execute);
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("WritePlayerEvent", request, resultCallback, errorCallback, customData, Backend.WritePlayerEvent);
        }

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("AndroidDevicePushNotificationRegistration", request, resultCallback, errorCallback, customData,
                (tx, r) => { Backend.RegisterPush(tx, "Android", r.DeviceToken); return new AndroidDevicePushNotificationRegistrationResult(); });
        }

        public static void RegisterForIOSPushNotification(RegisterForIOSPushNotificationRequest request, Action<RegisterForIOSPushNotificationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("RegisterForIOSPushNotification", request, resultCallback, errorCallback, customData,
                (tx, r) => { Backend.RegisterPush(tx, "iOS", r.DeviceToken); return new RegisterForIOSPushNotificationResult(); });
        }

        public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("GetPhotonAuthenticationToken", request, resultCallback, errorCallback, customData, Backend.GetPhotonAuthenticationToken);
        }

        // ---- friends ----
        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("GetFriendsList", request, resultCallback, errorCallback, customData, Backend.GetFriendsList);
        }

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("GetFriendLeaderboard", request, resultCallback, errorCallback, customData, Backend.GetFriendLeaderboard);
        }

        public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request, Action<GetPlayFabIDsFromFacebookIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("GetPlayFabIDsFromFacebookIDs", request, resultCallback, errorCallback, customData, Backend.GetPlayFabIDsFromFacebookIDs);
        }

        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Backend.Call("AddFriend", request, resultCallback, errorCallback, customData, Backend.AddFriend);
        }
    }
}
