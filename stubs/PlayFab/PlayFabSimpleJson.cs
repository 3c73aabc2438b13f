// Stand-in for the PlayFab client SDK's JSON helpers (PlayFab.Json): the work is handed on to Newtonsoft.Json.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
    public static class PlayFabSimpleJson
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            // Date-like strings stay strings unless the target member is a DateTime.
            DateParseHandling = DateParseHandling.None
        };

        public static string SerializeObject(object json)
        {
            return JsonConvert.SerializeObject(json, Settings);
        }

        public static T DeserializeObject<T>(string json)
        {
            return (T)DeserializeObject(json, typeof(T));
        }

        public static object DeserializeObject(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            return JsonConvert.DeserializeObject(json, type, Settings);
        }
    }

    /// <summary>Turns an already parsed JSON value (as ExecuteCloudScriptResult.FunctionResult holds) into a typed object.</summary>
    public class JsonSerializerStrategy
    {
        public object DeserializeObject(object value, Type type)
        {
            if (value == null)
                return null;
            if (value is string text && type != typeof(string))
                return PlayFabSimpleJson.DeserializeObject(text, type);
            var token = value as JToken ?? JToken.FromObject(value);
            if (token.Type == JTokenType.Null)
                return null;
            try
            {
                return token.ToObject(type, JsonSerializer.Create(PlayFabSimpleJson.Settings));
            }
            catch (JsonException)
            {
                // A value of another shape than the type asked for gives null, as the callers expect.
                return null;
            }
        }
    }

    public static class SimpleJsonInstance
    {
        public static readonly JsonSerializerStrategy ApiSerializerStrategy = new JsonSerializerStrategy();
    }
}
