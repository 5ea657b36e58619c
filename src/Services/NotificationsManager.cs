using Services;

namespace GolfNotification
{
    public enum NotificationType
    {
        FriendOnline
    }

    /// <summary>
    /// The game's side of the phone's local notifications.
    /// </summary>
    public class NotificationsManager
    {
        private static NotificationsManager instance;

        public static NotificationsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NotificationsManager();
                }
                return instance;
            }
        }

        public void RemoveNotificationsOfType(NotificationType type)
        {
            LocalNotifications.CancelAllOfType((int)type);
        }
    }
}
