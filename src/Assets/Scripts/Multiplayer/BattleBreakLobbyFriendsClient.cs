using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Managers;
using Assets.Scripts.User;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using ZenleRix;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Player = ExitGames.Client.Photon.LoadBalancing.Player;

namespace Assets.Scripts.Multiplayer
{
    /// <summary>
    /// The app-long second connection to the realtime server, beside the per-match one. Every
    /// signed-in player of this version sits in one hidden presence room with their PlayFab id as
    /// a player property: a friend is online while their actor is there, and challenges travel as
    /// events aimed at that actor.
    /// </summary>
    public class BattleBreakLobbyFriendsClient : LoadBalancingClient
    {
        public enum FriendStatus
        {
            Offline = 0,
            Online = 1
        }

        /// <summary>
        /// Event codes of the friend messages; this connection never joins a game room, so they
        /// can't meet BattleBreakGameClient's.
        /// </summary>
        public class FriendEvents
        {
            public const byte Challenge = 10;
            public const byte Accepted = 11;
            public const byte Start = 12;
            public const byte CantPlay = 13;
        }

        private const string PresenceRoomPrefix = "FriendsLobby_";
        private const string PropPlayFabId = "pfid";
        private const string PropVisible = "visible";
        private const string KeyFrom = "from";
        private const string KeyArena = "arena";
        private const string KeyRoom = "room";
        private const float ReconnectDelay = 5f;

        private readonly NetworkManager _owner;
        private readonly Dictionary<string, Action<Player, FriendStatus>> _friends = new Dictionary<string, Action<Player, FriendStatus>>();
        private readonly Dictionary<string, FriendStatus> _reported = new Dictionary<string, FriendStatus>();
        private UserProfile _user;
        private bool _wantsConnection;
        private float _reconnectAt = -1;
        private int _regionsAskedAt;

        public BattleBreakLobbyFriendsClient(NetworkManager owner) : base(null, BattleBreakGameClient.PhotonAppId, Singleton<BuildInfo>.instance.ReleaseVersion)
        {
            _owner = owner;
        }

        /// <summary>True after a failed connect or a lost connection, until the presence room is joined again.</summary>
        public bool CantConnect { get; private set; }

        /// <summary>In the presence room: friend messages can be sent and received.</summary>
        public bool IsConnectedToLobby
        {
            get { return State == ClientState.Joined && CurrentRoom != null && CurrentRoom.Name == PresenceRoomName; }
        }

        private string PresenceRoomName
        {
            get { return PresenceRoomPrefix + AppVersion; }
        }

        /// <summary>Called before every connect, with the signed-in user and their realtime token.</summary>
        public void Init(UserProfile user)
        {
            _user = user;
            var authValues = new AuthenticationValues();
            authValues.AuthType = CustomAuthenticationType.Custom;
            authValues.AddAuthParameter("username", user.PlayFabId);
            authValues.AddAuthParameter("token", user.token == null ? null : user.token.PhotonCustomAuthenticationToken);
            AuthValues = authValues;
            AutoJoinLobby = false;

            LocalPlayer.SetCustomProperties(new Hashtable
            {
                { PropPlayFabId, user.PlayFabId },
                { PropVisible, ShowsMyStatus }
            });
            _wantsConnection = true;
            _regionsAskedAt = SupportClass.GetTickCount();
        }

        /// <summary>The player's "show my status" setting; hidden players read as offline to their friends.</summary>
        private bool ShowsMyStatus
        {
            get { return _user == null || _user.Settings == null || _user.Settings.MyStatus; }
        }

        /// <summary>Every frame: hand out what arrived, reconnect after a loss, tell friends' rows about changes.</summary>
        public void Update()
        {
            Service();

            if (_wantsConnection && State == ClientState.Disconnected && _reconnectAt >= 0 && Time.realtimeSinceStartup >= _reconnectAt)
            {
                _reconnectAt = -1;
                Reconnect();
            }

            if (IsConnectedToLobby && LocalPlayer.CustomProperties[PropVisible] as bool? != ShowsMyStatus)
                LocalPlayer.SetCustomProperties(new Hashtable { { PropVisible, ShowsMyStatus } });

            RefreshFriendStatuses();
        }

        /// <summary>
        /// Tracks a friend: the callback hears every change, and once soon (from Update, not from
        /// here) if the friend is already online.
        /// </summary>
        public void AddFriend(string playFabId, Action<Player, FriendStatus> onStatusChanged)
        {
            if (string.IsNullOrEmpty(playFabId))
                return;
            _friends[playFabId] = onStatusChanged;
            _reported.Remove(playFabId);
        }

        /// <summary>False when the friend is not in the presence room (the caller then stores the challenge on the backend).</summary>
        public bool ChallangeFriend(string friendPlayFabId, string arenaId)
        {
            return SendToFriend(friendPlayFabId, FriendEvents.Challenge, arenaId, null);
        }

        /// <summary>The challenged player said yes: the challenger is asked to confirm.</summary>
        public bool ResponseToChalange(string challengerId, string arenaId)
        {
            return SendToFriend(challengerId, FriendEvents.Accepted, arenaId, null);
        }

        /// <summary>The challenger confirms: both sides go searching for the same new room.</summary>
        public bool AcceptChalange(string playerId, string arenaId)
        {
            var roomName = Guid.NewGuid().ToString();
            if (!SendToFriend(playerId, FriendEvents.Start, arenaId, roomName))
                return false;

            StartChallengeMatch(roomName, arenaId);
            return true;
        }

        public void CantPlayRightNow(string playerId)
        {
            SendToFriend(playerId, FriendEvents.CantPlay, null, null);
        }

        private bool SendToFriend(string playFabId, byte code, string arenaId, string roomName)
        {
            if (!IsConnectedToLobby || _user == null)
                return false;

            // A hidden player is offline to new challenges, not to the answers of one they accepted.
            var friend = FindPresent(playFabId, code != FriendEvents.Challenge);
            if (friend == null)
                return false;

            var content = new Hashtable { { KeyFrom, _user.PlayFabId } };
            if (arenaId != null)
                content.Add(KeyArena, arenaId);
            if (roomName != null)
                content.Add(KeyRoom, roomName);
            return OpRaiseEvent(code, content, true, new RaiseEventOptions { TargetActors = new[] { friend.ID } });
        }

        private Player FindPresent(string playFabId, bool evenHidden = false)
        {
            if (!IsConnectedToLobby)
                return null;

            return CurrentRoom.Players.Values.FirstOrDefault(p => !p.IsLocal
                && p.CustomProperties[PropPlayFabId] as string == playFabId
                && (evenHidden || !(p.CustomProperties[PropVisible] is bool && !(bool)p.CustomProperties[PropVisible])));
        }

        private void RefreshFriendStatuses()
        {
            foreach (var friend in _friends.ToList())
            {
                var player = FindPresent(friend.Key);
                var status = player != null ? FriendStatus.Online : FriendStatus.Offline;
                FriendStatus reported;
                bool known = _reported.TryGetValue(friend.Key, out reported);
                if (known && reported == status)
                    continue;

                _reported[friend.Key] = status;
                // Rows start offline, so a friend first seen offline needs no call.
                if (!known && status == FriendStatus.Offline)
                    continue;
                if (friend.Value != null)
                    friend.Value(player, status);
            }
        }

        private void Reconnect()
        {
            if (_owner.CurrentGameRegion == null)
                ConnectToNameServer();
            else
                ConnectToRegionMaster(_owner.CurrentGameRegion);
        }

        private void ScheduleReconnect()
        {
            CantConnect = true;
            _reconnectAt = Time.realtimeSinceStartup + ReconnectDelay;
        }

        public override void OnOperationResponse(OperationResponse operationResponse)
        {
            base.OnOperationResponse(operationResponse);

            switch (operationResponse.OperationCode)
            {
                case OperationCode.GetRegions:
                    var regions = operationResponse[ParameterCode.Region] as string[];
                    if (operationResponse.ReturnCode != 0 || regions == null || regions.Length == 0)
                    {
                        Disconnect();
                        ScheduleReconnect();
                        break;
                    }

                    // One server answers for every region, so each gets the name server's round trip.
                    int ping = SupportClass.GetTickCount() - _regionsAskedAt;
                    foreach (var region in regions)
                        _owner.Regions[region] = ping;
                    _owner.CurrentGameRegion = _owner.Regions.OrderBy(r => r.Value).First().Key;
                    ConnectToRegionMaster(_owner.CurrentGameRegion);
                    break;

                case OperationCode.Authenticate:
                    if (operationResponse.ReturnCode == 0 && Server == ServerConnection.MasterServer)
                    {
                        OpJoinOrCreateRoom(PresenceRoomName, new RoomOptions
                        {
                            MaxPlayers = 0,
                            IsVisible = false,
                            EmptyRoomTtl = 0,
                            PlayerTtl = 0
                        }, TypedLobby.Default);
                    }
                    else if (operationResponse.ReturnCode != 0)
                    {
                        CantConnect = true;
                    }
                    break;

                case OperationCode.JoinGame:
                    if (operationResponse.ReturnCode == 0)
                    {
                        CantConnect = false;
                    }
                    else
                    {
                        Debug.LogWarning("[Friends] Can't join the presence room: " + operationResponse.DebugMessage);
                        Disconnect();
                        ScheduleReconnect();
                    }
                    break;
            }
        }

        public override void OnStatusChanged(StatusCode statusCode)
        {
            base.OnStatusChanged(statusCode);

            switch (statusCode)
            {
                case StatusCode.Connect:
                    break;
                case StatusCode.Disconnect:
                    // Asked for by this side (app closing or a failed join that reconnects itself).
                    break;
                default:
                    Debug.LogWarning("[Friends] Connection lost: " + statusCode);
                    ScheduleReconnect();
                    break;
            }
        }

        public override void OnEvent(EventData photonEvent)
        {
            base.OnEvent(photonEvent);

            var content = photonEvent[ParameterCode.CustomEventContent] as Hashtable;
            if (content == null)
                return;
            var from = content[KeyFrom] as string;
            var arenaId = content[KeyArena] as string;
            if (from == null)
                return;

            switch (photonEvent.Code)
            {
                case FriendEvents.Challenge:
                    if (IsBusy)
                        CantPlayRightNow(from);
                    else
                        UIWindowArenaChallengePopUp.ShowPopup(new UIWindowArenaChallengePopUp.ChallengeReceivedPopUpData { PlayerId = from, ArenaId = arenaId, IsDirect = true });
                    break;
                case FriendEvents.Accepted:
                    if (IsBusy)
                        CantPlayRightNow(from);
                    else
                        UIWindowArenaChallengePopUp.ShowPopup(new UIWindowArenaChallengePopUp.ChallengeAcceptedPopUpData { PlayerId = from, ArenaId = arenaId }, true);
                    break;
                case FriendEvents.CantPlay:
                    UIWindowArenaChallengePopUp.ShowPopup(new UIWindowArenaChallengePopUp.CantPlayPopUpData(from), true);
                    break;
                case FriendEvents.Start:
                    if (IsBusy)
                        CantPlayRightNow(from);
                    else
                        StartChallengeMatch(content[KeyRoom] as string, arenaId);
                    break;
            }
        }

        /// <summary>In a match or searching for one: challenges are answered "can't play" at once.</summary>
        private static bool IsBusy
        {
            get
            {
                var current = GameStateManager.Current;
                return current != null && (current.Type == GameStateType.PlayingGameplay || current.Type == GameStateType.SearchingOpponent);
            }
        }

        /// <summary>
        /// Both sides search in the chosen arena for the room the confirming side named; the name
        /// must reach the match client before its first master authentication is handed out.
        /// </summary>
        private static void StartChallengeMatch(string roomName, string arenaId)
        {
            if (string.IsNullOrEmpty(roomName))
                return;

            ArenaManager.instance.SetCurrent(arenaId);
            GameStateManager.GoToState(GameStateType.SearchingOpponent);

            var networkGame = NetworkGame.instance;
            if (networkGame != null && networkGame.client != null)
            {
                networkGame.client.SetRoomName(roomName);
                networkGame.client.IsChallengeMatch = true;
            }

            if (BattleBreakGoliath.Instance != null)
                BattleBreakGoliath.Instance.ChallengeEvent(BattleBreakGoliath.ChallengeAction.confirmed, roomName);
        }
    }
}
