namespace ValbeLia.Services.Notifications.Senders;

/// <summary>
/// Amazon SNS — direct SMS (Publish with PhoneNumber), in the channel's configured region.
/// </summary>
public sealed class AwsSnsSender : INotificationSender
{
    public ValbeLia.Models.NotificationProvider Provider => ValbeLia.Models.NotificationProvider.AwsSns;

    public async System.Threading.Tasks.Task<SendResult> SendAsync(NotificationChannelContext channel, string address,
        NotificationMessage message, System.Threading.CancellationToken cancellationToken)
    {
        // Null credentials mean the client uses the SDK's default credential chain.
        var credentials = AwsSupport.Credentials(channel);
        // A new client is created and disposed per send, so credential or region changes on the
        // channel apply to the next message.
        using var client = credentials is null
            ? new Amazon.SimpleNotificationService.AmazonSimpleNotificationServiceClient(AwsSupport.Region(channel))
            : new Amazon.SimpleNotificationService.AmazonSimpleNotificationServiceClient(credentials, AwsSupport.Region(channel));

        // The address goes through unchanged, unlike Vonage, so it must already be in the form SNS
        // accepts.
        var request = new Amazon.SimpleNotificationService.Model.PublishRequest
        {
            PhoneNumber = address,
            Message = message.SmsText(),
            // Notifications are sent as Transactional rather than Promotional messages.
            MessageAttributes = new System.Collections.Generic.Dictionary<string, Amazon.SimpleNotificationService.Model.MessageAttributeValue>
            {
                ["AWS.SNS.SMS.SMSType"] = new() { DataType = "String", StringValue = "Transactional" }
            }
        };
        // The sender ID is only set when one is configured.
        if (!string.IsNullOrWhiteSpace(channel.Settings.SenderId))
            request.MessageAttributes["AWS.SNS.SMS.SenderID"] = new() { DataType = "String", StringValue = channel.Settings.SenderId.Trim() };

        // Service errors carry an HTTP status and go through the shared mapping; client-side
        // errors are handled separately below.
        try
        {
            // Cancellation surfaces as an OperationCanceledException, which neither catch handles.
            var response = await client.PublishAsync(request, cancellationToken);
            return new SendResult(response.MessageId);
        }
        catch (Amazon.Runtime.AmazonServiceException ex)
        {
            // Throttling and 5xx become retryable; rejected requests become permanent.
            throw AwsSupport.Map("AWS SNS", ex);
        }
        catch (Amazon.Runtime.AmazonClientException ex)
        {
            // No credentials reachable, no default region, a DNS failure — environmental, so retryable.
            throw new NotificationSendException("AWS SNS: " + ex.Message, transient: true, ex);
        }
    }
}
