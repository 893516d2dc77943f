/*
 * Notification kinds: push notifications (0), news (1) and operations (2).
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum NotificationEnum
    {
        PushNotification,
        News,
        Operations
    }
}
