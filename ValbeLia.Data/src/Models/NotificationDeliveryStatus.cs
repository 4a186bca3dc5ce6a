/*
 * Notification delivery outcomes numbered 0 to 5; Sent is the default.
 */
namespace ValbeLia.Models;

public enum NotificationDeliveryStatus
{
    Sent,
    Failed,
    RateLimited,
    Duplicate,
    Digest,
    Test,
}
