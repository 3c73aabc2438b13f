// Stand-in for the Photon LoadBalancing client (LoadBalancingClient, LoadBalancingPeer) over the realtime server core; answers and events are queued and handed out in Service() on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class LoadBalancingPeer : PhotonPeer
    {
    }

    /// <summary>
    /// A client of the realtime server. Operations are sent at once; everything the server answers
    /// (and connection status changes) waits in a queue until Service() on a later frame, so no
    /// callback ever runs inside the call that caused it. Setting GAME_SERVER=host:port talks to
    /// the server program over TCP; unset, the server core runs inside this program.
    /// </summary>
    public class LoadBalancingClient
    {
        private sealed class Incoming
        {
            public int Frame;
            public int Generation;
            public JObject Message;
        }

        public LoadBalancingPeer loadBalancingPeer;
        public string MasterServerAddress;
        public string AppId;
        public string AppVersion;
        public AuthenticationValues AuthValues;
        public bool AutoJoinLobby = true;
        public Action<ClientState> OnStateChangeAction;
        public Action<EventData> OnEventAction;

        private readonly Queue<Incoming> _inbox = new Queue<Incoming>();
        private IRealtimeConnection _connection;
        private int _generation;
        private int _frame;
        private bool _frameHooked;
        private ClientState _state = ClientState.PeerCreated;

        public LoadBalancingClient(string masterAddress, string appId, string gameVersion)
        {
            MasterServerAddress = masterAddress;
            AppId = appId;
            AppVersion = gameVersion;
            loadBalancingPeer = new LoadBalancingPeer();
            LocalPlayer = new Player(this, -1, true);
        }

        public ClientState State
        {
            get { return _state; }
            protected set
            {
                if (_state == value) return;
                _state = value;
                if (OnStateChangeAction != null) OnStateChangeAction(value);
            }
        }

        public ServerConnection Server { get; private set; }
        public string CurrentServerAddress { get; private set; }
        public Room CurrentRoom { get; private set; }
        public Player LocalPlayer { get; private set; }

        public string UserId
        {
            get { return AuthValues == null ? null : AuthValues.UserId ?? AuthValues.GetParameter("username"); }
        }

        #region Connection

        /// <summary>
        /// The region is ignored in this stub, unlike Photon, which uses it to reach that region's
        /// master server.
        /// </summary>
        public bool ConnectToRegionMaster(string region)
        {
            return Connect(false);
        }

        public bool ConnectToNameServer()
        {
            return Connect(true);
        }

        private bool Connect(bool nameServer)
        {
            if (State != ClientState.PeerCreated && State != ClientState.Disconnected && State != ClientState.ConnectedToNameServer)
                return false;

            CloseConnection();
            lock (_inbox)
            {
                _inbox.Clear();
            }
            HookFrames(true);
            var generation = ++_generation;
            Server = nameServer ? ServerConnection.NameServer : ServerConnection.MasterServer;
            State = nameServer ? ClientState.ConnectingToNameServer : ClientState.ConnectingToMasterserver;

            var address = Environment.GetEnvironmentVariable("GAME_SERVER");
            try
            {
                if (string.IsNullOrEmpty(address))
                    _connection = new InProcessConnection(m => Receive(generation, m));
                else
                    _connection = new TcpConnection(address, m => Receive(generation, m), code => Lost(generation, code));
            }
            catch (Exception e)
            {
                CurrentServerAddress = address;
                DebugReturn(DebugLevel.ERROR, "Can't connect to the realtime server at " + address + ": " + e.Message);
                Enqueue(generation, Status(StatusCode.ExceptionOnConnect));
                return true;
            }

            CurrentServerAddress = _connection.Address;
            loadBalancingPeer.Connection = _connection;
            loadBalancingPeer.TimestampOfLastSocketReceive = SupportClass.GetTickCount();
            Enqueue(generation, Status(StatusCode.Connect));
            _connection.Send(new JObject
            {
                ["op"] = "connect",
                ["app"] = AppId,
                ["ver"] = AppVersion,
                ["user"] = UserId,
                ["token"] = AuthValues == null ? null : AuthValues.GetParameter("token"),
                ["ns"] = nameServer
            });
            return true;
        }

        /// <summary>Leaves the room (the others are told) and closes; Disconnected is reported on a later Service().</summary>
        public void Disconnect()
        {
            if (State == ClientState.Disconnecting) return;
            if (_connection == null || State == ClientState.Disconnected || State == ClientState.PeerCreated)
            {
                CloseConnection();
                State = ClientState.Disconnected;
                return;
            }

            State = ClientState.Disconnecting;
            _connection.Send(new JObject { ["op"] = "disconnect" });
            CloseConnection();
            lock (_inbox)
            {
                _inbox.Clear();
            }
            Enqueue(_generation, Status(StatusCode.Disconnect));
        }

        /// <summary>Hands out what arrived before this frame: status changes, operation responses, events.</summary>
        public void Service()
        {
            var connection = _connection;
            if (connection != null && connection is InProcessConnection)
            {
                connection.KeepAlive();
                loadBalancingPeer.TimestampOfLastSocketReceive = SupportClass.GetTickCount();
            }
            else if (connection != null)
            {
                connection.KeepAlive();
                // The server answers every keep-alive; ten seconds of silence means it is gone.
                if (SupportClass.GetTickCount() - loadBalancingPeer.TimestampOfLastSocketReceive > 10000)
                {
                    CloseConnection();
                    Enqueue(_generation, Status(StatusCode.TimeoutDisconnect));
                }
            }

            Incoming next;
            while (TryTakeReady(out next))
                Dispatch(next.Message);
        }

        private void CloseConnection()
        {
            var connection = _connection;
            _connection = null;
            loadBalancingPeer.Connection = null;
            if (connection != null) connection.Close();
        }

        private void HookFrames(bool hook)
        {
            if (hook == _frameHooked) return;
            _frameHooked = hook;
            if (hook) EngineLoop.OnFrame += OnEngineFrame;
            else EngineLoop.OnFrame -= OnEngineFrame;
        }

        private void OnEngineFrame()
        {
            System.Threading.Interlocked.Increment(ref _frame);
        }

        private void Receive(int generation, JObject message)
        {
            loadBalancingPeer.TimestampOfLastSocketReceive = SupportClass.GetTickCount();
            Enqueue(generation, message);
        }

        private void Lost(int generation, StatusCode code)
        {
            Enqueue(generation, Status(code));
        }

        private void Enqueue(int generation, JObject message)
        {
            lock (_inbox)
            {
                _inbox.Enqueue(new Incoming { Frame = System.Threading.Volatile.Read(ref _frame), Generation = generation, Message = message });
            }
        }

        private bool TryTakeReady(out Incoming next)
        {
            lock (_inbox)
            {
                while (_inbox.Count > 0)
                {
                    var head = _inbox.Peek();
                    if (head.Generation != _generation)
                    {
                        _inbox.Dequeue();
                        continue;
                    }
                    if (head.Frame >= System.Threading.Volatile.Read(ref _frame)) break;
                    next = _inbox.Dequeue();
                    return true;
                }
            }
            next = null;
            return false;
        }

        private static JObject Status(StatusCode code)
        {
            return new JObject { ["k"] = "status", ["code"] = (int)code };
        }

        #endregion

        #region Operations

        /// <summary>
        /// The lobby is ignored in this stub, unlike Photon, which lists the new room in the given
        /// lobby.
        /// </summary>
        public bool OpJoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby lobby = null)
        {
            return SendJoin("joinOrCreate", roomName, roomOptions);
        }

        public bool OpJoinRoom(string roomName)
        {
            return SendJoin("join", roomName, null);
        }

        /// <summary>
        /// The lobby is ignored in this stub, unlike Photon, which lists the new room in the given
        /// lobby.
        /// </summary>
        public bool OpCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby lobby)
        {
            return SendJoin("create", roomName, roomOptions);
        }

        private bool SendJoin(string mode, string roomName, RoomOptions options)
        {
            if (_connection == null || State != ClientState.ConnectedToMaster) return false;
            JObject encodedOptions = null;
            if (options != null)
            {
                // PlayerTtl and CustomRoomPropertiesForLobby are never sent in this stub, unlike
                // Photon, which passes both to the server with the other room options.
                encodedOptions = new JObject
                {
                    ["max"] = (int)options.MaxPlayers,
                    ["emptyTtl"] = options.EmptyRoomTtl,
                    ["checkUser"] = options.CheckUserOnJoin,
                    ["open"] = options.IsOpen,
                    ["visible"] = options.IsVisible,
                    ["props"] = WireCodec.EncodeTable(options.CustomRoomProperties)
                };
            }

            State = ClientState.Joining;
            _connection.Send(new JObject
            {
                ["op"] = "join",
                ["mode"] = mode,
                ["room"] = roomName,
                ["opts"] = encodedOptions,
                ["props"] = WireCodec.EncodeTable(LocalPlayer.CustomProperties)
            });
            return true;
        }

        /// <summary>
        /// becomeInactive is ignored in this stub, unlike Photon, which can keep the player
        /// inactive in the room for PlayerTtl.
        /// </summary>
        public virtual bool OpLeaveRoom(bool becomeInactive = false)
        {
            if (_connection == null || CurrentRoom == null || State != ClientState.Joined) return false;
            State = ClientState.Leaving;
            _connection.Send(new JObject { ["op"] = "leave" });
            return true;
        }

        /// <summary>
        /// sendReliable is ignored in this stub, and only TargetActors is read from
        /// raiseEventOptions. Photon picks reliable or unreliable sending from the flag and also
        /// honours caching, interest groups and receiver groups.
        /// </summary>
        public virtual bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, RaiseEventOptions raiseEventOptions)
        {
            if (_connection == null || CurrentRoom == null) return false;
            var message = new JObject
            {
                ["op"] = "raise",
                ["code"] = (int)eventCode,
                ["data"] = WireCodec.Encode(customEventContent)
            };
            if (raiseEventOptions != null && raiseEventOptions.TargetActors != null)
                message["targets"] = new JArray(raiseEventOptions.TargetActors.Cast<object>().ToArray());
            _connection.Send(message);
            return true;
        }

        /// <summary>Applied locally at once; every actor (this one too) then gets a PropertiesChanged event.</summary>
        public bool OpSetCustomPropertiesOfRoom(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || CurrentRoom == null) return false;
            var customOnly = new Hashtable();
            foreach (var pair in propertiesToSet)
            {
                if (pair.Key is string) customOnly[pair.Key] = pair.Value;
            }
            return OpSetPropertiesOfRoom(customOnly);
        }

        internal bool OpSetPropertiesOfRoom(Hashtable properties)
        {
            if (_connection == null || CurrentRoom == null) return false;
            CurrentRoom.CacheProperties(properties);
            _connection.Send(new JObject { ["op"] = "setprops", ["actor"] = 0, ["props"] = WireCodec.EncodeTable(properties) });
            return true;
        }

        internal bool OpSetPropertiesOfActor(int actorNr, Hashtable properties)
        {
            if (_connection == null || CurrentRoom == null) return false;
            _connection.Send(new JObject { ["op"] = "setprops", ["actor"] = actorNr, ["props"] = WireCodec.EncodeTable(properties) });
            return true;
        }

        #endregion

        #region Callbacks

        private void Dispatch(JObject message)
        {
            switch ((string)message["k"])
            {
                case "status":
                    OnStatusChanged((StatusCode)(int)message["code"]);
                    break;
                case "resp":
                    OnOperationResponse(ToResponse(message));
                    break;
                case "event":
                    OnEvent(ToEvent(message));
                    break;
            }
        }

        private static OperationResponse ToResponse(JObject message)
        {
            var response = new OperationResponse
            {
                OperationCode = (byte)(int)message["op"],
                ReturnCode = (short)(int)message["rc"],
                DebugMessage = (string)message["msg"]
            };

            var regions = message["regions"] as JArray;
            if (regions != null)
                response.Parameters[ParameterCode.Region] = regions.Select(r => (string)r).ToArray();

            var room = message["room"] as JObject;
            if (room != null)
            {
                response.Parameters[ParameterCode.RoomName] = (string)room["name"];
                response.Parameters[ParameterCode.ActorNr] = (int)message["actor"];
                response.Parameters[ParameterCode.MasterClientId] = (int)room["master"];
                var gameProperties = WireCodec.DecodeTable(room["props"]);
                gameProperties[GamePropertyKey.IsOpen] = (bool)room["open"];
                gameProperties[GamePropertyKey.IsVisible] = (bool)room["visible"];
                gameProperties[GamePropertyKey.MaxPlayers] = (byte)(int)room["max"];
                response.Parameters[ParameterCode.GameProperties] = gameProperties;
                var players = new Hashtable();
                foreach (var actor in room["actors"].OfType<JObject>())
                    players[(int)actor["nr"]] = WireCodec.DecodeTable(actor["props"]);
                response.Parameters[ParameterCode.PlayerProperties] = players;
            }
            return response;
        }

        private static EventData ToEvent(JObject message)
        {
            var data = new EventData { Code = (byte)(int)message["code"] };
            data.Parameters[ParameterCode.ActorNr] = (int)message["actor"];
            if (message["master"] != null) data.Parameters[ParameterCode.MasterClientId] = (int)message["master"];
            if (message["aprops"] != null) data.Parameters[ParameterCode.PlayerProperties] = WireCodec.DecodeTable(message["aprops"]);
            if (message["actors"] != null) data.Parameters[ParameterCode.ActorList] = message["actors"].Select(a => (int)a).ToArray();
            if (message["target"] != null) data.Parameters[ParameterCode.TargetActorNr] = (int)message["target"];
            if (message["props"] != null) data.Parameters[ParameterCode.Properties] = WireCodec.DecodeTable(message["props"]);
            if (message["data"] != null) data.Parameters[ParameterCode.CustomEventContent] = WireCodec.Decode(message["data"]);
            return data;
        }

        /// <summary>Keeps State, Server and CurrentRoom in step; subclasses call this first.</summary>
        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
            switch (operationResponse.OperationCode)
            {
                case OperationCode.GetRegions:
                    Server = ServerConnection.NameServer;
                    State = ClientState.ConnectedToNameServer;
                    break;
                case OperationCode.Authenticate:
                    if (operationResponse.ReturnCode == 0)
                    {
                        Server = ServerConnection.MasterServer;
                        State = ClientState.ConnectedToMaster;
                    }
                    else
                    {
                        DebugReturn(DebugLevel.ERROR, "Authentication failed: " + operationResponse.DebugMessage);
                        CloseConnection();
                        Enqueue(_generation, Status(StatusCode.DisconnectByServerLogic));
                    }
                    break;
                case OperationCode.JoinGame:
                case OperationCode.CreateGame:
                    if (operationResponse.ReturnCode == 0)
                    {
                        BuildRoom(operationResponse);
                        Server = ServerConnection.GameServer;
                        State = ClientState.Joined;
                    }
                    else
                    {
                        Server = ServerConnection.MasterServer;
                        State = ClientState.ConnectedToMaster;
                    }
                    break;
                case OperationCode.Leave:
                    LeftRoom();
                    Server = ServerConnection.MasterServer;
                    State = ClientState.Authenticating;
                    break;
            }
        }

        private void BuildRoom(OperationResponse response)
        {
            var room = new Room(this, (string)response[ParameterCode.RoomName])
            {
                MasterClientId = (int)response[ParameterCode.MasterClientId]
            };
            room.CacheProperties((Hashtable)response[ParameterCode.GameProperties]);
            LocalPlayer.ID = (int)response[ParameterCode.ActorNr];
            foreach (var pair in (Hashtable)response[ParameterCode.PlayerProperties])
            {
                var id = (int)pair.Key;
                var player = id == LocalPlayer.ID ? LocalPlayer : new Player(this, id, false);
                player.RoomReference = room;
                if (player != LocalPlayer) player.CacheProperties((Hashtable)pair.Value);
                room.Players[id] = player;
            }
            CurrentRoom = room;
        }

        private void LeftRoom()
        {
            CurrentRoom = null;
            LocalPlayer.RoomReference = null;
            LocalPlayer.ID = -1;
        }

        /// <summary>Updates the room (joins, leaves, property changes) before subclasses see the event.</summary>
        public virtual void OnEvent(EventData photonEvent)
        {
            var room = CurrentRoom;
            if (room != null)
            {
                var actor = photonEvent[ParameterCode.ActorNr] as int? ?? 0;
                var master = photonEvent[ParameterCode.MasterClientId] as int?;
                switch (photonEvent.Code)
                {
                    case EventCode.Join:
                        var player = room.GetPlayer(actor);
                        if (player == null)
                        {
                            player = actor == LocalPlayer.ID ? LocalPlayer : new Player(this, actor, false);
                            player.RoomReference = room;
                            room.Players[actor] = player;
                        }
                        var joinProperties = photonEvent[ParameterCode.PlayerProperties] as Hashtable;
                        if (joinProperties != null && player != LocalPlayer) player.CacheProperties(joinProperties);
                        if (master.HasValue) room.MasterClientId = master.Value;
                        break;
                    case EventCode.Leave:
                        var leaver = room.GetPlayer(actor);
                        if (leaver != null)
                        {
                            room.Players.Remove(actor);
                            leaver.RoomReference = null;
                        }
                        if (master.HasValue) room.MasterClientId = master.Value;
                        break;
                    case EventCode.PropertiesChanged:
                        var target = photonEvent[ParameterCode.TargetActorNr] as int? ?? 0;
                        var changed = photonEvent[ParameterCode.Properties] as Hashtable ?? new Hashtable();
                        if (target == 0) room.CacheProperties(changed);
                        else if (room.GetPlayer(target) != null) room.GetPlayer(target).CacheProperties(changed);
                        break;
                }
            }

            if (OnEventAction != null) OnEventAction(photonEvent);
        }

        public virtual void OnStatusChanged(StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.Connect:
                    if (Server != ServerConnection.NameServer) State = ClientState.Authenticating;
                    break;
                default:
                    CloseConnection();
                    LeftRoom();
                    State = ClientState.Disconnected;
                    HookFrames(false);
                    break;
            }
        }

        public virtual void DebugReturn(DebugLevel level, string message)
        {
        }

        #endregion
    }
}
