// Stand-in for the Goliath analytics plug-in's GoliathManager (Mit_Goliath_Native, analytics service client over HTTP): prints each event with its parameters; events posted while stopped wait for the next start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Mit_Goliath_Native
{
    public class GoliathManager : MonoBehaviour
    {
        public string endpointUrl = "https://analytics.example/events";

        private string userId = string.Empty;
        private string sessionId = string.Empty;
        private bool started;
        private readonly List<KeyValuePair<string, Dictionary<string, object>>> waiting = new List<KeyValuePair<string, Dictionary<string, object>>>();

        /// <summary>The plug-in's set-up, called from the subclass's Awake or Start.</summary>
        public void AwakeCall()
        {
            Console.WriteLine("[Goliath] set up (" + GetPlatform() + (IsDevelopmentBuild() ? ", development" : string.Empty) + ")");
        }

        public void GoliathStart()
        {
            started = true;
            Console.WriteLine("[Goliath] start, endpoint " + endpointUrl);
            var queued = waiting.ToList();
            waiting.Clear();
            foreach (var e in queued) Send(e.Key, e.Value);
        }

        public void GoliathStop()
        {
            started = false;
            Console.WriteLine("[Goliath] stop");
        }

        public virtual bool IsDevelopmentBuild()
        {
            return false;
        }

        public void SetUserId(string id)
        {
            userId = id ?? string.Empty;
        }

        public void SetSessionId(string id)
        {
            sessionId = id ?? string.Empty;
        }

        public string GetPlatform()
        {
            switch (Application.platform.ToString())
            {
                case "Android": return "android";
                case "IPhonePlayer": return "ios";
                case "WebGLPlayer": return "webgl";
                default: return Application.platform.ToString().ToLowerInvariant();
            }
        }

        public void PostClientInitEvent(string facebookId, string facebookIdForBusiness, string user, string session)
        {
            PostEvent("client_init", new Dictionary<string, object>
            {
                { "facebook_id", facebookId ?? string.Empty },
                { "facebook_business_id", facebookIdForBusiness ?? string.Empty },
                { "user_id", user ?? string.Empty },
                { "session_id", session ?? string.Empty }
            });
        }

        public virtual void PostEvent(string eventType, Dictionary<string, object> eventParameters)
        {
            // A copy, so later changes by the caller do not alter a queued event.
            var parameters = new Dictionary<string, object>(eventParameters ?? new Dictionary<string, object>());
            parameters["user_id"] = userId;
            parameters["session_id"] = sessionId;
            if (started)
                Send(eventType, parameters);
            else
                waiting.Add(new KeyValuePair<string, Dictionary<string, object>>(eventType, parameters));
        }

        private void Send(string eventType, Dictionary<string, object> parameters)
        {
            Console.WriteLine("[Goliath] event " + eventType + " {" + string.Join(", ", parameters.Select(p =>
                p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}");
        }
    }
}
