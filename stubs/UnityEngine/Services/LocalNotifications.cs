// Stand-in for the phone's local notifications that NotificationsManager calls: it keeps the
// scheduled notifications and removes them by type.
using System.Collections.Generic;

namespace Services
{
    public static class LocalNotifications
    {
        public class Notification
        {
            public int Type;
        }

        public static readonly List<Notification> Scheduled = new List<Notification>();

        public static void CancelAllOfType(int type)
        {
            Scheduled.RemoveAll(n => n.Type == type);
        }
    }
}
