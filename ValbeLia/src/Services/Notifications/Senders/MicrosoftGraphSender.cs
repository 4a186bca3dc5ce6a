/*
 * Sends a notification as an HTML e-mail by posting to the Microsoft Graph sendMail endpoint of
 * one mailbox, after getting an app-only access token from the sign-in token endpoint. SendAsync
 * asks TokenAsync for a token, which serves it from an in-memory cache keyed by channel and
 * credentials, or fetches and stores a fresh one. Both HTTP calls go through SenderHttp.SendAsync,
 * so failures arrive as NotificationSendException. A 401 from Graph drops the cached token so the
 * next attempt signs in again.
 */
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using ValbeLia.Models;

namespace ValbeLia.Services.Notifications.Senders;

/// <summary>
/// E-mail delivery through Microsoft Graph <c>users/{sender}/sendMail</c> using the OAuth2
/// client-credentials flow. Tokens are cached until shortly before expiry.
/// </summary>
public sealed class MicrosoftGraphSender(IHttpClientFactory httpClientFactory, TimeProvider clock) : INotificationSender
{
    public const string LoginBaseUrl = "https://login.microsoftonline.com";
    public const string GraphBaseUrl = "https://graph.microsoft.com";

    /// <summary>
    /// Shared across calls on this instance; each entry holds a token and its absolute expiry,
    /// computed from the expires_in value in the sign-in response.
    /// </summary>
    private readonly ConcurrentDictionary<string, (string Token, DateTimeOffset ExpiresAt)> _tokens = new();

    public NotificationProvider Provider => NotificationProvider.MicrosoftGraph;

    public async Task<SendResult> SendAsync(
        NotificationChannelContext channel, string address, NotificationMessage message,
        CancellationToken cancellationToken)
    {
        var settings = channel.Settings;
        var http = httpClientFactory.CreateClient(SenderHttp.ClientName);
        var token = await TokenAsync(http, channel, cancellationToken);

        // The mailbox in the URL is SenderUser when it is non-blank, otherwise FromAddress; either
        // is trimmed, and a null result becomes an empty string.
        var sender = (string.IsNullOrWhiteSpace(settings.SenderUser) ? settings.FromAddress : settings.SenderUser)?.Trim() ?? "";
        var body = new
        {
            message = new
            {
                subject = message.EmailSubject(),
                body = new { contentType = "HTML", content = message.EmailHtml() },
                toRecipients = new[] { new { emailAddress = new { address } } }
            },
            saveToSentItems = false
        };

        using var request = new HttpRequestMessage(
            HttpMethod.Post, GraphBaseUrl + "/v1.0/users/" + Uri.EscapeDataString(sender) + "/sendMail")
        {
            Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")
        };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        // The catch filter matches the text SenderHttp builds, e.g. "Microsoft Graph returned 401:
        // ..." contains " 401:"; any other failure passes through without touching the cache.
        try
        {
            // sendMail returns 202 with no body — there is no message id to return.
            await SenderHttp.SendAsync(http, request, "Microsoft Graph", cancellationToken);
        }
        catch (NotificationSendException ex) when (ex.Message.Contains(" 401:"))
        {
            _tokens.TryRemove(CacheKey(channel), out _); // force a refresh on the next attempt
            throw;
        }
        return new SendResult(null);
    }

    /// <summary>
    /// The key changes when the channel, tenant, client id or hash of the secret changes, so edited
    /// credentials normally miss the entry cached for the old ones.
    /// </summary>
    private static string CacheKey(NotificationChannelContext channel)
        => $"{channel.ChannelId}|{channel.Settings.TenantId}|{channel.Settings.ClientId}|{channel.Secret?.GetHashCode()}";

    private async Task<string> TokenAsync(HttpClient http, NotificationChannelContext channel, CancellationToken cancellationToken)
    {
        var key = CacheKey(channel);
        var now = clock.GetUtcNow();
        // Drop a token a minute early so an in-flight request never uses a dead one.
        if (_tokens.TryGetValue(key, out var cached) && cached.ExpiresAt > now.AddMinutes(1))
            return cached.Token;

        var settings = channel.Settings;
        using var request = new HttpRequestMessage(
            HttpMethod.Post, LoginBaseUrl + "/" + Uri.EscapeDataString(settings.TenantId ?? "") + "/oauth2/v2.0/token")
        {
            Content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["client_id"] = settings.ClientId ?? "",
                ["client_secret"] = channel.Secret ?? "",
                ["scope"] = "https://graph.microsoft.com/.default",
                ["grant_type"] = "client_credentials"
            })
        };
        var body = await SenderHttp.SendAsync(http, request, "Microsoft sign-in", cancellationToken);

        using var doc = JsonDocument.Parse(body);
        var token = doc.RootElement.GetProperty("access_token").GetString()
            ?? throw new NotificationSendException("Microsoft sign-in returned no access token", transient: false);
        // When expires_in is missing or not an int, one hour is assumed; e.g. 3600 read at time t
        // gives an expiry of t + 60 minutes, which the check above reuses until t + 59 minutes.
        var expiresIn = doc.RootElement.TryGetProperty("expires_in", out var e) && e.TryGetInt32(out var s) ? s : 3600;
        _tokens[key] = (token, now.AddSeconds(expiresIn));
        return token;
    }
}
