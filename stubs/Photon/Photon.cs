// Stand-in for the Photon client library's base layer (ExitGames.Client.Photon): Hashtable, status codes, responses, events, custom type registry, SupportClass.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's key/value table: reading a missing key gives null instead of throwing.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int capacity) : base(capacity)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }

        public override string ToString()
        {
            return SupportClass.DictionaryToString(this);
        }
    }

    public enum StatusCode
    {
        ExceptionOnConnect = 1023,
        Connect = 1024,
        Disconnect = 1025,
        Exception = 1026,
        ExceptionOnReceive = 1039,
        TimeoutDisconnect = 1040,
        DisconnectByServer = 1041,
        DisconnectByServerLogic = 1043
    }

    public enum DebugLevel : byte
    {
        OFF = 0,
        ERROR = 1,
        WARNING = 2,
        INFO = 3,
        ALL = 5
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte parameterCode]
        {
            get
            {
                object value;
                Parameters.TryGetValue(parameterCode, out value);
                return value;
            }
        }

        public override string ToString()
        {
            return string.Format("OperationResponse {0}: ReturnCode: {1}.", OperationCode, ReturnCode);
        }
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte key]
        {
            get
            {
                object value;
                Parameters.TryGetValue(key, out value);
                return value;
            }
        }

        public override string ToString()
        {
            return string.Format("Event {0}.", Code);
        }
    }

    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    /// <summary>
    /// The connection's low level: custom type registry (used to put registered classes on the
    /// wire), the server clock and the time of the last data received.
    /// </summary>
    public class PhotonPeer
    {
        internal sealed class CustomType
        {
            public Type Type;
            public byte Code;
            public SerializeMethod Serialize;
            public DeserializeMethod Deserialize;
        }

        internal static readonly Dictionary<Type, CustomType> TypesByType = new Dictionary<Type, CustomType>();
        internal static readonly Dictionary<byte, CustomType> TypesByCode = new Dictionary<byte, CustomType>();

        /// <summary>Registers a class for transport; false if the type or the code is already taken.</summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            lock (TypesByType)
            {
                if (customType == null || serializeMethod == null || constructor == null) return false;
                if (TypesByType.ContainsKey(customType) || TypesByCode.ContainsKey(code)) return false;
                var entry = new CustomType { Type = customType, Code = code, Serialize = serializeMethod, Deserialize = constructor };
                TypesByType.Add(customType, entry);
                TypesByCode.Add(code, entry);
                return true;
            }
        }

        internal volatile LoadBalancing.IRealtimeConnection Connection;
        private int _lastServerTime;
        private int _timestampOfLastSocketReceive;

        /// <summary>The server's clock in ms (shared by every client of one server).</summary>
        public int ServerTimeInMilliSeconds
        {
            get
            {
                var connection = Connection;
                if (connection != null)
                    _lastServerTime = connection.ServerTime;
                return _lastServerTime;
            }
        }

        /// <summary>SupportClass.GetTickCount() when data last came from the server.</summary>
        public int TimestampOfLastSocketReceive
        {
            get { return System.Threading.Volatile.Read(ref _timestampOfLastSocketReceive); }
            internal set { System.Threading.Volatile.Write(ref _timestampOfLastSocketReceive, value); }
        }

        /// <summary>Thread-safe: keeps the connection alive while the main loop is not servicing it.</summary>
        public bool SendOutgoingCommands()
        {
            var connection = Connection;
            if (connection == null) return false;
            connection.KeepAlive();
            return true;
        }
    }

    public static class SupportClass
    {
        /// <summary>Milliseconds from a fixed point; the same clock as TimestampOfLastSocketReceive.</summary>
        public static int GetTickCount()
        {
            return Environment.TickCount;
        }

        public static string DictionaryToString(IDictionary dictionary)
        {
            if (dictionary == null) return "null";
            var text = new StringBuilder("{");
            foreach (DictionaryEntry entry in dictionary)
            {
                if (text.Length > 1) text.Append(", ");
                text.Append('(').Append(entry.Key == null ? "null" : entry.Key.GetType().Name).Append(')').Append(entry.Key)
                    .Append('=').Append('(').Append(entry.Value == null ? "null" : entry.Value.GetType().Name).Append(')')
                    .Append(entry.Value is IDictionary ? DictionaryToString((IDictionary)entry.Value) : entry.Value);
            }
            return text.Append('}').ToString();
        }
    }
}
