/*
 * Contract that NotificationManager calls for each platform: Init after login, schedule when the
 * app goes to the background, CancelAll when it returns. It also holds an implementation that does
 * nothing.
 */
using Assets.Scripts.Managers;

namespace Assets.Scripts.Notifications.Galmetec.Cavemen.Notifications
{
    interface INotificationPlatform
    {
        void Init();
        void ScheduleLocalNotification(NotificationManager.Notification notification);
        void CancelAll();
    }

    class MockNotificationPlatform : INotificationPlatform
    {
        public void Init()
        {
        }

        public void ScheduleLocalNotification(NotificationManager.Notification notification)
        {
        }

        public void CancelAll()
        {
        }
    }
}
