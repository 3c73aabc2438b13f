/*
 * Unpacks a Photon operation response into a web RPC result by reading four byte-keyed parameters,
 * each of them optional. An absent or wrongly typed entry becomes null, and a missing return code
 * becomes -1. ToStringFull then formats the unpacked fields for logging.
 */
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class WebRpcResponse
    {
        public WebRpcResponse(OperationResponse response)
        {
            object value;
            response.Parameters.TryGetValue((byte)209, out value);
            Name = value as string;

            response.Parameters.TryGetValue((byte)207, out value);
            // The (byte) cast unboxes, so a key 207 entry must be a boxed byte or the cast throws;
            // only a missing or null entry gives -1.
            ReturnCode = value != null ? (byte)value : -1;

            response.Parameters.TryGetValue((byte)208, out value);
            Parameters = value as Dictionary<string, object>;

            response.Parameters.TryGetValue((byte)206, out value);
            DebugMessage = value as string;
        }

        public string Name { get; private set; }

        public int ReturnCode { get; private set; }

        public string DebugMessage { get; private set; }

        public Dictionary<string, object> Parameters { get; private set; }

        public string ToStringFull()
        {
            // Index 2 puts ReturnCode before the parameters, e.g. Name=0: {...} "msg".
            return string.Format("{0}={2}: {1} \"{3}\"", Name, SupportClass.DictionaryToString(Parameters), ReturnCode, DebugMessage);
        }
    }
}
