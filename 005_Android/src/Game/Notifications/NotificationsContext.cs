/*
 * Holds, as a static reference, the NotificationEngine set by that engine's constructor.
 */
using Zenvodor.Common.Services.Game;

namespace Zenvodor.Common.Services.Game.Notifications
{
    public class NotificationsContext
    {
        public static NotificationEngine Engine;
    }
}
