// Stand-in for the Photon realtime (LoadBalancing) server: rooms, actors, properties, events and one clock; plain C#, no Unity types.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RealtimeServer
{
    /// <summary>
    /// One connection to the server core. The transport gives the core a callback that delivers a
    /// JSON line to the client; the core never calls back into the client directly.
    /// </summary>
    public sealed class ServerPeer
    {
        internal ServerPeer(int id, Action<string> send)
        {
            Id = id;
            Send = send;
        }

        public int Id { get; }
        internal readonly Action<string> Send;
        internal string App;
        internal string UserId;
        internal bool Authenticated;
        internal ServerRoom Room;
        internal int ActorNr;
        internal PropertySet ActorProps = new PropertySet();
        internal long LastSeen;
        internal bool Closed;

        public override string ToString()
        {
            return "peer " + Id + (UserId != null ? " (" + UserId + ")" : "");
        }
    }

    /// <summary>
    /// Properties as the wire carries them: each key and value is an already encoded JSON token.
    /// Keys are compared by their encoded text, so 6 as a byte and 6 as an int stay different keys.
    /// </summary>
    internal sealed class PropertySet
    {
        private readonly Dictionary<string, JToken[]> _entries = new Dictionary<string, JToken[]>();

        /// <summary>Merges [[key, value], ...]; a null value removes the key.</summary>
        public void Merge(JArray pairs)
        {
            if (pairs == null) return;
            foreach (var pair in pairs.OfType<JArray>())
            {
                if (pair.Count < 2) continue;
                var keyText = pair[0].ToString(Formatting.None);
                if (pair[1] == null || pair[1].Type == JTokenType.Null)
                    _entries.Remove(keyText);
                else
                    _entries[keyText] = new[] { pair[0].DeepClone(), pair[1].DeepClone() };
            }
        }

        public JArray ToJson()
        {
            var result = new JArray();
            foreach (var entry in _entries.Values)
                result.Add(new JArray(entry[0].DeepClone(), entry[1].DeepClone()));
            return result;
        }

        public JToken Get(JToken key)
        {
            JToken[] entry;
            return _entries.TryGetValue(key.ToString(Formatting.None), out entry) ? entry[1] : null;
        }
    }

    internal sealed class ServerRoom
    {
        public string Key;
        public string Name;
        public PropertySet Props = new PropertySet();
        public bool IsOpen = true;
        public bool IsVisible = true;
        public int MaxPlayers;
        public int EmptyRoomTtl;
        public bool CheckUserOnJoin;
        public int NextActorNr = 1;
        public readonly SortedDictionary<int, ServerPeer> Actors = new SortedDictionary<int, ServerPeer>();
        public long EmptySince = -1;

        /// <summary>
        /// Always the lowest actor number still in the room; this stub has no way to hand the
        /// master role to another actor, which Photon allows.
        /// </summary>
        public int MasterClientId
        {
            get { return Actors.Count == 0 ? 0 : Actors.Keys.First(); }
        }
    }

    /// <summary>
    /// The server's rules, transport-agnostic: connect/authenticate, join, create, join-or-create,
    /// leave, raise events (to target actors or to all others), room and actor properties (change
    /// events to every actor in the room, sender included), one clock in ms since the core started
    /// (sent as "time" with every message), timeouts for peers that stop talking, empty-room TTL.
    /// Every answer is sent through the peer's callback; clients deliver them on a later frame.
    /// </summary>
    public sealed class RealtimeServerCore
    {
        // Operation, event, parameter and error codes of the protocol (the client uses the same numbers).
        public const byte OpAuthenticate = 230, OpCreateGame = 227, OpJoinGame = 226, OpLeave = 254, OpGetRegions = 220;
        public const byte EvJoin = 255, EvLeave = 254, EvPropertiesChanged = 253;
        public const short ErrInvalidAuthentication = 32767, ErrGameIdAlreadyExists = 32766, ErrGameFull = 32765,
            ErrGameClosed = 32764, ErrGameDoesNotExist = 32758, ErrJoinFailedFoundActiveJoiner = 32746,
            ErrOperationNotAllowed = -3;
        public const byte KeyMaxPlayers = 255, KeyIsVisible = 254, KeyIsOpen = 253;

        /// <summary>The core that runs inside the program when no server address is set.</summary>
        public static RealtimeServerCore Shared
        {
            get
            {
                lock (SharedGate)
                {
                    return _shared ?? (_shared = new RealtimeServerCore());
                }
            }
            set
            {
                lock (SharedGate)
                {
                    _shared = value;
                }
            }
        }

        private static readonly object SharedGate = new object();
        private static RealtimeServerCore _shared;

        public Action<string> Log = Console.WriteLine;
        public string[] Regions = { "eu" };
        /// <summary>A peer that sends nothing (not even a keep-alive) for this long is dropped.</summary>
        public int PeerTimeoutMs = 10000;

        private readonly object _gate = new object();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly List<ServerPeer> _peers = new List<ServerPeer>();
        private readonly Dictionary<string, ServerRoom> _rooms = new Dictionary<string, ServerRoom>();
        private int _nextPeerId = 1;

        public long Now
        {
            get { return _clock.ElapsedMilliseconds; }
        }

        public ServerPeer Connect(Action<string> send)
        {
            lock (_gate)
            {
                Tick();
                var peer = new ServerPeer(_nextPeerId++, send) { LastSeen = Now };
                _peers.Add(peer);
                return peer;
            }
        }

        /// <summary>Keep-alive: the peer is still there.</summary>
        public void Touch(ServerPeer peer)
        {
            lock (_gate)
            {
                peer.LastSeen = Now;
            }
        }

        /// <summary>The connection went away (closed socket or explicit disconnect).</summary>
        public void Drop(ServerPeer peer, string reason)
        {
            lock (_gate)
            {
                if (peer.Closed) return;
                Log("[RealtimeServer] " + peer + " disconnected: " + reason);
                RemovePeer(peer);
            }
        }

        /// <summary>Drops silent peers and removes empty rooms whose time to live has passed.</summary>
        public void Tick()
        {
            lock (_gate)
            {
                // Nothing here runs on a timer. Silent peers and expired empty rooms are removed
                // only when Tick is called, which Connect and Receive do first, whereas the Photon
                // server drops them on its own.
                var now = Now;
                foreach (var peer in _peers.Where(p => now - p.LastSeen > PeerTimeoutMs).ToList())
                {
                    Log("[RealtimeServer] " + peer + " timed out");
                    SendTo(peer, new JObject { ["k"] = "status", ["code"] = 1040 });
                    RemovePeer(peer);
                }

                foreach (var room in _rooms.Values.Where(r => r.Actors.Count == 0 && now - r.EmptySince >= r.EmptyRoomTtl).ToList())
                {
                    Log("[RealtimeServer] room '" + room.Name + "' closed (empty)");
                    _rooms.Remove(room.Key);
                }
            }
        }

        public void Receive(ServerPeer peer, string json)
        {
            JObject request;
            try
            {
                request = JObject.Parse(json);
            }
            catch (JsonException e)
            {
                Log("[RealtimeServer] bad message from " + peer + ": " + e.Message);
                return;
            }

            lock (_gate)
            {
                if (peer.Closed) return;
                peer.LastSeen = Now;
                Tick();
                if (peer.Closed) return;

                var op = (string)request["op"];
                switch (op)
                {
                    case "ping":
                        SendTo(peer, new JObject { ["k"] = "pong" });
                        break;
                    case "connect":
                        HandleConnect(peer, request);
                        break;
                    case "join":
                        HandleJoin(peer, request);
                        break;
                    case "leave":
                        HandleLeave(peer);
                        break;
                    case "raise":
                        HandleRaise(peer, request);
                        break;
                    case "setprops":
                        HandleSetProperties(peer, request);
                        break;
                    case "disconnect":
                        Log("[RealtimeServer] " + peer + " disconnected");
                        RemovePeer(peer);
                        break;
                    default:
                        Log("[RealtimeServer] unknown operation '" + op + "' from " + peer);
                        break;
                }
            }
        }

        private void HandleConnect(ServerPeer peer, JObject request)
        {
            peer.App = (string)request["app"] + "|" + (string)request["ver"];
            peer.UserId = (string)request["user"];
            var token = (string)request["token"];
            bool nameServer = (bool?)request["ns"] ?? false;
            Log(string.Format("[RealtimeServer] {0} asks to connect to the {1} (app version '{2}')", peer,
                nameServer ? "name server" : "master server", (string)request["ver"]));

            if (nameServer)
            {
                // The name server answers with the fixed Regions list ("eu" unless a caller sets
                // it), not with the regions set up for an application as on the Photon name
                // server.
                SendTo(peer, Response(OpGetRegions, 0, null, new JObject { ["regions"] = new JArray(Regions.Cast<object>().ToArray()) }));
                return;
            }

            // Any non-empty user and token pass: no authentication service is asked here, unlike
            // Photon's custom authentication.
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(peer.UserId))
            {
                SendTo(peer, Response(OpAuthenticate, ErrInvalidAuthentication, "Custom authentication needs a user name and a token", null));
                RemovePeer(peer);
                return;
            }

            peer.Authenticated = true;
            SendTo(peer, Response(OpAuthenticate, 0, null, new JObject { ["user"] = peer.UserId }));
        }

        private void HandleJoin(ServerPeer peer, JObject request)
        {
            var mode = (string)request["mode"];
            byte opCode = mode == "create" ? OpCreateGame : OpJoinGame;
            if (!peer.Authenticated || peer.Room != null)
            {
                SendTo(peer, Response(opCode, ErrOperationNotAllowed, "Not on the master server", null));
                return;
            }

            var name = (string)request["room"];
            if (string.IsNullOrEmpty(name))
                name = Guid.NewGuid().ToString();
            var key = peer.App + "|" + name;
            ServerRoom room;
            _rooms.TryGetValue(key, out room);

            if (room == null && mode == "join")
            {
                SendTo(peer, Response(opCode, ErrGameDoesNotExist, "Game does not exist", null));
                return;
            }

            if (room != null && mode == "create")
            {
                SendTo(peer, Response(opCode, ErrGameIdAlreadyExists, "A game with the specified id already exist.", null));
                return;
            }

            bool created = false;
            if (room == null)
            {
                var options = request["opts"] as JObject ?? new JObject();
                room = new ServerRoom
                {
                    Key = key,
                    Name = name,
                    MaxPlayers = (int?)options["max"] ?? 0,
                    EmptyRoomTtl = (int?)options["emptyTtl"] ?? 0,
                    CheckUserOnJoin = (bool?)options["checkUser"] ?? false,
                    IsOpen = (bool?)options["open"] ?? true,
                    IsVisible = (bool?)options["visible"] ?? true
                };
                room.Props.Merge(options["props"] as JArray);
                _rooms.Add(key, room);
                created = true;
            }
            else
            {
                string error = null;
                short code = 0;
                if (!room.IsOpen)
                {
                    code = ErrGameClosed;
                    error = "Game closed";
                }
                else if (room.MaxPlayers > 0 && room.Actors.Count >= room.MaxPlayers)
                {
                    code = ErrGameFull;
                    error = "Game full";
                }
                else if (room.CheckUserOnJoin && room.Actors.Values.Any(a => a.UserId == peer.UserId))
                {
                    code = ErrJoinFailedFoundActiveJoiner;
                    error = "Found an active actor with the same user id";
                }

                if (code != 0)
                {
                    Log("[RealtimeServer] " + peer + " can't join '" + name + "': " + error);
                    SendTo(peer, Response(opCode, code, error, null));
                    return;
                }
            }

            peer.Room = room;
            peer.ActorNr = room.NextActorNr++;
            peer.ActorProps = new PropertySet();
            peer.ActorProps.Merge(request["props"] as JArray);
            room.Actors.Add(peer.ActorNr, peer);
            room.EmptySince = -1;
            Log(string.Format("[RealtimeServer] {0} {1} room '{2}' as actor {3} ({4} in room)", peer,
                created ? "created" : "joined", name, peer.ActorNr, room.Actors.Count));

            SendTo(peer, Response(opCode, 0, null, new JObject
            {
                ["room"] = RoomState(room),
                ["actor"] = peer.ActorNr
            }));

            var actorList = new JArray(room.Actors.Keys.Cast<object>().ToArray());
            foreach (var other in room.Actors.Values)
            {
                SendTo(other, new JObject
                {
                    ["k"] = "event",
                    ["code"] = EvJoin,
                    ["actor"] = peer.ActorNr,
                    ["aprops"] = peer.ActorProps.ToJson(),
                    ["actors"] = actorList.DeepClone(),
                    ["master"] = room.MasterClientId
                });
            }
        }

        private static JObject RoomState(ServerRoom room)
        {
            var actors = new JArray();
            foreach (var pair in room.Actors)
            {
                actors.Add(new JObject
                {
                    ["nr"] = pair.Key,
                    ["user"] = pair.Value.UserId,
                    ["props"] = pair.Value.ActorProps.ToJson()
                });
            }

            return new JObject
            {
                ["name"] = room.Name,
                ["props"] = room.Props.ToJson(),
                ["open"] = room.IsOpen,
                ["visible"] = room.IsVisible,
                ["max"] = room.MaxPlayers,
                ["master"] = room.MasterClientId,
                ["actors"] = actors
            };
        }

        private void HandleLeave(ServerPeer peer)
        {
            if (peer.Room == null)
            {
                SendTo(peer, Response(OpLeave, ErrOperationNotAllowed, "Not in a room", null));
                return;
            }

            Log("[RealtimeServer] " + peer + " leaves room '" + peer.Room.Name + "'");
            LeaveRoom(peer);
            SendTo(peer, Response(OpLeave, 0, null, null));
            // Back on the master server: the client authenticates there again.
            SendTo(peer, Response(OpAuthenticate, 0, null, new JObject { ["user"] = peer.UserId }));
        }

        private void HandleRaise(ServerPeer peer, JObject request)
        {
            var room = peer.Room;
            if (room == null) return;

            var message = new JObject
            {
                ["k"] = "event",
                ["code"] = (int)request["code"],
                ["actor"] = peer.ActorNr,
                ["data"] = request["data"]
            };

            var targets = request["targets"] as JArray;
            IEnumerable<ServerPeer> receivers = targets != null
                ? targets.Select(t => (int)t).Distinct().Where(room.Actors.ContainsKey).Select(nr => room.Actors[nr])
                : room.Actors.Values.Where(a => a != peer);
            foreach (var receiver in receivers.ToList())
                SendTo(receiver, (JObject)message.DeepClone());
        }

        private void HandleSetProperties(ServerPeer peer, JObject request)
        {
            var room = peer.Room;
            if (room == null) return;

            int target = (int?)request["actor"] ?? 0;
            var pairs = request["props"] as JArray;
            if (target == 0)
            {
                room.Props.Merge(pairs);
                foreach (var pair in (pairs ?? new JArray()).OfType<JArray>())
                {
                    if (!IsByteKey(pair[0], out byte key) || pair[1].Type == JTokenType.Null) continue;
                    var value = pair[1]["v"];
                    if (key == KeyIsOpen) room.IsOpen = (bool)value;
                    if (key == KeyIsVisible) room.IsVisible = (bool)value;
                    if (key == KeyMaxPlayers) room.MaxPlayers = (int)value;
                }
            }
            else
            {
                ServerPeer actor;
                if (!room.Actors.TryGetValue(target, out actor)) return;
                actor.ActorProps.Merge(pairs);
            }

            foreach (var other in room.Actors.Values)
            {
                SendTo(other, new JObject
                {
                    ["k"] = "event",
                    ["code"] = EvPropertiesChanged,
                    ["actor"] = peer.ActorNr,
                    ["target"] = target,
                    ["props"] = pairs != null ? pairs.DeepClone() : new JArray()
                });
            }
        }

        /// <summary>True when an encoded key is a byte ({"t":"b","v":n}), as Photon's well-known room keys are.</summary>
        private static bool IsByteKey(JToken key, out byte value)
        {
            value = 0;
            var obj = key as JObject;
            if (obj == null || (string)obj["t"] != "b") return false;
            value = (byte)(int)obj["v"];
            return true;
        }

        private void LeaveRoom(ServerPeer peer)
        {
            var room = peer.Room;
            if (room == null) return;

            room.Actors.Remove(peer.ActorNr);
            int leaver = peer.ActorNr;
            peer.Room = null;
            peer.ActorNr = 0;
            if (room.Actors.Count == 0)
            {
                room.EmptySince = Now;
                if (room.EmptyRoomTtl <= 0)
                {
                    Log("[RealtimeServer] room '" + room.Name + "' closed (empty)");
                    _rooms.Remove(room.Key);
                }
                return;
            }

            foreach (var other in room.Actors.Values)
            {
                SendTo(other, new JObject
                {
                    ["k"] = "event",
                    ["code"] = EvLeave,
                    ["actor"] = leaver,
                    ["master"] = room.MasterClientId
                });
            }
        }

        private void RemovePeer(ServerPeer peer)
        {
            LeaveRoom(peer);
            peer.Closed = true;
            _peers.Remove(peer);
        }

        private static JObject Response(byte op, short code, string message, JObject extra)
        {
            var response = new JObject { ["k"] = "resp", ["op"] = op, ["rc"] = code };
            if (message != null) response["msg"] = message;
            if (extra != null)
            {
                foreach (var property in extra.Properties())
                    response[property.Name] = property.Value;
            }
            return response;
        }

        private void SendTo(ServerPeer peer, JObject message)
        {
            message["time"] = Now;
            try
            {
                peer.Send(message.ToString(Formatting.None));
            }
            catch (System.IO.IOException)
            {
                // The client closed its end first (it disconnected right after its last request).
            }
            catch (Exception e)
            {
                Log("[RealtimeServer] can't reach " + peer + ": " + e.Message);
            }
        }
    }
}
