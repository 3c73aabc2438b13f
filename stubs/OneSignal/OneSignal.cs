// Stand-in for the OneSignal push SDK (push service client): reports the device's push ids, and delivers the pushes the backend stand-in keeps for this device's account.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class OSNotificationPayload
{
    public string notificationID;
    public string title;
    public string body;
    public Dictionary<string, object> additionalData = new Dictionary<string, object>();
}

public class OSNotification
{
    public bool isAppInFocus;
    public bool shown;
    public OSNotificationPayload payload = new OSNotificationPayload();
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OSSubscriptionState
{
    public bool subscribed;
    public string userId;
    public string pushToken;
}

public class OSPermissionSubscriptionState
{
    public OSSubscriptionState subscriptionStatus = new OSSubscriptionState();
}

/// <summary>
/// Subscribes the device on the frame after EndInit. Pushes arrive by polling the backend every
/// few seconds: in the foreground they go to the received handler; while the app is paused they
/// wait in the tray and are opened when it resumes.
/// </summary>
public static class OneSignal
{
    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public delegate void NotificationReceived(OSNotification notification);

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public class UnityBuilder
    {
        internal string appID;
        internal NotificationReceived received;
        internal NotificationOpened opened;
        internal OSInFocusDisplayOption inFocus = OSInFocusDisplayOption.InAppAlert;

        public UnityBuilder HandleNotificationReceived(NotificationReceived handler)
        {
            received = handler;
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            inFocus = display;
            return this;
        }

        public void EndInit()
        {
            Init(this);
        }
    }

    private static UnityBuilder settings;
    private static bool subscribing;
    private static bool subscribed;
    private static string playerId;
    private static string pushToken;
    private static readonly List<IdsAvailableCallback> idsWaiting = new List<IdsAvailableCallback>();

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        Console.WriteLine("[OneSignal] StartInit app " + appID + (googleProjectNumber != null ? ", sender " + googleProjectNumber : string.Empty));
        return new UnityBuilder { appID = appID };
    }

    /// <summary>The ids come once the device is subscribed (a later frame).</summary>
    public static void IdsAvailable(IdsAvailableCallback callback)
    {
        if (callback == null) return;
        if (subscribed)
            EngineLoop.NextFrame(() => callback(playerId, pushToken));
        else
            idsWaiting.Add(callback);
    }

    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        var state = new OSPermissionSubscriptionState();
        state.subscriptionStatus.subscribed = subscribed;
        state.subscriptionStatus.userId = subscribed ? playerId : null;
        state.subscriptionStatus.pushToken = subscribed ? pushToken : null;
        return state;
    }

    /// <summary>Asks the user for push permission (iOS); granted.</summary>
    public static void RegisterForPushNotifications()
    {
        Console.WriteLine("[OneSignal] RegisterForPushNotifications: permission granted");
    }

    private static void Init(UnityBuilder builder)
    {
        // A later init replaces the handlers.
        settings = builder;
        Console.WriteLine("[OneSignal] EndInit (in focus: " + builder.inFocus + ")");
        OneSignalPushReceiver.Ensure();
        if (subscribed || subscribing) return;

        subscribing = true;
        EngineLoop.NextFrame(() =>
        {
            // Stable ids for the device: a player id (UUID) and a push token.
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes("push:" + SystemInfo.deviceUniqueIdentifier));
                var uuid = new byte[16];
                Array.Copy(hash, uuid, 16);
                playerId = new Guid(uuid).ToString();
                pushToken = "fcm-" + BitConverter.ToString(hash, 16, 16).Replace("-", string.Empty).ToLowerInvariant();
            }
            subscribing = false;
            subscribed = true;
            Console.WriteLine("[OneSignal] subscribed: player " + playerId + ", token " + pushToken);
            var waiting = idsWaiting.ToArray();
            idsWaiting.Clear();
            foreach (var callback in waiting) callback(playerId, pushToken);
        });
    }

    internal static string PushToken
    {
        get { return subscribed ? pushToken : null; }
    }

    internal static void Deliver(OSNotification notification, bool opened)
    {
        if (settings == null) return;
        Console.WriteLine("[OneSignal] push " + (opened ? "opened" : "received") + ": \"" + notification.payload.title + "\" " + FormatData(notification.payload.additionalData));
        if (opened)
        {
            if (settings.opened != null) settings.opened(new OSNotificationOpenedResult { notification = notification });
        }
        else if (settings.received != null)
        {
            settings.received(notification);
        }
    }

    private static string FormatData(Dictionary<string, object> data)
    {
        var parts = new List<string>();
        foreach (var pair in data) parts.Add(pair.Key + "=" + pair.Value);
        return "{" + string.Join(", ", parts) + "}";
    }
}

/// <summary>
/// The push SDK's presence in the app: polls for pushes every few seconds and keeps those that
/// come while the app is paused in the tray until it resumes.
/// </summary>
public class OneSignalPushReceiver : MonoBehaviour
{
    private const float PollSeconds = 3f;
    private static OneSignalPushReceiver sInstance;
    private readonly List<OSNotification> tray = new List<OSNotification>();
    private bool paused;
    private float nextPoll;

    internal static void Ensure()
    {
        if (sInstance != null) return;
        var go = new GameObject("OneSignal");
        DontDestroyOnLoad(go);
        sInstance = go.AddComponent<OneSignalPushReceiver>();
    }

    private void Update()
    {
        if (Time.realtimeSinceStartup < nextPoll) return;
        nextPoll = Time.realtimeSinceStartup + PollSeconds;

        foreach (var notification in PushSource.Take(OneSignal.PushToken))
        {
            notification.isAppInFocus = !paused;
            notification.shown = paused;
            if (paused)
                tray.Add(notification);
            else
                OneSignal.Deliver(notification, false);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        paused = pause;
        if (pause) return;
        // Coming back through the notification opens it.
        var waiting = tray.ToArray();
        tray.Clear();
        foreach (var notification in waiting) OneSignal.Deliver(notification, true);
    }
}

// The SDK's bundled JSON helper; the game names it only in a using line.
namespace OneSignalPush.MiniJSON
{
}
