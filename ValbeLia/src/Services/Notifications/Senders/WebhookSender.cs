using System.Security.Cryptography;
using System.Text;
using ValbeLia.Models;

namespace ValbeLia.Services.Notifications.Senders;

/// <summary>
/// Delivers notifications as a signed JSON POST to the channel URL. Receivers verify
/// <c>X-Quamenia-Signature</c> = <c>sha256=</c> hex(HMAC-SHA256(secret, $"{timestamp}.{body}")).
/// </summary>
public sealed class WebhookSender(IHttpClientFactory httpClientFactory, TimeProvider clock) : INotificationSender
{
    public NotificationProvider Provider => NotificationProvider.Webhook;

    /// <summary>Computes the signature header value for a timestamp + raw body.</summary>
    public static string Signature(string key, string timestamp, string body)
    {
        // Both key and message are UTF-8 encoded; a receiver must hash the exact raw body bytes,
        // not re-serialized JSON.
        using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key));
        var mac = hmac.ComputeHash(Encoding.UTF8.GetBytes($"{timestamp}.{body}"));
        // Lowercase hex of the 32-byte MAC, giving "sha256=" plus 64 characters.
        return "sha256=" + Convert.ToHexString(mac).ToLowerInvariant();
    }

    public async Task<SendResult> SendAsync(
        NotificationChannelContext channel, string address, NotificationMessage message,
        CancellationToken cancellationToken)
    {
        var body = message.WebhookJsonBody();

        using var request = new HttpRequestMessage(HttpMethod.Post, channel.Settings.Url)
        {
            Content = new StringContent(body, Encoding.UTF8, "application/json")
        };
        // Custom headers go in before the fixed X-Quamenia headers; because TryAddWithoutValidation
        // appends, a configured header with the same name is sent alongside them rather than
        // replaced.
        foreach (var (name, value) in channel.Settings.Headers ?? new Dictionary<string, string>())
        {
            // Blank header names are skipped because an empty name cannot be sent.
            if (string.IsNullOrWhiteSpace(name)) continue;
            request.Headers.TryAddWithoutValidation(name.Trim(), value);
        }

        // Unix seconds in invariant culture, for example "1700000000", so the signed string never
        // depends on the server's locale.
        var timestamp = clock.GetUtcNow().ToUnixTimeSeconds()
            .ToString(System.Globalization.CultureInfo.InvariantCulture);

        // Event kind travels as a header.
        request.Headers.TryAddWithoutValidation("X-Quamenia-Event", message.IsSynthetic ? "notification" : "system_event");

        // Timestamp is part of the signed string and always sent — it's the replay-protection half.
        request.Headers.TryAddWithoutValidation("X-Quamenia-Timestamp", timestamp);
        // The Secret is optional — unsigned webhooks just omit the signature header.
        if (!string.IsNullOrEmpty(channel.Secret))
            request.Headers.TryAddWithoutValidation("X-Quamenia-Signature", Signature(channel.Secret, timestamp, body));

        await SenderHttp.SendAsync(httpClientFactory.CreateClient(SenderHttp.ClientName), request, "Webhook", cancellationToken);
        // Webhook receivers return no message id, so none is reported.
        return new SendResult(null);
    }
}
