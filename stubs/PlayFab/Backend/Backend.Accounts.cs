// Stand-in for the PlayFab backend service: sign-in, linked accounts, player profile, data and statistics.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    public static partial class Backend
    {
        private const string LastLoginStatistic = "Last_Login";

        internal static void SetSession(LoginResult result)
        {
            SessionPlayFabId = result.PlayFabId;
        }

        /// <summary>Signs in by an identity key; creates the account when asked to and none exists.</summary>
        internal static LoginResult SignIn(BackendTransaction tx, string identityKey, bool? createAccount,
            GetPlayerCombinedInfoRequestParams info, Action<Account> link)
        {
            var account = tx.Find(identityKey);
            bool created = false;
            if (account == null)
            {
                if (createAccount != true)
                    throw new BackendException(PlayFabErrorCode.AccountNotFound, "User not found");
                account = NewAccount(tx);
                created = true;
                tx.Index[identityKey] = account.PlayFabId;
                Console.WriteLine("[PlayFab] created account " + account.PlayFabId + " for " + identityKey);
            }
            if (link != null)
                link(account);

            var previous = account.LastLogin;
            account.LastLogin = DateTime.UtcNow;
            account.PendingLoginStamp = account.LastLogin;
            return new LoginResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = account.PlayFabId + "-" + BackendTransaction.NewId(),
                NewlyCreated = created,
                LastLoginTime = previous,
                InfoResultPayload = info == null ? null : Payload(tx, account, info)
            };
        }

        private static Account NewAccount(BackendTransaction tx)
        {
            var account = tx.Create();
            foreach (var pair in TitleContent.StartingCurrencies)
                account.VirtualCurrency[pair.Key] = pair.Value;
            var seed = TitleContent.NewPlayer;
            foreach (var pair in seed.UserData) account.UserData[pair.Key] = pair.Value;
            foreach (var pair in seed.ReadOnlyData) account.ReadOnlyData[pair.Key] = pair.Value;
            foreach (var pair in seed.Statistics) account.Statistics[pair.Key] = pair.Value;
            return account;
        }

        internal static string RequireId(string value, string name)
        {
            if (string.IsNullOrEmpty(value))
                throw new BackendException(PlayFabErrorCode.InvalidParams, name + " is required");
            return value;
        }

        /// <summary>The Facebook user a token belongs to, as Facebook would tell the server.</summary>
        private static string FacebookUserFromToken(string token)
        {
            var userId = FacebookTestServer.UserIdFromToken(token);
            if (userId == null)
                throw new BackendException(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook access token");
            return userId;
        }

        private static void SetFacebook(Account account, string facebookId)
        {
            var user = FacebookTestServer.FindUser(facebookId);
            account.FacebookId = facebookId;
            account.FacebookName = user != null ? user.Name : facebookId;
        }

        /// <summary>Points an identity at an account; an identity held by another account is refused unless forced.</summary>
        internal static void Link(BackendTransaction tx, Account account, string kind, string id, bool force,
            Func<Account, string> get, Action<Account, string> set)
        {
            var key = kind + ":" + id;
            var owner = tx.Find(key);
            if (owner != null && owner.PlayFabId != account.PlayFabId)
            {
                if (!force)
                    throw new BackendException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This " + kind + " account is already linked to another player");
                set(owner, null);
            }
            var current = get(account);
            if (current != null && current != id)
            {
                if (!force)
                    throw new BackendException(PlayFabErrorCode.AccountAlreadyLinked, "The player already has another " + kind + " account linked");
                tx.Index.Remove(kind + ":" + current);
            }
            set(account, id);
            tx.Index[key] = account.PlayFabId;
        }

        internal static LoginResult LoginWithCustomID(BackendTransaction tx, LoginWithCustomIDRequest request)
        {
            var id = RequireId(request.CustomId, "CustomId");
            return SignIn(tx, "custom:" + id, request.CreateAccount, request.InfoRequestParameters, a => a.CustomId = id);
        }

        internal static LoginResult LoginWithAndroidDeviceID(BackendTransaction tx, LoginWithAndroidDeviceIDRequest request)
        {
            var id = RequireId(request.AndroidDeviceId, "AndroidDeviceId");
            return SignIn(tx, "android:" + id, request.CreateAccount, request.InfoRequestParameters, a => a.AndroidDeviceId = id);
        }

        internal static LoginResult LoginWithIOSDeviceID(BackendTransaction tx, LoginWithIOSDeviceIDRequest request)
        {
            var id = RequireId(request.DeviceId, "DeviceId");
            return SignIn(tx, "ios:" + id, request.CreateAccount, request.InfoRequestParameters, a => a.IOSDeviceId = id);
        }

        internal static LoginResult LoginWithFacebook(BackendTransaction tx, LoginWithFacebookRequest request)
        {
            var facebookId = FacebookUserFromToken(request.AccessToken);
            return SignIn(tx, "facebook:" + facebookId, request.CreateAccount, request.InfoRequestParameters, a => SetFacebook(a, facebookId));
        }

        internal static LinkFacebookAccountResult LinkFacebookAccount(BackendTransaction tx, LinkFacebookAccountRequest request)
        {
            var facebookId = FacebookUserFromToken(request.AccessToken);
            Link(tx, Me(tx), "facebook", facebookId, request.ForceLink == true, a => a.FacebookId,
                (a, id) => { if (id == null) { a.FacebookId = null; a.FacebookName = null; } else SetFacebook(a, id); });
            return new LinkFacebookAccountResult();
        }

        internal static LinkCustomIDResult LinkCustomID(BackendTransaction tx, LinkCustomIDRequest request)
        {
            var id = RequireId(request.CustomId, "CustomId");
            Link(tx, Me(tx), "custom", id, request.ForceLink == true, a => a.CustomId, (a, value) => a.CustomId = value);
            return new LinkCustomIDResult();
        }

        internal static GetPlayerCombinedInfoResultPayload Payload(BackendTransaction tx, Account account, GetPlayerCombinedInfoRequestParams info)
        {
            // The key filters (UserDataKeys, UserReadOnlyDataKeys) and the statistics, title data
            // and profile flags of the request are ignored in this stub, while PlayFab honours
            // them.
            var payload = new GetPlayerCombinedInfoResultPayload();
            if (info.GetUserAccountInfo)
            {
                payload.AccountInfo = new UserAccountInfo
                {
                    PlayFabId = account.PlayFabId,
                    Created = account.Created,
                    TitleInfo = new UserTitleInfo { DisplayName = account.DisplayName, Created = account.Created, LastLogin = account.LastLogin },
                    CustomIdInfo = account.CustomId == null ? null : new UserCustomIdInfo { CustomId = account.CustomId },
                    FacebookInfo = account.FacebookId == null ? null : new UserFacebookInfo { FacebookId = account.FacebookId, FullName = account.FacebookName }
                };
            }
            if (info.GetUserInventory)
                payload.UserInventory = TitleContent.Copy(account.Inventory);
            if (info.GetUserVirtualCurrency)
            {
                payload.UserVirtualCurrency = TitleContent.StartingCurrencies.Keys.Union(account.VirtualCurrency.Keys)
                    .ToDictionary(code => code, code => account.Currency(code));
                payload.UserVirtualCurrencyRechargeTimes = new Dictionary<string, VirtualCurrencyRechargeTime>();
            }
            if (info.GetUserData)
                payload.UserData = Records(account.UserData);
            if (info.GetUserReadOnlyData)
                payload.UserReadOnlyData = Records(account.ReadOnlyData);
            return payload;
        }

        private static Dictionary<string, UserDataRecord> Records(Dictionary<string, string> data)
        {
            // Every record is stamped with the time of this read, unlike PlayFab, which gives the
            // time the key was last written.
            return data.ToDictionary(pair => pair.Key, pair => new UserDataRecord { Value = pair.Value, LastUpdated = DateTime.UtcNow });
        }

        internal static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(BackendTransaction tx, GetPlayerCombinedInfoRequest request)
        {
            var account = Me(tx);
            return new GetPlayerCombinedInfoResult
            {
                PlayFabId = account.PlayFabId,
                InfoResultPayload = Payload(tx, account, request.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams())
            };
        }

        internal static GetPlayerStatisticsResult GetPlayerStatistics(BackendTransaction tx, GetPlayerStatisticsRequest request)
        {
            var account = Me(tx);
            var result = new GetPlayerStatisticsResult
            {
                Statistics = account.Statistics
                    .Where(pair => request.StatisticNames == null || request.StatisticNames.Contains(pair.Key))
                    .Select(pair => new StatisticValue { StatisticName = pair.Key, Value = pair.Value })
                    .ToList()
            };
            // The sign-in stamp is written once the session's first read has seen the previous one
            // (friends compare their last sign-in with the player's earlier one).
            if (account.PendingLoginStamp.HasValue)
            {
                account.Statistics[LastLoginStatistic] = (int)(account.PendingLoginStamp.Value - DateTime.UnixEpoch).TotalMinutes;
                account.PendingLoginStamp = null;
            }
            return result;
        }

        internal static UpdateUserDataResult UpdateUserData(BackendTransaction tx, UpdateUserDataRequest request)
        {
            var account = Me(tx);
            if (request.Data != null)
                foreach (var pair in request.Data)
                {
                    if (pair.Value == null) account.UserData.Remove(pair.Key);
                    else account.UserData[pair.Key] = pair.Value;
                }
            if (request.KeysToRemove != null)
                foreach (var key in request.KeysToRemove)
                    account.UserData.Remove(key);
            return new UpdateUserDataResult();
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(BackendTransaction tx, UpdateUserTitleDisplayNameRequest request)
        {
            var name = request.DisplayName == null ? null : request.DisplayName.Trim();
            if (string.IsNullOrEmpty(name) || name.Length < 3 || name.Length > 25)
                throw new BackendException(PlayFabErrorCode.InvalidDisplayName, "A display name has 3 to 25 characters");
            Me(tx).DisplayName = name;
            return new UpdateUserTitleDisplayNameResult { DisplayName = name };
        }

        internal static WriteEventResponse WritePlayerEvent(BackendTransaction tx, WriteClientPlayerEventRequest request)
        {
            var account = Me(tx);
            RequireId(request.EventName, "EventName");
            account.Events.Add(new PlayerEvent { EventName = request.EventName, Timestamp = request.Timestamp ?? DateTime.UtcNow, Body = request.Body });
            // Only the latest events are kept.
            if (account.Events.Count > 500)
                account.Events.RemoveRange(0, account.Events.Count - 500);
            return new WriteEventResponse { EventId = BackendTransaction.NewId() };
        }

        internal static void RegisterPush(BackendTransaction tx, string platform, string deviceToken)
        {
            var account = Me(tx);
            account.PushPlatform = platform;
            account.PushDeviceToken = RequireId(deviceToken, "DeviceToken");
        }

        internal static GetPhotonAuthenticationTokenResult GetPhotonAuthenticationToken(BackendTransaction tx, GetPhotonAuthenticationTokenRequest request)
        {
            var account = Me(tx);
            RequireId(request.PhotonApplicationId, "PhotonApplicationId");
            return new GetPhotonAuthenticationTokenResult { PhotonCustomAuthenticationToken = "photon-" + account.PlayFabId + "-" + BackendTransaction.NewId() };
        }
    }
}
