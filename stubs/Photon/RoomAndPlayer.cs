// Stand-in for the Photon LoadBalancing client's Room and Player: the client's copy of the room it is in and of its actors.
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class Room
    {
        private readonly LoadBalancingClient _client;
        private bool _isOpen = true;
        private bool _isVisible = true;

        internal Room(LoadBalancingClient client, string name)
        {
            _client = client;
            Name = name;
            CustomProperties = new Hashtable();
            Players = new Dictionary<int, Player>();
        }

        public string Name { get; private set; }
        public Hashtable CustomProperties { get; private set; }
        public Dictionary<int, Player> Players { get; private set; }
        public int MasterClientId { get; internal set; }
        public byte MaxPlayers { get; internal set; }

        public int PlayerCount
        {
            get { return Players.Count; }
        }

        /// <summary>Setting it changes the room on the server; a closed room refuses joins.</summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (_isOpen == value) return;
                _isOpen = value;
                _client.OpSetPropertiesOfRoom(new Hashtable { { GamePropertyKey.IsOpen, value } });
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                _client.OpSetPropertiesOfRoom(new Hashtable { { GamePropertyKey.IsVisible, value } });
            }
        }

        /// <summary>Applies at once locally and sends to the server, which tells every actor.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            return _client.OpSetCustomPropertiesOfRoom(propertiesToSet);
        }

        internal Player GetPlayer(int id)
        {
            Player player;
            return Players.TryGetValue(id, out player) ? player : null;
        }

        /// <summary>Merges changed properties; null values remove keys, byte keys are the well-known ones.</summary>
        internal void CacheProperties(Hashtable changed)
        {
            foreach (var pair in changed)
            {
                if (pair.Key is byte)
                {
                    var key = (byte)pair.Key;
                    if (key == GamePropertyKey.IsOpen && pair.Value is bool) _isOpen = (bool)pair.Value;
                    else if (key == GamePropertyKey.IsVisible && pair.Value is bool) _isVisible = (bool)pair.Value;
                    else if (key == GamePropertyKey.MaxPlayers && pair.Value != null) MaxPlayers = System.Convert.ToByte(pair.Value);
                    continue;
                }

                if (pair.Value == null) CustomProperties.Remove(pair.Key);
                else CustomProperties[pair.Key] = pair.Value;
            }
        }

        internal void SetFlags(bool isOpen, bool isVisible)
        {
            _isOpen = isOpen;
            _isVisible = isVisible;
        }

        public override string ToString()
        {
            return string.Format("Room: '{0}' {1},{2} {3}/{4} players.", Name, _isVisible ? "visible" : "hidden",
                _isOpen ? "open" : "closed", PlayerCount, MaxPlayers);
        }
    }

    public class Player
    {
        private readonly LoadBalancingClient _client;

        internal Player(LoadBalancingClient client, int id, bool isLocal)
        {
            _client = client;
            ID = id;
            IsLocal = isLocal;
            CustomProperties = new Hashtable();
        }

        /// <summary>Actor number in the current room; -1 outside a room.</summary>
        public int ID { get; internal set; }
        public bool IsLocal { get; private set; }
        public Hashtable CustomProperties { get; private set; }
        internal Room RoomReference;

        public bool IsMasterClient
        {
            get { return RoomReference != null && RoomReference.MasterClientId == ID; }
        }

        /// <summary>Before joining, the values are kept and travel with the join; in a room every actor is told.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null) return false;
            CacheProperties(propertiesToSet);
            if (!IsLocal && RoomReference == null) return false;
            if (RoomReference == null) return true;
            return _client.OpSetPropertiesOfActor(ID, propertiesToSet);
        }

        /// <summary>The actor with the next higher number, wrapping round; null when alone.</summary>
        public Player GetNext()
        {
            if (RoomReference == null) return null;
            var others = RoomReference.Players.Keys.Where(k => k != ID).OrderBy(k => k).ToList();
            if (others.Count == 0) return null;
            var next = others.FirstOrDefault(k => k > ID);
            return RoomReference.Players[next != 0 ? next : others[0]];
        }

        internal void CacheProperties(Hashtable changed)
        {
            foreach (var pair in changed)
            {
                if (pair.Value == null) CustomProperties.Remove(pair.Key);
                else CustomProperties[pair.Key] = pair.Value;
            }
        }

        public override string ToString()
        {
            return "#" + ID + (IsLocal ? " (local)" : "") + " " + SupportClass.DictionaryToString(CustomProperties);
        }
    }
}
