// Stand-in for the PlayFab client SDK's request and result models (backend service client): the members the game reads and writes.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon
    {
    }

    public class PlayFabResultCommon
    {
        /// <summary>The request this result answers.</summary>
        public PlayFabRequestCommon Request;
        public object CustomData;
    }
}

namespace PlayFab.ClientModels
{
    // ---- sign-in and linking ----
    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
        public string OS;
        public string AndroidDevice;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithIOSDeviceIDRequest : PlayFabRequestCommon
    {
        public string DeviceId;
        public string OS;
        public string DeviceModel;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithFacebookRequest : PlayFabRequestCommon
    {
        public string AccessToken;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public DateTime? LastLoginTime;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class LinkFacebookAccountRequest : PlayFabRequestCommon
    {
        public string AccessToken;
        public bool? ForceLink;
    }

    public class LinkFacebookAccountResult : PlayFabResultCommon
    {
    }

    public class UnlinkFacebookAccountResult : PlayFabResultCommon
    {
    }

    public class LinkCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? ForceLink;
    }

    public class LinkCustomIDResult : PlayFabResultCommon
    {
    }

    // ---- player profile ----
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
        public bool GetUserData;
        public bool GetUserReadOnlyData;
    }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
    {
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, VirtualCurrencyRechargeTime> UserVirtualCurrencyRechargeTimes;
        public Dictionary<string, UserDataRecord> UserData;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public DateTime Created;
        public UserTitleInfo TitleInfo;
        public UserCustomIdInfo CustomIdInfo;
        public UserFacebookInfo FacebookInfo;
        public UserGameCenterInfo GameCenterInfo;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
        public DateTime Created;
        public DateTime? LastLogin;
    }

    public class UserCustomIdInfo
    {
        public string CustomId;
    }

    public class UserFacebookInfo
    {
        public string FacebookId;
        public string FullName;
    }

    public class UserGameCenterInfo
    {
        public string GameCenterId;
    }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
    }

    public class VirtualCurrencyRechargeTime
    {
        public int RechargeMax;
        public DateTime RechargeTime;
        public int SecondsToRecharge;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public DateTime? PurchaseDate;
        public string UnitCurrency;
        public uint UnitPrice;
        public string BundleParent;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
        public uint DataVersion;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }

    public class GetPlayerStatisticsRequest : PlayFabRequestCommon
    {
        public List<string> StatisticNames;
    }

    public class GetPlayerStatisticsResult : PlayFabResultCommon
    {
        public List<StatisticValue> Statistics;
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public uint Version;
    }

    // ---- title data, catalog, store, purchases ----
    public class GetTitleDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        /// <summary>A JSON object in a string.</summary>
        public string CustomData;
        public CatalogItemBundleInfo Bundle;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class GetStoreItemsRequest : PlayFabRequestCommon
    {
        public string StoreId;
        public string CatalogVersion;
    }

    public class GetStoreItemsResult : PlayFabResultCommon
    {
        public string StoreId;
        public string CatalogVersion;
        public List<StoreItem> Store;
    }

    public class StoreItem
    {
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public string StoreId;
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
    }

    public class PurchaseItemResult : PlayFabResultCommon
    {
        public List<ItemInstance> Items;
    }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string ReceiptJson;
        public string Signature;
        public string CurrencyCode;
        public uint? PurchasePrice;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon
    {
    }

    // ---- server time, cloud script, events, push ----
    public class GetTimeRequest : PlayFabRequestCommon
    {
    }

    public class GetTimeResult : PlayFabResultCommon
    {
        public DateTime Time;
    }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        /// <summary>Any object; its public fields and properties are the script's arguments.</summary>
        public object FunctionParameter;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        /// <summary>The script's return value (a parsed JSON value).</summary>
        public object FunctionResult;
        public List<LogStatement> Logs;
        public ScriptExecutionError Error;
    }

    public class LogStatement
    {
        public string Level;
        public string Message;
        public object Data;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
        public string StackTrace;
    }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public string EventName;
        public Dictionary<string, object> Body;
        public DateTime? Timestamp;
    }

    public class WriteEventResponse : PlayFabResultCommon
    {
        public string EventId;
    }

    public class AndroidDevicePushNotificationRegistrationRequest : PlayFabRequestCommon
    {
        public string DeviceToken;
    }

    public class AndroidDevicePushNotificationRegistrationResult : PlayFabResultCommon
    {
    }

    public class RegisterForIOSPushNotificationRequest : PlayFabRequestCommon
    {
        public string DeviceToken;
    }

    public class RegisterForIOSPushNotificationResult : PlayFabResultCommon
    {
    }

    public class GetPhotonAuthenticationTokenRequest : PlayFabRequestCommon
    {
        public string PhotonApplicationId;
    }

    public class GetPhotonAuthenticationTokenResult : PlayFabResultCommon
    {
        public string PhotonCustomAuthenticationToken;
    }

    // ---- friends ----
    public class GetFriendsListRequest : PlayFabRequestCommon
    {
        public bool? IncludeFacebookFriends;
    }

    public class GetFriendsListResult : PlayFabResultCommon
    {
        public List<FriendInfo> Friends;
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string TitleDisplayName;
        public UserFacebookInfo FacebookInfo;
    }

    public class GetFriendLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
        public bool? IncludeFacebookFriends;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;
    }

    public class GetPlayFabIDsFromFacebookIDsRequest : PlayFabRequestCommon
    {
        public List<string> FacebookIDs;
    }

    public class GetPlayFabIDsFromFacebookIDsResult : PlayFabResultCommon
    {
        public List<FacebookPlayFabIdPair> Data;
    }

    public class FacebookPlayFabIdPair
    {
        public string FacebookId;
        public string PlayFabId;
    }

    public class AddFriendRequest : PlayFabRequestCommon
    {
        public string FriendPlayFabId;
    }

    public class AddFriendResult : PlayFabResultCommon
    {
        public bool Created;
    }
}
