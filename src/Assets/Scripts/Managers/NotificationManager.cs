/*
 * Collects local notifications in memory and hands them to a platform back end only when the app
 * loses focus, pauses or quits, then withdraws them all when it comes back. Awake picks the iOS
 * platform on iPhone and the GCM platform on every other runtime. Start subscribes to user
 * initialisation and clears anything left over. A login success initialises the platform and
 * registers for push once. The LocalScheduled setter is the one place where the pending list is
 * pushed to the platform or cancelled there.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Notifications;
using ZenleRix;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class NotificationManager : Singleton<NotificationManager> {

        public class Notification
        {
            /// <summary>
            /// Shared by every notification and pre-incremented in the constructor, so the first id
            /// is 1; CancelAll resets it to 0, so ids start again from 1.
            /// </summary>
            public static int IdCounter;
            public int Id { get; private set; }
            public DateTime FireTime { get; set; }
            public string Title { get; set; }
            public string Subtitle { get; set; }
            
            public Notification()
            {
                Id = ++IdCounter;
            }

            public override string ToString()
            {
                return string.Format("(Noticiation): Title=\"{0}\" Subtitle=\"{1}\" FireTime=\"{2}\"", Title, Subtitle, FireTime);
            }
        }

        public event Action OnSchedule;
        
        private Notifications.Galmetec.Cavemen.Notifications.INotificationPlatform notificationPlatform;

        private bool _localScheduled;

        private List<Notification> notifications = new List<Notification>();

        /// <summary>
        /// Repeated values are ignored, so focus loss and pause arriving together schedule the list
        /// only once. On true, OnSchedule runs before the loop, so anything its handlers add
        /// through ScheduleNotification is scheduled in the same pass. On false, the platform is
        /// cancelled but the list is kept for the next background.
        /// </summary>
        public bool LocalScheduled
        {
            get { return _localScheduled; }
            private set
            {
                if (value == _localScheduled) return;
                if (value)
                {
                    if (OnSchedule != null) OnSchedule();
                    for(int i = 0;i< notifications.Count; i++)
                    {
                        notificationPlatform.ScheduleLocalNotification(notifications[i]);
                    }
                }
                else
                {
                    notificationPlatform.CancelAll();
                }
                _localScheduled = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            notificationPlatform = Application.platform == RuntimePlatform.IPhonePlayer ? new iOSNotificationPlatform() : new GCMNotificationPlatform();
        }

        void Start()
        {
            UserProfileManager.instance.OnCurrentUserInitialize += OnLoginSuccess;
            CancelAll();
        }

        private void OnApplicationFocus(bool focus)
        {
            // Losing focus schedules the notifications; regaining focus cancels them.
            LocalScheduled = !focus;
        }

        private void OnApplicationPause(bool pause)
        {
            LocalScheduled = pause;
        }

        private void OnApplicationQuit()
        {
            LocalScheduled = true;
        }

        /// <summary>
        /// Set by RegisterIOSNotifications so push registration runs at most once per run, even if
        /// several users log in.
        /// </summary>
        bool inited;

        private void OnLoginSuccess(Assets.Scripts.User.UserProfile userProfile)
        {
            notificationPlatform.Init();
            try
            {
                RegisterIOSNotifications();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + e.StackTrace);
            }
        }

        public void ScheduleNotification(Notification n)
        {
            // Notification does not override Equals, so Contains compares references and only the
            // same instance is skipped.
            if(!notifications.Contains(n))
            {
                notifications.Add(n);
            }
        }

        public void RemoveLocal(Notification n)
        {
            notifications.Remove(n);
        }

        public void RegisterIOSNotifications()
        {
            if (inited) return;
            inited = true;
            OneSignal.RegisterForPushNotifications();
        }

        public void CancelAll()
        {
            notificationPlatform.CancelAll();
            notifications.Clear();
            // Ids restart only together with an empty list, so no live notification keeps a
            // clashing id.
            Notification.IdCounter = 0;
        }

        public bool AreNotificationsEnabled()
        {
            return true;
        }
    }
}
