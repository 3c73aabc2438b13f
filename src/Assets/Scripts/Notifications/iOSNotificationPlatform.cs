/*
 * iOS platform that relies on the base class for OneSignal setup and registers the push token with
 * PlayFab. Local scheduling only logs, and CancelAll does nothing.
 */
using OneSignalPush.MiniJSON;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Scripts.Managers;
using Assets.Scripts.Notifications.Galmetec.Cavemen.Notifications;

namespace Assets.Scripts.Notifications
{
    class iOSNotificationPlatform : BaseNotificationPlatform, INotificationPlatform
    {
        public void ScheduleLocalNotification(NotificationManager.Notification notification)
        {
            Debug.Log(String.Concat("Notification: ", notification.Title," scheduled on ", notification.FireTime));
        }

        public void CancelAll()
        {
            
        }

        protected override void InIdsAvailableDelegate(string playerId, string pushToken)
        {
            base.InIdsAvailableDelegate(playerId, pushToken);
            // Null or whitespace tokens skip the PlayFab registration.
            if (StringExtensions.IsNullOrWhiteSpace(pushToken))
            {
                return;
            }
            var request = new RegisterForIOSPushNotificationRequest();
            // Dashes are stripped and letters lowercased, so "AB-CD-12" becomes "abcd12".
            request.DeviceToken = pushToken.Replace("-", string.Empty).ToLower();
            PlayFabClientAPI.RegisterForIOSPushNotification(request, ResultCallback, PlayFabCalls.OnPlayFabCallbackError);
        }

        private void ResultCallback(RegisterForIOSPushNotificationResult result)
        {
            Debug.Log("registered push token in playfab");
        }
    }
}
