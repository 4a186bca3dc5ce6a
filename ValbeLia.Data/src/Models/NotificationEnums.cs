/*
 * Notification channel kinds, providers and delivery statuses. Provider codes come in groups 0–3,
 * 10–11 and 20, leaving gaps between the groups.
 */
namespace ValbeLia.Models;

public enum NotificationChannelKind
{
    Sms = 0,
    Email = 1,
    Webhook = 2
}

public enum NotificationProvider
{
    Twilio = 0,
    Vonage = 1,
    AwsSns = 2,
    AwsEndUserMessaging = 3,
    Smtp = 10,
    MicrosoftGraph = 11,
    Webhook = 20
}

public enum NotificationDeliveryStatus
{
    Sent = 0,
    Failed = 1,
    RateLimited = 2,
    Duplicate = 3,
    Digest = 4,
    Test = 5
}
