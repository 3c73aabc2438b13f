// Stand-in for Prime31 Etcetera's Android local notifications (device notification service): keeps the scheduled reminders and prints each one scheduled or cancelled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        private static int lastRequestCode;

        /// <summary>The device's pending reminders by request code, with their fire times.</summary>
        private static readonly Dictionary<int, KeyValuePair<DateTime, AndroidNotificationConfiguration>> scheduled =
            new Dictionary<int, KeyValuePair<DateTime, AndroidNotificationConfiguration>>();

        /// <summary>Returns the request code that cancels this notification.</summary>
        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int requestCode = ++lastRequestCode;
            var fireTime = DateTime.Now.AddSeconds(config.secondsFromNow);
            scheduled[requestCode] = new KeyValuePair<DateTime, AndroidNotificationConfiguration>(fireTime, config);
            Console.WriteLine("[LocalNotification] scheduled #" + requestCode + " in " + config.secondsFromNow + " s (at "
                + fireTime.ToString("yyyy-MM-dd HH:mm:ss") + "): \"" + config.title + "\" - \"" + config.subtitle + "\"");
            return requestCode;
        }

        public static void cancelNotification(int requestCode)
        {
            if (scheduled.Remove(requestCode))
                Console.WriteLine("[LocalNotification] cancelled #" + requestCode);
        }

        public static void cancelAllNotifications()
        {
            Console.WriteLine("[LocalNotification] cancel all (" + scheduled.Count + " pending)");
            scheduled.Clear();
        }

        /// <summary>The reminders still pending, soonest first (for tests and the host's show).</summary>
        public static List<AndroidNotificationConfiguration> Pending
        {
            get { return scheduled.OrderBy(p => p.Value.Key).Select(p => p.Value.Value).ToList(); }
        }
    }
}
