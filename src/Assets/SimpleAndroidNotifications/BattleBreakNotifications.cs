/*
 * Keeps the device's scheduled local notifications in step with the player's state. When the
 * current user initializes, free coins are claimed, a Facebook link succeeds, or the notification
 * manager raises OnSchedule, it calls the manager's CancelAll and then schedules a new set. That
 * set has five re-engagement reminders at fixed hour offsets from now and one free-coins-ready
 * reminder timed from the last gift claim plus the configured cooldown. Each text is a random
 * localized variant, using the Facebook form when the current profile is linked. Start subscribes
 * the handlers and OnDestroy removes them.
 */
using ZenleRix;
using Foundation;
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Managers;
using Core.InitData;
using Assets.Scripts.User;

namespace Assets.SimpleAndroidNotifications
{
	using ZenleRix = global::ZenleRix;
    public class BattleBreakNotifications : MonoBehaviour
    {
        private enum NotificationType
        {
            FREECoinsReady = 0,
            Daily = 1,
            Retention = 2,
            Lapser = 3,
            Reengage = 4,
            Longterm = 5
        }
        private UserProfile currentProfile;

        /// <summary>
        /// Hours from the moment of scheduling, one notification per entry. For example, Lapser's
        /// 167 hours is 6 days and 23 hours. FREECoinsReady has no entry because ScheduleAll times
        /// it from the gift cooldown.
        /// </summary>
        private Dictionary<NotificationType, int> times = new Dictionary<NotificationType, int>()
        {
            {  NotificationType.Daily, 24},
            { NotificationType.Retention, 72},
            { NotificationType.Lapser, 167},
            { NotificationType.Reengage, 335},
            { NotificationType.Longterm, 671}
        };

        /// <summary>
        /// Checks for null first, so it is false rather than throwing before any profile exists.
        /// </summary>
        private bool IsFBActive
        {
            get
            {
                return UserProfile.Current != null && UserProfile.Current.FacebookLinked;
            }
        }
        // Use this for initialization
        private void Start()
        {
            // Each of these events leads to the same cancel-then-schedule step, so the set is
            // rebuilt from current data whichever one fires.
            ZenleRix.Singleton<UserProfileManager>.instance.OnCurrentUserInitialize += OnCurrentUserInitialize;
            ZenleRix.Singleton<UserProfileManager>.instance.OnClaimedFreeCoins += OnClaimedFreeCoins;
            PlayFabLoginCalls.OnFBLinkSuccess += OnFBLogin;
            ZenleRix.Singleton<NotificationManager>.instance.OnSchedule += OnSchedule;
        }

        private void OnSchedule()
        {
            // Cancelling first keeps a repeated schedule from stacking a second copy of every
            // reminder.
            CancelAll();
            ScheduleAll();
        }

        private void OnClaimedFreeCoins(UserProfile userProfile)
        {
            CancelAll();
            ScheduleAll();
        }
        private void OnDestroy()
        {
            // Unsubscribes from a singleton only when its instance is non-null. The static PlayFab
            // event is removed without a check.
            if (ZenleRix.Singleton<UserProfileManager>.instance != null)
            {
                ZenleRix.Singleton<UserProfileManager>.instance.OnCurrentUserInitialize -= OnCurrentUserInitialize;
                ZenleRix.Singleton<UserProfileManager>.instance.OnClaimedFreeCoins -= OnClaimedFreeCoins;
            }
            PlayFabLoginCalls.OnFBLinkSuccess -= OnFBLogin;
            if (ZenleRix.Singleton<NotificationManager>.instance != null)
                ZenleRix.Singleton<NotificationManager>.instance.OnSchedule -= OnSchedule;
        }

        private void OnFBLogin()
        {
            CancelAll();
            ScheduleAll();
        }

        private void OnCurrentUserInitialize(UserProfile userProfile)
        {
            currentProfile = userProfile;
            CancelAll();
            ScheduleAll();
        }
        /// <summary>
        /// Picks one of four localized variants, keys like Notification.Daily0..3 or
        /// Notification.FB_Daily0..3; the FB text receives the current profile's display name as
        /// {0}, the profile IsFBActive checked.
        /// </summary>
        private string GetRandomNotification(NotificationType type, bool useFacebook)
        {

            if (useFacebook)
            {
                string format = LocalizationService.Instance.Get("Notification.FB_" + type.ToString() + UnityEngine.Random.Range(0, 4));
                return string.Format(format, UserProfile.Current.DisplayName);
            }
            return LocalizationService.Instance.Get("Notification." + type.ToString() + UnityEngine.Random.Range(0, 4));
        }

        private void ScheduleAll()
        {

            // Callers have already cancelled by this point, so a logged-out user is left with
            // nothing scheduled.
            if (UserProfileManager.instance.IsLogIn)
            {
                NotificationManager.Notification notification;
                foreach (var time in times)
                {
                    // The offset is added to local DateTime.Now, so each reminder fires that many
                    // hours after this call.
                    TimeSpan fireTime = TimeSpan.FromHours(time.Value);
                    notification = new NotificationManager.Notification();
                    notification.FireTime = DateTime.Now + fireTime;
                    notification.Title = UnityEngine.Application.productName;
                    notification.Subtitle = GetRandomNotification(time.Key, IsFBActive);
                    NotificationManager.instance.ScheduleNotification(notification);
                }

                // Cooldown is read as minutes. The ready time is the claim time plus the cooldown,
                // measured against DateTime.UtcNow. Example: claimed 10:00, cooldown 240, now
                // 12:00 gives a 2-hour delay.
                int cooldown = InitDataManager.instance.initData.GameConfig.FreeGiftCooldown;
                DateTime freeCoinsReadyTime = UserProfileManager.instance.CurrentUser.Data.FreeGiftClaimedTime;
                freeCoinsReadyTime = freeCoinsReadyTime.AddMinutes(cooldown);
                TimeSpan fireFreeCoinsTime = freeCoinsReadyTime - DateTime.UtcNow;
                // If the ready time has already passed (in the example, now 15:00 gives minus 1
                // hour), the delay becomes a full cooldown of 240 minutes from now instead of a
                // moment in the past.
                if (fireFreeCoinsTime < TimeSpan.Zero)
                {
                    fireFreeCoinsTime = TimeSpan.FromMinutes(cooldown);
                }

                notification = new NotificationManager.Notification();
                // Only the relative delay is carried over and added to local now.
                notification.FireTime = DateTime.Now + fireFreeCoinsTime;
                notification.Title = UnityEngine.Application.productName;
                notification.Subtitle = GetRandomNotification(NotificationType.FREECoinsReady, IsFBActive);
                NotificationManager.instance.ScheduleNotification(notification);
            }
        }

        public void CancelAll()
        {
            NotificationManager.instance.CancelAll();
        }
    }
}
