/*
 * Explicitly numbered providers in blocks 0 to 3, 10 to 11, and 20, leaving gaps between.
 */
namespace ValbeLia.Models;

public enum NotificationProvider
{
    Twilio = 0,
    Vonage = 1,
    AwsSns = 2,
    AwsEndUserMessaging = 3,
    Smtp = 10,
    MicrosoftGraph = 11,
    Webhook = 20,
}
