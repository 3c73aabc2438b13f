/*
 * Builds the player's friend lists from PlayFab and the Facebook Graph API, adds leaderboard stats
 * to them, and drives the online-friend popups and broadcasts. Start hooks two events: when the
 * Facebook user loads, Init requests the PlayFab friends list. That reply fires three Graph calls,
 * for friend pictures, invitable friends and pending app requests. The pictures reply builds
 * FriendItems and starts a chain of requests: the level leaderboard, then the total-winnings
 * leaderboard. Setting FriendsInitialized fires OnFriendsInitialized, which runs the last-login
 * request added by OnUserInitialized. That reply shows recently-online popups and may queue
 * broadcast requests, which a coroutine sends one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.ZenleRix;
using Assets.Scripts.Social;
using Assets.Scripts.Tools;
using Assets.Scripts.UI.Windows.ArenaChallenge;
using Assets.Scripts.User;
using Core.InitData;
using Facebook.Unity;
using ZenleRix;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Object = System.Object;
using Random = System.Random;

namespace Assets.Scripts.Managers
{
    public class FacebookFriendsManager : Singleton<FacebookFriendsManager>
    {
        /// <summary>
        /// A latch set once Init has sent the friends request, so a second OnUserLoaded does not
        /// fetch the friends and append them again.
        /// </summary>
        private bool _isActive;
        private bool _friendsInitialized;
        private bool _invitableFriendsInitialized;
        public InvitationLog InvitationLog;
        /// <summary>
        /// Holds friends who have the app, filled by CreateFriendItems from _friendInfos; nothing
        /// in this class clears it.
        /// </summary>
        private readonly List<FriendItem> _friendItems = new List<FriendItem>();
        /// <summary>
        /// Holds friends without the app from the invitable_friends Graph reply, sorted by name;
        /// InvitationLog matches its entries against this list by Name.
        /// </summary>
        private readonly List<FriendItem> _invitableFriendItems = new List<FriendItem>();
        /// <summary>
        /// Holds the PlayFab friend data; picture URLs are merged into these same objects before
        /// they are wrapped as FriendItems.
        /// </summary>
        private readonly List<FacebookFriendInfo> _friendInfos = new List<FacebookFriendInfo>();
        public InitEvent OnFriendsInitialized = new InitEvent();
        /// <summary>
        /// Raised by RecomputeOnlineFriends with the number of friends whose IsOnline is true.
        /// </summary>
        public event Action<Int32> onOnlineCountChange;

        public List<FriendItem> FriendItems
        {
            get { return _friendItems; }
        }

        public List<FriendItem> InvitableFriendItems
        {
            get { return _invitableFriendItems; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            // The setter ignores the assigned value and always stores true, so the flag can only
            // go from false to true.
            private set { _isActive = true; }
        }

        public bool FriendsInitialized
        {
            get { return _friendsInitialized; }
            private set
            {
                // Stores true whatever is assigned, and fires OnFriendsInitialized on every
                // assignment.
                _friendsInitialized = true;
                OnFriendsInitialized.FireEvents();
            }
        }

        public bool InvitableFriendsInitialized
        {
            get { return _invitableFriendsInitialized; }
            private set { _invitableFriendsInitialized = true; }
        }

        private void Start()
        {
            // Init runs when the Facebook user loads; OnUserInitialized runs when the user profile
            // is initialized.
            FacebookPlatform.Instance.fbLocalUser.OnUserLoaded += Init;
            UserProfileManager.instance.OnCurrentUserInitialize += OnUserInitialized;
        }
        
        private void OnUserInitialized(UserProfile user)
        {
            // Only challenges created in the last 24 hours get a popup; one created 30 hours ago
            // is older than minDateTime and is skipped.
            var minDateTime = DateTime.UtcNow.AddDays(-1);            

            // With no challenges stored there are no challenge popups, but the last-login request
            // below still goes out.
            foreach (var challenge in user.Data.Challenges ?? Enumerable.Empty<ChallengeRecord>())
            {
                if(challenge.CreatedAt < minDateTime) continue;                            
                
                UIWindowArenaChallengePopUp.PopUpData data = new UIWindowArenaChallengePopUp.ChallengeReceivedPopUpData {PlayerId = challenge.PlayerId, ArenaId = challenge.ArenaId};                                
                UIWindowArenaChallengePopUp.ShowPopup(data, true);
            }

            var lastLoginReq = new GetFriendLeaderboardRequest {IncludeFacebookFriends = true, StatisticName = PlayerStatType.Last_Login.ToString(), MaxResultsCount = 100};
            // The last-login request waits for OnFriendsInitialized because its callback matches
            // leaderboard entries against FriendItems, which are empty before then.
            OnFriendsInitialized += () => PlayFabClientAPI.GetFriendLeaderboard(lastLoginReq, GetFriendLeaderboardLastLoginCallback, null);
        }

        private void Init()
        {
            if (IsActive) return;
            
            var friendReq = new GetFriendsListRequest {IncludeFacebookFriends = true};
            PlayFabClientAPI.GetFriendsList(friendReq, GetFriendsListCallback, null);
            IsActive = true;

        }

        /// <summary>
        /// Turns each PlayFab friend into an installed FacebookFriendInfo, keeping only the first
        /// and last words of the Facebook full name.
        /// </summary>
        private void GetFriendsListCallback(GetFriendsListResult result)
        {           
            
            foreach (var friendInfo in result.Friends)
            {
                var fbFriendInfo = new FacebookFriendInfo();
                fbFriendInfo.Installed = true;
                var nameArray = friendInfo.FacebookInfo.FullName.Split(' ');
                fbFriendInfo.FirstName = nameArray[0];
                // A full name "A B C" gives FirstName "A" and Name "A C"; a one-word name "A"
                // gives Name "A " with a trailing space.
                fbFriendInfo.Name = nameArray[0] + " " + (nameArray.Length > 1 ? nameArray[nameArray.Length - 1] : string.Empty);
                fbFriendInfo.PlayFabId = friendInfo.FriendPlayFabId;
                fbFriendInfo.FacebookId = friendInfo.FacebookInfo.FacebookId;                                   
                _friendInfos.Add(fbFriendInfo);
            }
            // The Graph requests start only after _friendInfos is filled, since the picture reply
            // looks friends up in it.
            LoadFacebookPictures();
        }

        public void LoadFacebookPictures()
        {
            // The reply goes to the IGraphResult overload of this method, which attaches picture
            // URLs and then builds the friend items.
            FB.API("me/friends?fields=id,limit=500,picture.width(100).height(100).type(square)", HttpMethod.GET, LoadFacebookPictures);
            
            FB.API("me/invitable_friends?limit=500&fields=name,picture.width(100).height(100).type(square)", HttpMethod.GET, CreateInvitableFriends);

            FB.API("me/apprequests", HttpMethod.GET, GetAppRequests);

        }

        private void GetAppRequests(IGraphResult result)
        {
            var requests = result.ResultDictionary["data"] as List<Object>;
            var hasRequests = false;
            foreach (var entry in requests)
            {
                var request = entry as Dictionary<string, Object>;               
                var from = request["from"] as Dictionary<string, Object>;
                var fromId = from["id"] as string;
                var requestId = request["id"] as string;

                hasRequests = true;
                // Each pending request is deleted through the Graph API, and the reply to the
                // delete is ignored.
                DeleteAppRequest(requestId);
            }

            // FBInvite is called once per reply, however many requests were found.
            if (hasRequests)
            {                
                BattleBreakGoliath.Instance.FBInvite("accepted", -1);
            }
        }

        private void DeleteAppRequest(string appRequestId)
        {           
            FB.API(appRequestId, HttpMethod.DELETE, r => { });
        }
        

        public void LoadFacebookPictures(IGraphResult result)
        {
            // On an error the friend items are never built, so this path never reaches the level
            // request or FriendsInitialized.
            if (result.Error != null)
            {
                Debug.Log("Getting friends Error: " + result.Error);
                return;
            }
            
           var friends = result.ResultDictionary["data"] as List<Object>;
            foreach (var entry in friends)
            {
                var friendData = entry as Dictionary<string, Object>;
                // Matches on FacebookId; Graph friends with no PlayFab entry are skipped.
                var friend = _friendInfos.FirstOrDefault(info => info.FacebookId == friendData["id"] as string);
                if (friend != null)
                {
                    var picture = friendData["picture"] as Dictionary<string, Object>;
                    var pictureData = picture["data"] as Dictionary<string, Object>;
                    friend.PictureUrl = pictureData["url"] as string;
                }
            }
            CreateFriendItems();
        }
        
        
        public void CreateInvitableFriends(IGraphResult result)
        {
            var friends = result.ResultDictionary["data"] as List<Object>;

            foreach (var entry in friends)
            {

                var friendData = entry as Dictionary<string, Object>;
                var friendItem = new FriendItem();

                var friendInfo = new FacebookFriendInfo();                
                friendInfo.FacebookId = friendData["id"] as string;
                friendInfo.Installed = false;                
                friendInfo.Name = friendData["name"] as string;
                var picture = friendData["picture"] as Dictionary<string, Object>;
                var pictureData = picture["data"] as Dictionary<string, Object>;
                friendInfo.PictureUrl = pictureData["url"] as string;
                friendItem.Initialize(friendInfo);
                
                InvitableFriendItems.Add(friendItem);
            }

            // String.Compare orders by display name using the current culture.
            InvitableFriendItems.Sort((item1, item2) => String.Compare(item1.Name, item2.Name));
            
            // The log is created only after the list is filled and sorted, because its constructor
            // marks already-invited items by finding their names in InvitableFriendItems.
            InvitationLog = new InvitationLog(this);
            
            InvitableFriendsInitialized = true;
        }

        public void CreateFriendItems()
        {
            foreach (var friendInfo in _friendInfos)
            {
                var friendItem = new FriendItem();
                friendItem.Initialize(friendInfo);
                _friendItems.Add(friendItem);
            }

            _friendItems.BubbleSort();

            // The leaderboard returns at most 100 entries; friends with no entry keep whatever
            // Level they already had.
            var levelReq = new GetFriendLeaderboardRequest {IncludeFacebookFriends = true, StatisticName = PlayerStatType.Player_Level.ToString(), MaxResultsCount = 100};
            PlayFabClientAPI.GetFriendLeaderboard(levelReq, GetFriendLeaderboardLevelCallback, null);
        }


        public void GetFriendLeaderboardLevelCallback(GetLeaderboardResult result)
        {
            foreach (var friendItem in FriendItems)
            {
                var entry = result.Leaderboard.FirstOrDefault(item => item.PlayFabId == friendItem.PlayFabId);
                if (entry != null)
                {
                    friendItem.Level = entry.StatValue;
                }
            }

            // The winnings request goes out before FriendsInitialized is set, so
            // OnFriendsInitialized listeners can run before TotalWinnings arrive;
            // TotalWinningsInitialized tracks that per item.
            var winningsReq = new GetFriendLeaderboardRequest {IncludeFacebookFriends = true, StatisticName = PlayerStatType.Total_Coins_Won.ToString(), MaxResultsCount = 100};
            
            
            PlayFabClientAPI.GetFriendLeaderboard(winningsReq, GetFriendLeaderboardTotalWinningsCallback, null);
            
            FriendsInitialized = true;
        }

        public void GetFriendLeaderboardTotalWinningsCallback(GetLeaderboardResult result)
        {
            foreach (var friendItem in FriendItems)
            {               
                var entry = result.Leaderboard.FirstOrDefault(item => item.PlayFabId == friendItem.PlayFabId);
                if (entry != null)
                {
                    friendItem.TotalWinnings = entry.StatValue;                  
                }

                // Installed friends are flagged even when no entry was found, so the flag means
                // the reply arrived, not that a value exists.
                if (friendItem.Installed)
                {
                    friendItem.TotalWinningsInitialized = true;
                }
            }     
            
        }

        
        private void GetFriendLeaderboardLastLoginCallback(GetLeaderboardResult result)
        {            
            // A popup needs a friend login within the last three hours and after this player's own
            // last login. With now at 12:00 and own login at 10:00, a friend at 10:30 qualifies;
            // one at 9:30 does not.
            var lastLoginTimeMin = DateTime.UtcNow.AddHours(-3);
            var myLastLogin = UserProfile.Current.Statistics.Last_Login;
            foreach (var friendItem in FriendItems)
            {                
                var entry = result.Leaderboard.FirstOrDefault(item => item.PlayFabId == friendItem.PlayFabId);
                if (entry != null)
                {                    
                    friendItem.LastOnlineTime = DataConverters.FromUnixTimeMinutes(entry.StatValue);

                    if (friendItem.LastOnlineTime > lastLoginTimeMin && myLastLogin < friendItem.LastOnlineTime)
                    {
                        UIWindowArenaChallengePopUp.PopUpData data = new UIWindowArenaChallengePopUp.FiendRecentlyOnlinePopUpData {PlayerId = friendItem.PlayFabId};
                
                        UIWindowArenaChallengePopUp.ShowPopup(data, true);
                    }
                }
            }
            // Every last-login reply leads here; BroadCastOnlineMessages applies its own time
            // throttle.
            BroadCastOnlineMessages();
        }

        /// <summary>
        /// Holds pending broadcast requests, which OnResponseAction drains one at a time.
        /// </summary>
        private Queue<PlayFabBroadcastOnlineRequest> requestsToSend = new Queue<PlayFabBroadcastOnlineRequest>();

        private void BroadCastOnlineMessages()
        {
            var setting = UserProfile.Current.Settings;
            var timeInterval = InitDataManager.instance.initData.GameConfig.OnlinePushIntervalH;
            var now = DateTime.UtcNow;

            // With OnlinePushIntervalH of 6, broadcasts go out only if the last push was more than
            // 6 hours ago.
            var before = now.AddHours(-timeInterval);


            if (setting.MyStatus && setting.PushMessages < before)
            {
                // Each request carries up to five friends, so 12 friends give requests of 5, 5 and
                // 2.
                var chunks = FriendItems.ChunkBy(5);
                foreach (var chunk in chunks)
                {
                    var request = new PlayFabBroadcastOnlineRequest(                        
                        UserProfile.Current.FullFBName,
                        chunk.Select(s => new PlayFabBroadcastOnlineRequest.Player { PlayfabId = s.PlayFabId }).ToList(),
                        FacebookPlatform.Instance.fbLocalUser.id);
                    
                    requestsToSend.Enqueue(request);
                }

                // With no friends nothing is queued, and the push timestamp stays unchanged.
                if (requestsToSend.Count == 0) return;

                StartCoroutine(StartBroadcastingOnlineMsg());
            }

        }

        IEnumerator StartBroadcastingOnlineMsg()
        {
            // The timestamp is set before anything is sent, so a later call within the interval
            // does not queue another batch.
            UserProfile.Current.Settings.PushMessages = DateTime.UtcNow;

            yield return new WaitForSeconds(3);

            // Passing null starts the chain: each request's reply calls OnResponseAction again,
            // which sends the next request, so requests go out strictly one after another.
            OnResponseAction(null);
        }

        private void OnResponseAction(PlayFabBroadcastOnlineRequest.Response response)
        {
            // An empty queue ends the chain.
            if (requestsToSend.Count == 0) return;

            var request = requestsToSend.Dequeue();
            request.Call(OnResponseAction);
        }

        IEnumerator ChallengeButtonTimeout(FriendItem item)
        {
            // The wait uses real time, so a changed Time.timeScale does not stretch or shrink the
            // 60-second cooldown.
            yield return new WaitForSecondsRealtime(60);
            item.CanChallenge = true;
        }

        public void FireChallengeTimeout(FriendItem item)
        {
            StartCoroutine(ChallengeButtonTimeout(item));
        }
        

        public void RecomputeOnlineFriends()
        {
            if(FriendItems == null)
                return;
            // The count is taken before both lists are re-sorted; the event is raised only if it
            // has subscribers.
            var numOnline = FriendItems.Count(s => s.IsOnline);                       
            FriendItems.BubbleSort();
            InvitableFriendItems.BubbleSort();
            onOnlineCountChange?.Invoke(numOnline);
        }
        

    }
}
