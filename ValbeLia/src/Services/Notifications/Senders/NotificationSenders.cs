/*
 * Defines the delivery contract that senders implement and the HTTP helper that the HTTP-based
 * senders share. A sender gets a channel context with settings and secret, an address and a
 * message, and returns an optional provider message id. Failures are raised as
 * NotificationSendException, whose Transient flag marks them retryable. SenderHttp.SendAsync maps
 * network errors, timeouts and non-success statuses onto that exception, using ErrorText to pull a
 * readable reason out of the error body.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using ValbeLia.Models;

namespace ValbeLia.Services.Notifications.Senders;

/// <summary>
/// Secret is kept apart from Settings; senders use it as a password, client secret or signing key,
/// and it may be null.
/// </summary>
public sealed record NotificationChannelContext(
    long ChannelId, string Name, NotificationProvider Provider, NotificationChannelSettings Settings, string? Secret);

public sealed record SendResult(string? ProviderMessageId);

/// <summary>
/// Delivery contract.
/// </summary>
public interface INotificationSender
{
    NotificationProvider Provider { get; }
    Task<SendResult> SendAsync(NotificationChannelContext channel, string address, NotificationMessage message, CancellationToken cancellationToken);
}

/// <summary>A delivery failure. <see cref="Transient"/> decides whether the dispatcher retries.</summary>
public sealed class NotificationSendException(string message, bool transient, Exception? inner = null)
    : Exception(message, inner)
{
    public bool Transient { get; } = transient;
}

internal static class SenderHttp
{
    /// <summary>
    /// Name of the named HttpClient that the senders request from IHttpClientFactory.
    /// </summary>
    public const string ClientName = "notifications";

    /// <summary>
    /// Retryable statuses are 429, 408 and every 5xx; e.g. 503 is transient, while 400 or 404 is
    /// permanent.
    /// </summary>
    public static bool IsTransient(HttpStatusCode status)
        => status == HttpStatusCode.TooManyRequests
           || status == HttpStatusCode.RequestTimeout
           || (int)status >= 500;

    public static async Task<string> SendAsync(
        HttpClient client, HttpRequestMessage request, string provider, CancellationToken cancellationToken)
    {
        HttpResponseMessage response;
        // A TaskCanceledException while the caller's token is not cancelled is treated as an
        // HttpClient timeout; a cancellation the caller asked for is not caught and propagates as
        // is.
        try { response = await client.SendAsync(request, cancellationToken); }
        catch (HttpRequestException ex) { throw new NotificationSendException($"{provider}: {ex.Message}", true, ex); }
        catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
        { throw new NotificationSendException($"{provider}: the request timed out", true, ex); }

        using (response)
        {
            // The body is read even on failure so ErrorText can quote it; the using block disposes
            // the response on every path out.
            var body = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!response.IsSuccessStatusCode)
                throw new NotificationSendException(
                    $"{provider} returned {(int)response.StatusCode}: {ErrorText(body)}",
                    IsTransient(response.StatusCode));
            return body;
        }
    }

    /// <summary>Pulls the human message out of a provider error body, falling back to the raw text.</summary>
    public static string ErrorText(string body)
    {
        if (string.IsNullOrWhiteSpace(body)) return "no details";
        try
        {
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;
            // Top-level keys are tried in this order, so an OAuth body
            // {"error":"invalid_client","error_description":"X"} yields X rather than
            // invalid_client.
            foreach (var key in new[] { "message", "error_description", "title", "detail" })
            {
                if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty(key, out var value)
                    && value.ValueKind == JsonValueKind.String) return value.GetString()!;
            }
            // Graph wraps errors as { "error": { "code":, "message": } }; OAuth uses { "error": "..." }.
            if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("error", out var error))
            {
                if (error.ValueKind == JsonValueKind.String) return error.GetString()!;
                if (error.ValueKind == JsonValueKind.Object && error.TryGetProperty("message", out var text)
                    && text.ValueKind == JsonValueKind.String) return text.GetString()!;
            }
        }
        catch (JsonException) { }
        // Non-JSON bodies, and JSON with none of the keys above, fall back to the raw text cut to
        // 300 characters.
        return body.Length > 300 ? body[..300] : body;
    }
}
