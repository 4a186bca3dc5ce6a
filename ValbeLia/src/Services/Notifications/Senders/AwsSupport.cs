namespace ValbeLia.Services.Notifications.Senders;

/// <summary>
/// AWS credential and error handling shared by the two AWS senders — SNS and End User Messaging.
/// </summary>
internal static class AwsSupport
{
    /// <summary>
    /// Static access keys: with an Access key ID stored, the channel's secret is the Secret access key.
    /// Without one the SDK's default credential chain takes over — environment variables, profile,
    /// or the EC2/ECS task role.
    /// </summary>
    public static Amazon.Runtime.AWSCredentials Credentials(NotificationChannelContext channel)
    {
        // Returning null is the signal to the senders to build the client without explicit
        // credentials.
        if (string.IsNullOrWhiteSpace(channel.Settings.AccessKeyId))
            return null;
        // A blank secret is passed as an empty string, so the AWS call fails at signing instead of
        // falling back to the default chain.
        return new Amazon.Runtime.BasicAWSCredentials(channel.Settings.AccessKeyId.Trim(), channel.Secret ?? "");
    }

    /// <summary>The channel's region setting, or us-east-1 when none is set.</summary>
    public static Amazon.RegionEndpoint Region(NotificationChannelContext channel)
        => Amazon.RegionEndpoint.GetBySystemName(string.IsNullOrWhiteSpace(channel.Settings.Region) ? "us-east-1" : channel.Settings.Region.Trim());

    /// <summary>
    /// Throttling and 5xx on the AWS side are transient; InvalidParameterValue and the like are rejected.
    /// </summary>
    public static NotificationSendException Map(string provider, Amazon.Runtime.AmazonServiceException ex)
    {
        // The provider label prefixes the message, for example "AWS SNS: Rate exceeded".
        var message = provider + ": " + ex.Message;
        // Retryable when the status is 429 or any 5xx, or when the error code is one of the
        // throttling names; anything else, such as a 400, is permanent.
        bool transient =
            ex.StatusCode == System.Net.HttpStatusCode.TooManyRequests
            || (int)ex.StatusCode >= 500
            || ex.ErrorCode is "Throttling" or "ThrottlingException" or "ThrottledException";
        return new NotificationSendException(message, transient, ex);
    }
}
