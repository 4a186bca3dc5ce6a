/*
 * Keeps every provider's non-secret channel settings in one flat object that round-trips through
 * JSON. Parse rebuilds it from stored text and ToJson writes it back, both with the same options.
 * KindOf groups providers into SMS, email or webhook channels. Problems checks the fields a given
 * provider needs, plus whether a secret is stored, and returns the names of whatever is missing.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ValbeLia.Models;

namespace ValbeLia.Services.Notifications;

// The non-secret settings one channel carries – everything a provider needs
// besides the one stored secret.
//
// A property a provider doesn't use sits in the JSON untouched; each provider
// reads only its own and states what else it needs via Problems.
public sealed class NotificationChannelSettings
{
    /// <summary>
    /// Parse and ToJson share these options, so null properties are left out of the stored JSON and
    /// enums such as TlsMode are written and read as names, not numbers.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() },
    };

    // Twilio
    public string? AccountSid { get; set; }
    public string? ApiKeySid { get; set; }
    public string? MessagingServiceSid { get; set; }
    // Sender number or sender ID
    public string? FromNumber { get; set; }
    public string? SenderId { get; set; }

    // Vonage
    public string? ApiKey { get; set; }

    // AWS
    public string? Region { get; set; }
    public string? AccessKeyId { get; set; }
    public string? OriginationIdentity { get; set; }
    public string? ConfigurationSetName { get; set; }

    // SMTP
    public string? Host { get; set; }
    public int? Port { get; set; }
    /// <summary>
    /// This property is not nullable, so ToJson always writes it, even when it was never set; it
    /// then holds the enum's default value.
    /// </summary>
    public SmtpTlsMode TlsMode { get; set; }
    public string? Username { get; set; }

    // The single from address every email channel sends as
    public string? FromAddress { get; set; }
    public string? FromName { get; set; }

    // Microsoft Graph
    public string? TenantId { get; set; }
    public string? ClientId { get; set; }
    // The account that sends – useful when its mailbox differs from FromAddress
    public string? SenderUser { get; set; }

    // Webhooks
    public string? Url { get; set; }
    public Dictionary<string, string>? Headers { get; set; }

    /// <summary>
    /// Parse does not throw a JsonException on bad input. Blank text, the JSON literal null and
    /// malformed JSON all give an empty instance, which Problems then reports as missing its
    /// required fields.
    /// </summary>
    public static NotificationChannelSettings Parse(string? json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return new NotificationChannelSettings();

        try
        {
            return JsonSerializer.Deserialize<NotificationChannelSettings>(json, JsonOptions)
                ?? new NotificationChannelSettings();
        }
        catch (JsonException)
        {
            return new NotificationChannelSettings();
        }
    }

    public string ToJson() => JsonSerializer.Serialize(this, JsonOptions);

    /// <summary>
    /// A provider value outside the listed cases, such as an undefined number cast to the enum,
    /// throws instead of being given a kind.
    /// </summary>
    public static NotificationChannelKind KindOf(NotificationProvider provider) => provider switch
    {
        NotificationProvider.Twilio or NotificationProvider.Vonage => NotificationChannelKind.Sms,
        NotificationProvider.AwsSns or NotificationProvider.AwsEndUserMessaging => NotificationChannelKind.Sms,
        NotificationProvider.Smtp or NotificationProvider.MicrosoftGraph => NotificationChannelKind.Email,
        NotificationProvider.Webhook => NotificationChannelKind.Webhook,
        _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null),
    };

    // What a channel of this provider still needs before it can send.
    public IReadOnlyList<string> Problems(NotificationProvider provider, bool hasSecret)
    {
        var problems = new List<string>();
        // A provider with no case here adds nothing, so the result is an empty list.
        switch (provider)
        {
            case NotificationProvider.Twilio:
                Need(AccountSid, "AccountSid");
                // Either field is enough to send. Only when both are blank is a single combined
                // entry added.
                if (string.IsNullOrWhiteSpace(FromNumber) && string.IsNullOrWhiteSpace(MessagingServiceSid))
                    problems.Add("FromNumber or MessagingServiceSid");
                if (!hasSecret) problems.Add("Secret");
                break;
            case NotificationProvider.Vonage:
                Need(ApiKey, "ApiKey");
                if (string.IsNullOrWhiteSpace(FromNumber) && string.IsNullOrWhiteSpace(SenderId))
                    problems.Add("FromNumber or SenderId");
                if (!hasSecret) problems.Add("Secret");
                break;
            case NotificationProvider.AwsSns:
            case NotificationProvider.AwsEndUserMessaging:
                Need(Region, "Region");
                // A secret is required only alongside an access key ID; with no key ID set, the
                // missing secret is not reported.
                if (!string.IsNullOrWhiteSpace(AccessKeyId) && !hasSecret)
                    problems.Add("Secret");
                break;
            case NotificationProvider.Smtp:
                Need(Host, "Host");
                Need(FromAddress, "FromAddress");
                // Without a Username no secret is demanded, so a channel that sends without
                // signing in passes.
                if (!string.IsNullOrWhiteSpace(Username) && !hasSecret)
                    problems.Add("Secret");
                break;
            case NotificationProvider.MicrosoftGraph:
                Need(TenantId, "TenantId");
                Need(ClientId, "ClientId");
                // The ?? operator falls back only on null. So SenderUser = "" is reported missing
                // even when FromAddress is set, while SenderUser = null with FromAddress set
                // passes.
                Need(SenderUser ?? FromAddress, "SenderUser");
                if (!hasSecret) problems.Add("Secret");
                break;
            case NotificationProvider.Webhook:
                if (!Uri.TryCreate(Url, UriKind.Absolute, out var uri)
                    || (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp))
                    problems.Add("Url");
                break;
        }
        return problems;

        void Need(string? value, string name)
        {
            if (string.IsNullOrWhiteSpace(value)) problems.Add(name);
        }
    }
}
