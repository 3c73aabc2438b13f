// Stand-in for the PlayFab backend service: friends lists (own friends and, asked for, Facebook friends who play), friend leaderboards, Facebook id look-up.
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    public static partial class Backend
    {
        /// <summary>The player's friends: those added with AddFriend and, if asked, their Facebook friends who have accounts.</summary>
        private static List<Account> Friends(BackendTransaction tx, Account account, bool includeFacebookFriends)
        {
            var friends = account.Friends.Select(tx.Get).Where(a => a != null).ToList();
            if (includeFacebookFriends && account.FacebookId != null)
            {
                var user = FacebookTestServer.FindUser(account.FacebookId);
                if (user != null && user.Friends != null)
                    foreach (var facebookId in user.Friends)
                    {
                        var friend = tx.Find("facebook:" + facebookId);
                        if (friend != null && friend.PlayFabId != account.PlayFabId && friends.All(f => f.PlayFabId != friend.PlayFabId))
                            friends.Add(friend);
                    }
            }
            return friends;
        }

        internal static GetFriendsListResult GetFriendsList(BackendTransaction tx, GetFriendsListRequest request)
        {
            return new GetFriendsListResult
            {
                Friends = Friends(tx, Me(tx), request.IncludeFacebookFriends == true).Select(friend => new FriendInfo
                {
                    FriendPlayFabId = friend.PlayFabId,
                    TitleDisplayName = friend.DisplayName,
                    FacebookInfo = friend.FacebookId == null ? null : new UserFacebookInfo { FacebookId = friend.FacebookId, FullName = friend.FacebookName }
                }).ToList()
            };
        }

        /// <summary>The player and their friends who have the statistic, highest first.</summary>
        internal static GetLeaderboardResult GetFriendLeaderboard(BackendTransaction tx, GetFriendLeaderboardRequest request)
        {
            var statistic = RequireId(request.StatisticName, "StatisticName");
            var me = Me(tx);
            var players = new List<Account> { me };
            players.AddRange(Friends(tx, me, request.IncludeFacebookFriends == true));
            var ranked = players.Where(p => p.Statistics.ContainsKey(statistic))
                .OrderByDescending(p => p.Statistic(statistic))
                .Skip(request.StartPosition)
                .Take(request.MaxResultsCount ?? 10)
                .ToList();
            return new GetLeaderboardResult
            {
                Leaderboard = ranked.Select((p, i) => new PlayerLeaderboardEntry
                {
                    PlayFabId = p.PlayFabId,
                    DisplayName = p.DisplayName,
                    StatValue = p.Statistic(statistic),
                    Position = request.StartPosition + i
                }).ToList()
            };
        }

        internal static GetPlayFabIDsFromFacebookIDsResult GetPlayFabIDsFromFacebookIDs(BackendTransaction tx, GetPlayFabIDsFromFacebookIDsRequest request)
        {
            var pairs = new List<FacebookPlayFabIdPair>();
            foreach (var facebookId in (request.FacebookIDs ?? new List<string>()).Distinct())
            {
                var account = tx.Find("facebook:" + facebookId);
                if (account != null)
                    pairs.Add(new FacebookPlayFabIdPair { FacebookId = facebookId, PlayFabId = account.PlayFabId });
            }
            return new GetPlayFabIDsFromFacebookIDsResult { Data = pairs };
        }

        internal static AddFriendResult AddFriend(BackendTransaction tx, AddFriendRequest request)
        {
            var me = Me(tx);
            // Only FriendPlayFabId is read, so a request naming the friend by username, email or
            // title display name, which PlayFab accepts, fails here as InvalidParams.
            var friend = tx.Get(RequireId(request.FriendPlayFabId, "FriendPlayFabId"));
            if (friend == null)
                throw new BackendException(PlayFabErrorCode.AccountNotFound, "No player " + request.FriendPlayFabId);
            if (friend.PlayFabId == me.PlayFabId)
                throw new BackendException(PlayFabErrorCode.InvalidParams, "A player cannot befriend themselves");
            if (me.Friends.Contains(friend.PlayFabId))
                throw new BackendException(PlayFabErrorCode.UsersAlreadyFriends, "Already friends with " + friend.PlayFabId);
            me.Friends.Add(friend.PlayFabId);
            return new AddFriendResult { Created = true };
        }
    }
}
