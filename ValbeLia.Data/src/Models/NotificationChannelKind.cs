/*
 * Notification channel kinds Sms, Email and Webhook, numbered 0 to 2.
 */
namespace ValbeLia.Models;

public enum NotificationChannelKind
{
    Sms,
    Email,
    Webhook,
}
