namespace ValbeLia.Services.Notifications.Senders;

/// <summary>
/// Vonage SMS API (rest.nexmo.com). "Key" is the API key, "Secret" is the API secret.
/// The SMS API is form-posted, not JSON.
/// </summary>
public sealed class VonageSender : INotificationSender
{
    /// <summary>
    /// Only this endpoint is posted to; the class takes no URL from the channel's settings.
    /// </summary>
    public const string DefaultUrl = "https://rest.nexmo.com/sms/json";
    private readonly System.Net.Http.IHttpClientFactory httpClientFactory;

    public VonageSender(System.Net.Http.IHttpClientFactory httpClientFactory) => this.httpClientFactory = httpClientFactory;

    public ValbeLia.Models.NotificationProvider Provider => ValbeLia.Models.NotificationProvider.Vonage;

    public async System.Threading.Tasks.Task<SendResult> SendAsync(NotificationChannelContext channel, string address,
        NotificationMessage message, System.Threading.CancellationToken cancellationToken)
    {
        // Empty ApiKey, Secret or FromNumber are sent as empty strings, so a misconfigured channel
        // fails at Vonage rather than here.
        var settings = channel.Settings;
        // Alphanumeric sender IDs are allowed; otherwise numeric "from" must not carry the leading "+".
        var from = string.IsNullOrWhiteSpace(settings.SenderId)
            ? (settings.FromNumber ?? "").TrimStart('+')
            : settings.SenderId.Trim();

        using var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, DefaultUrl)
        {
            Content = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
            {
                ["api_key"] = settings.ApiKey ?? "",
                ["api_secret"] = channel.Secret ?? "",
                ["from"] = from,
                ["to"] = address.TrimStart('+'),
                ["text"] = message.SmsText()
            })
        };

        // A non-success HTTP status or transport failure is handled inside SenderHttp.SendAsync;
        // parsing below assumes a JSON body came back.
        var body = await SenderHttp.SendAsync(this.httpClientFactory.CreateClient("notifications"), request, "Vonage", cancellationToken);

        // The body is a list of per-message results: one entry per destination. We send one message.
        using var document = System.Text.Json.JsonDocument.Parse(body);
        // A missing or empty "messages" array is treated as retryable, since nothing says the
        // message was rejected.
        if (!document.RootElement.TryGetProperty("messages", out var messages) || messages.GetArrayLength() == 0)
            throw new NotificationSendException("Vonage: the response had no messages", transient: true);

        var first = messages[0];
        // A missing status leaves null, which fails the "0" check and is reported as permanent.
        var status = first.TryGetProperty("status", out var statusElement) ? statusElement.GetString() : null;
        // Status is compared as the string "0"; a numeric JSON status would make GetString throw.
        if (status != "0")
        {
            // Statuses 1 and 5 are worth retrying; everything else is permanent.
            var detail = first.TryGetProperty("error-text", out var error) ? error.GetString() : "unknown error";
            throw new NotificationSendException(
                "Vonage refused the message (status " + status + "): " + detail,
                transient: status is "1" or "5");
        }

        // A success without "message-id" still succeeds, with a null provider ID.
        return new SendResult(first.TryGetProperty("message-id", out var id) ? id.GetString() : null);
    }
}
