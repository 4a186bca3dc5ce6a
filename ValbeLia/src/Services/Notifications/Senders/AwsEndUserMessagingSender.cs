namespace ValbeLia.Services.Notifications.Senders;

/// <summary>
/// AWS End User Messaging SMS (the Pinpoint SMS and Voice v2 API) — the same AWS account, console and
/// credentials as SNS.
/// </summary>
/// <remarks>
/// No SenderId: the origination identity (a registered number, sender ID or pool) and the configuration
/// set come from their own settings.
/// </remarks>
public sealed class AwsEndUserMessagingSender : INotificationSender
{
    public ValbeLia.Models.NotificationProvider Provider => ValbeLia.Models.NotificationProvider.AwsEndUserMessaging;

    public async System.Threading.Tasks.Task<SendResult> SendAsync(NotificationChannelContext channel, string address,
        NotificationMessage message, System.Threading.CancellationToken cancellationToken)
    {
        // Credentials and region are resolved the same way as for SNS, so one channel setup works
        // for either sender.
        var credentials = AwsSupport.Credentials(channel);
        // The client is per call and disposed when SendAsync returns.
        using var client = credentials is null
            ? new Amazon.PinpointSMSVoiceV2.AmazonPinpointSMSVoiceV2Client(AwsSupport.Region(channel))
            : new Amazon.PinpointSMSVoiceV2.AmazonPinpointSMSVoiceV2Client(credentials, AwsSupport.Region(channel));

        // SenderId is not read here; the origination identity setting takes its place.
        var settings = channel.Settings;
        // The destination is passed unchanged, so the number format is left to the service to
        // validate.
        var request = new Amazon.PinpointSMSVoiceV2.Model.SendTextMessageRequest
        {
            DestinationPhoneNumber = address,
            MessageBody = message.SmsText(),
            MessageType = Amazon.PinpointSMSVoiceV2.MessageType.TRANSACTIONAL
        };
        // Both are optional and only set when configured.
        if (!string.IsNullOrWhiteSpace(settings.OriginationIdentity))
            request.OriginationIdentity = settings.OriginationIdentity.Trim();
        // When neither optional field is set, the service chooses the origination identity on its
        // own.
        if (!string.IsNullOrWhiteSpace(settings.ConfigurationSetName))
            request.ConfigurationSetName = settings.ConfigurationSetName.Trim();

        // Same error split as the SNS sender: service errors are mapped, client errors are
        // retryable.
        try
        {
            var response = await client.SendTextMessageAsync(request, cancellationToken);
            return new SendResult(response.MessageId);
        }
        catch (Amazon.Runtime.AmazonServiceException ex)
        {
            throw AwsSupport.Map("AWS End User Messaging", ex);
        }
        catch (Amazon.Runtime.AmazonClientException ex)
        {
            // Client-side failures such as unreachable credentials or DNS are environmental and
            // retried.
            throw new NotificationSendException("AWS End User Messaging: " + ex.Message, transient: true, ex);
        }
    }
}
