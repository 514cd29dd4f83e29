// Stand-in for the device's notification service (a host, not rebuilt here), reached through the
// Android plug-in com.jalratra.notifications.NotificationManager: it keeps the local notifications
// scheduled (each with an id of its own and the seconds until it shows), cancels one or all, shows
// each one whose time has come when the device's clock moves on (Elapse, a test's own call: time
// passing while the game is away), counting it on the app icon's badge, and clears the badge.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class NotificationStandIn
    {
        internal const string ClassName = "com.jalratra.notifications.NotificationManager";

        public sealed class Notification
        {
            public int Id;
            public string Name, Message;
            public long Seconds;
        }

        static readonly List<Notification> _Scheduled = new List<Notification>();
        static int _Ids;

        /// <summary>Scheduled and not yet shown, soonest first.</summary>
        public static IEnumerable<Notification> Scheduled { get { return _Scheduled.OrderBy(n => n.Seconds).ToList(); } }
        /// <summary>Shown so far, in order.</summary>
        public static readonly List<Notification> Shown = new List<Notification>();
        public static int Badge { get; private set; }

        static NotificationStandIn()
        {
            Engine.Resetting += delegate { _Scheduled.Clear(); Shown.Clear(); _Ids = 0; Badge = 0; };
        }

        internal static object Answer(AndroidJavaObject plugin, string method, object[] args)
        {
            switch (method)
            {
                case "scheduleNotification":
                    Notification n = new Notification { Id = ++_Ids, Name = (string)args[0], Message = (string)args[1], Seconds = (long)args[2] };
                    _Scheduled.Add(n);
                    return n.Id;
                case "cancelNotification":
                    _Scheduled.RemoveAll(s => s.Id == (int)args[0]);
                    break;
                case "cancelAllNotifications":
                    _Scheduled.Clear();
                    break;
                case "clearBadge":
                    Badge = 0;
                    break;
            }
            return null;
        }

        /// <summary>The device's clock moves on: each notification whose time has come is shown and counted on the badge.</summary>
        public static void Elapse(long seconds)
        {
            foreach (Notification n in Scheduled)
            {
                n.Seconds -= seconds;
                if (n.Seconds > 0) continue;
                _Scheduled.Remove(n);
                Shown.Add(n);
                Badge++;
            }
        }
    }
}
