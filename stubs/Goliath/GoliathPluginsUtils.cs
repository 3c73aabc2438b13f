// Stand-in for the Goliath plug-in's service utilities (Mit_ServicesUtils) and its HTTP client's namespace (CI.HttpClient, named only by using lines).
using System;

namespace Mit_ServicesUtils
{
    public static class GoliathPluginsUtils
    {
        /// <summary>Unix time in seconds, UTC.</summary>
        public static long GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}

namespace CI.HttpClient
{
}
