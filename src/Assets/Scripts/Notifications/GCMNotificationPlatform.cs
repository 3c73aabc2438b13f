/*
 * Android-side platform: OneSignal push from the base class, plus PlayFab Android push
 * registration. Local notifications go through EtceteraAndroid, and the ids it returns are kept in
 * a list saved to PlayerPrefs as JSON. After Init reloads that list, CancelAll can cancel
 * notifications scheduled in an earlier session.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Managers;
using Assets.Scripts.Notifications.Galmetec.Cavemen.Notifications;
using ZenleRix;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Prime31;
using UnityEngine;

namespace Assets.Scripts.Notifications
{
    class GCMNotificationPlatform : BaseNotificationPlatform, INotificationPlatform {
        private const string PrefsKey = "GCMNotifications";

        private List<int> scheduledNotifications = new List<int>();

        public override void Init()
        {
            base.Init();
            if (PlayerPrefs.HasKey(PrefsKey))
            {
                // If the saved JSON fails to parse, the error is logged and the empty list is
                // kept.
                string scheduled = PlayerPrefs.GetString(PrefsKey, null);
                try
                {
                    scheduledNotifications = PlayFabSimpleJson.DeserializeObject<List<int>>(scheduled);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        protected override void InIdsAvailableDelegate(string playerId, string pushToken)
        {
            base.InIdsAvailableDelegate(playerId, pushToken);
            // The key includes the app version, so each new version registers once. An unchanged
            // token for the same version skips the PlayFab call; with nothing saved, the "nopush"
            // default never matches a real token.
            if (PlayerPrefs.GetString("GCM" + Application.version, "nopush") == pushToken)
            {
                return;
            }

            var request = new AndroidDevicePushNotificationRegistrationRequest();
            request.DeviceToken = pushToken;
            PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request, result =>
            {
                Debug.Log("AndroidDevicePushNotificationRegistration Success! ");
                // The token is saved only on success, so a failed registration is attempted again
                // the next time ids arrive.
                PlayerPrefs.SetString("GCM" + Application.version, pushToken);
                PlayerPrefs.Save();
            }, PlayFabCalls.OnPlayFabCallbackError);
        }

        public void ScheduleLocalNotification(NotificationManager.Notification notification)
        {
            // Delay is whole seconds from now, truncated by the long cast: a FireTime 90.7 s ahead
            // gives 90. A past FireTime gives a negative delay.
            AndroidNotificationConfiguration conf = new AndroidNotificationConfiguration((long) (notification.FireTime - DateTime.Now).TotalSeconds, notification.Title, notification.Subtitle, string.Empty);
            scheduledNotifications.Add(EtceteraAndroid.scheduleNotification(conf));
            PlayerPrefs.SetString(PrefsKey, PlayFabSimpleJson.SerializeObject(scheduledNotifications));
        }

        public void CancelAll()
        {
            // Ids 0 to 29 are cancelled unconditionally, then every stored id, then everything
            // through cancelAllNotifications.
            for (int i = 0; i < 30; i++)
            {
                EtceteraAndroid.cancelNotification(i);
            }
            for (int i = 0; i < scheduledNotifications.Count; i++)
            {
                EtceteraAndroid.cancelNotification(scheduledNotifications[i]);
            }
            scheduledNotifications.Clear();
            EtceteraAndroid.cancelAllNotifications();
        }
    }
}
