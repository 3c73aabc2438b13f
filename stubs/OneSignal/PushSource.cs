// Stand-in for OneSignal's delivery service (push service): takes the pushes the backend stand-in keeps for the signed-in account of this program.
using System.Collections.Generic;
using PlayFab.StandIn;

internal static class PushSource
{
    /// <summary>Nothing reaches a device that has no push token yet, nor while the backend is unreachable.</summary>
    internal static List<OSNotification> Take(string pushToken)
    {
        var result = new List<OSNotification>();
        var playFabId = Backend.SessionPlayFabId;
        if (string.IsNullOrEmpty(pushToken) || string.IsNullOrEmpty(playFabId) || Backend.Offline) return result;

        foreach (var push in Backend.TakePushes(playFabId))
        {
            var notification = new OSNotification();
            notification.payload.notificationID = System.Guid.NewGuid().ToString();
            notification.payload.title = push.Message;
            notification.payload.body = push.Message;
            foreach (var pair in push.Data) notification.payload.additionalData[pair.Key] = pair.Value;
            result.Add(notification);
        }
        return result;
    }
}
