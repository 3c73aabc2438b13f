// Stand-in for the Photon LoadBalancing client's option classes and code constants (ClientState, OperationCode, EventCode, RoomOptions, RaiseEventOptions, AuthenticationValues, ...).
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ClientState
    {
        PeerCreated,
        ConnectingToNameServer,
        ConnectedToNameServer,
        ConnectingToMasterserver,
        Authenticating,
        ConnectedToMaster,
        Joining,
        Joined,
        Leaving,
        Disconnecting,
        Disconnected
    }

    public enum ServerConnection
    {
        MasterServer,
        GameServer,
        NameServer
    }

    public static class OperationCode
    {
        public const byte GetRegions = 220;
        public const byte WebRpc = 219;
        public const byte JoinRandomGame = 225;
        public const byte JoinGame = 226;
        public const byte CreateGame = 227;
        public const byte Authenticate = 230;
        public const byte SetProperties = 252;
        public const byte RaiseEvent = 253;
        public const byte Leave = 254;
    }

    public static class EventCode
    {
        public const byte PropertiesChanged = 253;
        public const byte Leave = 254;
        public const byte Join = 255;
    }

    public static class ErrorCode
    {
        public const int Ok = 0;
        public const int OperationNotAllowedInCurrentState = -3;
        public const int GameDoesNotExist = 32758;
        public const int NoRandomMatchFound = 32760;
        public const int GameClosed = 32764;
        public const int GameFull = 32765;
        public const int GameIdAlreadyExists = 32766;
        public const int InvalidAuthentication = 32767;
        public const int JoinFailedFoundActiveJoiner = 32746;
    }

    /// <summary>Keys of the parameters this client reads from responses and events.</summary>
    public static class ParameterCode
    {
        public const byte Region = 196;
        public const byte MasterClientId = 203;
        public const byte CustomEventContent = 245;
        public const byte GameProperties = 248;
        public const byte PlayerProperties = 249;
        public const byte Properties = 251;
        public const byte ActorList = 252;
        public const byte TargetActorNr = 253;
        public const byte ActorNr = 254;
        public const byte RoomName = 255;
    }

    /// <summary>Well-known room property keys (bytes, unlike the game's string keys).</summary>
    public static class GamePropertyKey
    {
        public const byte MaxPlayers = 255;
        public const byte IsVisible = 254;
        public const byte IsOpen = 253;
    }

    public class RoomOptions
    {
        public bool IsVisible = true;
        public bool IsOpen = true;
        /// <summary>0 means no limit.</summary>
        public byte MaxPlayers;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
        public int PlayerTtl;
        public int EmptyRoomTtl;
        public bool CheckUserOnJoin;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class RaiseEventOptions
    {
        public static readonly RaiseEventOptions Default = new RaiseEventOptions();
        /// <summary>When set, only these actors get the event (the sender too, if listed); else every other actor.</summary>
        public int[] TargetActors;
    }

    public enum CustomAuthenticationType : byte
    {
        Custom = 0,
        None = byte.MaxValue
    }

    public class AuthenticationValues
    {
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

        public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
        public string AuthGetParameters = string.Empty;

        public string UserId { get; set; }

        /// <summary>
        /// Key and value go into AuthGetParameters unescaped in this stub, unlike Photon, which
        /// URL-escapes both.
        /// </summary>
        public void AddAuthParameter(string key, string value)
        {
            _parameters[key] = value;
            AuthGetParameters = (AuthGetParameters.Length > 0 ? AuthGetParameters + "&" : "") + key + "=" + value;
        }

        internal string GetParameter(string key)
        {
            string value;
            return _parameters.TryGetValue(key, out value) ? value : null;
        }
    }
}
