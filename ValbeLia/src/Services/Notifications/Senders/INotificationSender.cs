/*
 * Declares one provider's sender, which delivers a message to an address through a channel
 * context.
 */
using ValbeLia.Models;

namespace ValbeLia.Services.Notifications.Senders;

public interface INotificationSender
{
    NotificationProvider Provider { get; }

    Task<SendResult> SendAsync(NotificationChannelContext channel, string address,
        NotificationMessage message, CancellationToken cancellationToken);
}
