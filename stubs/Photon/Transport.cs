// Stand-in for the Photon client library's transport: JSON-line messages to the realtime server core, in-process (no address) or over TCP on a loopback "host:port" (GAME_SERVER); values travel with type tags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RealtimeServer;

namespace ExitGames.Client.Photon.LoadBalancing
{
    internal interface IRealtimeConnection
    {
        void Send(JObject message);
        void KeepAlive();
        void Close();
        int ServerTime { get; }
        string Address { get; }
    }

    /// <summary>Talks straight to the shared in-process server core.</summary>
    internal sealed class InProcessConnection : IRealtimeConnection
    {
        private readonly RealtimeServerCore _core;
        private readonly ServerPeer _peer;

        public InProcessConnection(Action<JObject> onMessage)
        {
            _core = RealtimeServerCore.Shared;
            _peer = _core.Connect(line => onMessage(JObject.Parse(line)));
        }

        public string Address
        {
            get { return "in-process"; }
        }

        public int ServerTime
        {
            get { return (int)_core.Now; }
        }

        public void Send(JObject message)
        {
            _core.Receive(_peer, message.ToString(Formatting.None));
        }

        public void KeepAlive()
        {
            _core.Touch(_peer);
        }

        public void Close()
        {
            _core.Drop(_peer, "client closed the connection");
        }
    }

    /// <summary>
    /// One TCP connection to the server program: newline-delimited JSON, a reader thread that hands
    /// each message over as it arrives, and a keep-alive ping at most every 500 ms.
    /// </summary>
    internal sealed class TcpConnection : IRealtimeConnection
    {
        private readonly TcpClient _tcp;
        private readonly StreamWriter _writer;
        private readonly Action<JObject> _onMessage;
        private readonly Action<StatusCode> _onLost;
        private volatile bool _closing;
        private long _serverOffset = long.MinValue;
        private int _lastPing;

        public TcpConnection(string address, Action<JObject> onMessage, Action<StatusCode> onLost)
        {
            Address = address;
            _onMessage = onMessage;
            _onLost = onLost;
            var split = address.LastIndexOf(':');
            if (split <= 0) throw new ArgumentException("GAME_SERVER must be host:port, not '" + address + "'");
            _tcp = new TcpClient { NoDelay = true };
            _tcp.Connect(address.Substring(0, split), int.Parse(address.Substring(split + 1)));
            var stream = _tcp.GetStream();
            _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            var reader = new Thread(() => ReadLoop(new StreamReader(stream, new UTF8Encoding(false)))) { IsBackground = true, Name = "Photon reader" };
            reader.Start();
        }

        public string Address { get; private set; }

        public int ServerTime
        {
            get
            {
                var offset = Interlocked.Read(ref _serverOffset);
                return offset == long.MinValue ? 0 : (int)(Environment.TickCount + offset);
            }
        }

        public void Send(JObject message)
        {
            var line = message.ToString(Formatting.None);
            try
            {
                lock (_writer)
                {
                    _writer.WriteLine(line);
                }
            }
            catch (Exception)
            {
                // The reader notices the broken connection and reports it.
            }
        }

        public void KeepAlive()
        {
            var now = Environment.TickCount;
            if (now - Volatile.Read(ref _lastPing) < 500) return;
            Volatile.Write(ref _lastPing, now);
            Send(new JObject { ["op"] = "ping" });
        }

        public void Close()
        {
            _closing = true;
            try
            {
                _tcp.Close();
            }
            catch (Exception)
            {
            }
        }

        private void ReadLoop(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var message = JObject.Parse(line);
                    var time = (long?)message["time"];
                    if (time.HasValue)
                    {
                        // The least delayed message gives the best estimate of the server clock.
                        var offset = time.Value - Environment.TickCount;
                        long seen;
                        while (offset > (seen = Interlocked.Read(ref _serverOffset)) &&
                               Interlocked.CompareExchange(ref _serverOffset, offset, seen) != seen)
                        {
                        }
                    }
                    _onMessage(message);
                }
                if (!_closing) _onLost(StatusCode.DisconnectByServer);
            }
            catch (Exception)
            {
                if (!_closing) _onLost(StatusCode.ExceptionOnReceive);
            }
        }
    }

    /// <summary>
    /// Values on the wire: {"t": tag, "v": value}, so ints, longs, bytes, floats, strings, bools,
    /// arrays, nested Hashtables and registered custom types (their serializer's bytes, base64)
    /// come back as the same types. Decoding always builds new objects.
    /// </summary>
    internal static class WireCodec
    {
        public static JToken Encode(object value)
        {
            if (value == null) return JValue.CreateNull();
            if (value is byte) return Tag("b", (int)(byte)value);
            if (value is bool) return Tag("o", (bool)value);
            if (value is short) return Tag("s", (int)(short)value);
            if (value is int) return Tag("i", (int)value);
            if (value is long) return Tag("l", (long)value);
            if (value is float) return Tag("f", BitConverter.SingleToInt32Bits((float)value));
            if (value is double) return Tag("d", BitConverter.DoubleToInt64Bits((double)value));
            if (value is string) return Tag("str", (string)value);
            if (value is byte[]) return Tag("ba", Convert.ToBase64String((byte[])value));
            if (value is int[]) return new JObject { ["t"] = "ia", ["v"] = new JArray(((int[])value).Cast<object>().ToArray()) };
            if (value is string[]) return new JObject { ["t"] = "sa", ["v"] = new JArray(((string[])value).Cast<object>().ToArray()) };
            if (value is float[])
                return new JObject { ["t"] = "fa", ["v"] = new JArray(((float[])value).Select(f => (object)BitConverter.SingleToInt32Bits(f)).ToArray()) };
            if (value is object[]) return new JObject { ["t"] = "oa", ["v"] = new JArray(((object[])value).Select(Encode).ToArray()) };
            if (value is Hashtable) return new JObject { ["t"] = "h", ["v"] = EncodeTable((Hashtable)value) };
            if (value is Dictionary<string, object>)
                return new JObject { ["t"] = "ds", ["v"] = EncodeTable((IDictionary)value) };

            PhotonPeer.CustomType custom = null;
            lock (PhotonPeer.TypesByType)
            {
                for (var type = value.GetType(); type != null && custom == null; type = type.BaseType)
                    PhotonPeer.TypesByType.TryGetValue(type, out custom);
            }
            if (custom != null)
                return new JObject { ["t"] = "c", ["c"] = (int)custom.Code, ["v"] = Convert.ToBase64String(custom.Serialize(value)) };

            // Arrays other than byte, int, string, float and object arrays, and dictionaries other
            // than Dictionary<string, object>, throw here, while Photon also serializes arrays and
            // dictionaries of its other supported types.
            throw new InvalidOperationException("Photon can't serialize a " + value.GetType().FullName + " (register it with PhotonPeer.RegisterType)");
        }

        public static object Decode(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null) return null;
            var tag = (string)token["t"];
            var v = token["v"];
            switch (tag)
            {
                case "b": return (byte)(int)v;
                case "o": return (bool)v;
                case "s": return (short)(int)v;
                case "i": return (int)v;
                case "l": return (long)v;
                case "f": return BitConverter.Int32BitsToSingle((int)v);
                case "d": return BitConverter.Int64BitsToDouble((long)v);
                case "str": return (string)v;
                case "ba": return Convert.FromBase64String((string)v);
                case "ia": return v.Select(x => (int)x).ToArray();
                case "sa": return v.Select(x => (string)x).ToArray();
                case "fa": return v.Select(x => BitConverter.Int32BitsToSingle((int)x)).ToArray();
                case "oa": return v.Select(Decode).ToArray();
                case "h": return DecodeTable(v);
                case "ds":
                    var dictionary = new Dictionary<string, object>();
                    foreach (var pair in DecodeTable(v)) dictionary[(string)pair.Key] = pair.Value;
                    return dictionary;
                case "c":
                    PhotonPeer.CustomType custom;
                    lock (PhotonPeer.TypesByType)
                    {
                        PhotonPeer.TypesByCode.TryGetValue((byte)(int)token["c"], out custom);
                    }
                    if (custom == null) throw new InvalidOperationException("No custom type registered with code " + token["c"]);
                    return custom.Deserialize(Convert.FromBase64String((string)v));
            }
            throw new InvalidOperationException("Unknown value tag '" + tag + "'");
        }

        /// <summary>A table as [[key, value], ...] (keys keep their types).</summary>
        public static JArray EncodeTable(IDictionary table)
        {
            var pairs = new JArray();
            if (table == null) return pairs;
            foreach (DictionaryEntry entry in table)
                pairs.Add(new JArray(Encode(entry.Key), Encode(entry.Value)));
            return pairs;
        }

        public static Hashtable DecodeTable(JToken pairs)
        {
            var table = new Hashtable();
            if (pairs == null || pairs.Type != JTokenType.Array) return table;
            foreach (var pair in pairs.OfType<JArray>())
                table[Decode(pair[0])] = Decode(pair[1]);
            return table;
        }

        private static JObject Tag(string tag, JToken value)
        {
            return new JObject { ["t"] = tag, ["v"] = value };
        }
    }
}
