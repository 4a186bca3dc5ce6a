using System.Text;
using ValbeLia.Models;

namespace ValbeLia.Services.Notifications.Senders;

/// <summary>SMS delivery over the Twilio REST API (Basic auth, form-encoded). <c>Address</c> is E.164.</summary>
public sealed class TwilioSender(IHttpClientFactory httpClientFactory) : INotificationSender
{
    public const string DefaultBaseUrl = "https://api.twilio.com";

    public NotificationProvider Provider => NotificationProvider.Twilio;

    public async Task<SendResult> SendAsync(
        NotificationChannelContext channel, string address, NotificationMessage message,
        CancellationToken cancellationToken)
    {
        var settings = channel.Settings;
        // Trim keeps stray whitespace out of both the URL path and the Basic credentials.
        var accountSid = settings.AccountSid?.Trim()
            ?? throw new NotificationSendException("Twilio: the Account SID is missing", transient: false);
        // API keys (SK...) are scoped to the account, so when one is configured it authenticates
        // and the Account SID stays as the request path; an SK sent as the path would 404.
        var authId = string.IsNullOrWhiteSpace(settings.ApiKeySid) ? accountSid : settings.ApiKeySid.Trim();

        var form = new List<KeyValuePair<string, string>>
        {
            new("To", address),
            new("Body", message.SmsText())
        };
        // A messaging service SID takes precedence, and From is then left out.
        if (!string.IsNullOrWhiteSpace(settings.MessagingServiceSid))
            form.Add(new("MessagingServiceSid", settings.MessagingServiceSid.Trim()));
        else
            form.Add(new("From", settings.FromNumber ?? ""));

        using var request = new HttpRequestMessage(
            HttpMethod.Post, DefaultBaseUrl + "/2010-04-01/Accounts/" + Uri.EscapeDataString(accountSid) + "/Messages.json")
        {
            Content = new FormUrlEncodedContent(form)
        };
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(
            "Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(authId + ":" + channel.Secret)));

        var body = await SenderHttp.SendAsync(httpClientFactory.CreateClient(SenderHttp.ClientName), request, "Twilio", cancellationToken);
        using var doc = System.Text.Json.JsonDocument.Parse(body);
        // A success body without "sid" yields a null id instead of failing the send.
        return new SendResult(doc.RootElement.TryGetProperty("sid", out var sid) ? sid.GetString() : null);
    }
}
