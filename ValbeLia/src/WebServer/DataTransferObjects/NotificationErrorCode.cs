/*
 * Lists error codes for notification channel and recipient requests.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public enum NotificationErrorCode
{
    NameRequired,
    UnknownProvider,
    ProviderChanged,
    InvalidPhoneNumber,
    InvalidEmail,
    InvalidUrl,
    InvalidLimits,
    ChannelNotFound,
    RecipientNotFound
}
