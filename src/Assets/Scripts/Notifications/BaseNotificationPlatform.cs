/*
 * Sets up OneSignal push and turns incoming push payloads into arena challenge pop-ups. Init
 * registers the received and opened handlers, asks for the device ids and logs the subscription
 * state. Both handlers read FromId and ArenaId from the payload's additional data, and both values
 * are required. The id callback copies the OneSignal player id and push token into the current
 * user's settings; subclasses extend it to register the token with PlayFab.
 */
using Foundation;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Notifications
{
    public class BaseNotificationPlatform 
    {
        private const string OneSignalAppId = "YOUR_ONESIGNAL_APP_ID";
        private const string GoogleProjectId = "YOUR_GOOGLE_PROJECT_ID";

        public virtual void Init()
        {
            // With in-focus display set to None, OneSignal draws nothing while the app is open,
            // and the received handler shows the pop-up instead.
            OneSignal.StartInit(OneSignalAppId, GoogleProjectId)
                .HandleNotificationReceived(HandleNotificationReceived)
                .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
                .HandleNotificationOpened(HandleNotificationOpened)
                .EndInit();

            OneSignal.IdsAvailable(InIdsAvailableDelegate);

            var pushState = OneSignal.GetPermissionSubscriptionState();
            Debug.Log("pushState.subscriptionStatus.subscribed : " + pushState.subscriptionStatus.subscribed);
            Debug.Log("pushState.subscriptionStatus.userId : " + pushState.subscriptionStatus.userId);
        }

        private void HandleNotificationReceived(OSNotification notification)
        {
            Debug.LogError("One signal notification received " + PlayFabSimpleJson.SerializeObject(notification));
            // Values are cast straight to string, so a present non-string FromId or ArenaId throws
            // here.
            var data = notification.payload.additionalData;
            var arenaChallengeData = new UIWindowArenaChallengePopUp.ChallengeReceivedPopUpData();
            object playerId, arenaId;
            if (data.TryGetValue("FromId", out playerId))
            {
                arenaChallengeData.PlayerId = (string)playerId;
            }
            if (data.TryGetValue("ArenaId", out arenaId))
            {
                arenaChallengeData.ArenaId = (string)arenaId;
            }
            // If either id is missing or empty, the push is dropped without a pop-up.
            if (string.IsNullOrEmpty(arenaChallengeData.PlayerId) || string.IsNullOrEmpty(arenaChallengeData.ArenaId))
            {
                return;
            }
            // The only difference from the opened handler is the third argument, false here and
            // true there.
            UIWindowArenaChallengePopUp.ShowPopup(arenaChallengeData, true, false);

        }

        private void HandleNotificationOpened(OSNotificationOpenedResult notification)
        {
            Debug.LogError("One signal notification opened " + PlayFabSimpleJson.SerializeObject(notification));
            var data = notification.notification.payload.additionalData;
            var arenaChallengeData = new UIWindowArenaChallengePopUp.ChallengeReceivedPopUpData();
            object playerId, arenaId;
            if (data.TryGetValue("FromId", out playerId))
            {
                arenaChallengeData.PlayerId = (string)playerId;
            }
            if (data.TryGetValue("ArenaId", out arenaId))
            {
                arenaChallengeData.ArenaId = (string)arenaId;
            }
            if (string.IsNullOrEmpty(arenaChallengeData.PlayerId) || string.IsNullOrEmpty(arenaChallengeData.ArenaId))
            {
                return;
            }
            UIWindowArenaChallengePopUp.ShowPopup(arenaChallengeData, true, true);
        }

        protected virtual void InIdsAvailableDelegate(string playerId, string pushToken)
        {
            Debug.LogWarningFormat("One Signal Id: {0}, token: {1}", playerId, pushToken);
            // Each setting is written only when it differs from the value already stored.
            var settings = UserProfileManager.instance.CurrentUser.Settings;
			if (settings.OneSignalId != playerId)
            {
			    settings.OneSignalId = playerId;
            }

			if (settings.PushToken != pushToken)
			{
			    settings.PushToken = pushToken;
			}
        }
    }
}
