using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;
using ValbeLia.Models;

namespace ValbeLia.Services.Notifications
{
    /// <summary>
    /// The per-channel settings that fit no <see cref="NotificationChannel"/> column, parsed from
    /// <c>SettingsJson</c>. One bag serves every provider — each one reads the members it needs and
    /// ignores the rest. The secret is not kept here. Unknown keys are ignored, so a new provider can
    /// grow this without touching older rows.
    /// </summary>
    public sealed class NotificationChannelSettings
    {
        /// <summary>
        /// Null members are left out of the stored text, and enums are written by name. TlsMode is
        /// not nullable, so it is always written.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Converters = { new JsonStringEnumConverter() },
        };

        // — Twilio —
        public string AccountSid { get; set; }

        public string ApiKeySid { get; set; }

        // For Twilio, either this or FromNumber must be set.
        public string MessagingServiceSid { get; set; }

        /// <summary>Sender phone number.</summary>
        public string FromNumber { get; set; }

        // — Vonage: SenderId may stand in for FromNumber. —
        public string SenderId { get; set; }

        public string ApiKey { get; set; }

        // — AWS: Region is required; an AccessKeyId, when set, needs a secret beside it. —
        public string Region { get; set; }

        public string AccessKeyId { get; set; }

        public string OriginationIdentity { get; set; }

        public string ConfigurationSetName { get; set; }

        // — SMTP —
        public string Host { get; set; }

        /// <summary>
        /// Nullable so that "not set" stays distinct from an explicit port.
        /// </summary>
        public int? Port { get; set; }

        public SmtpTlsMode TlsMode { get; set; }

        public string Username { get; set; }

        public string FromAddress { get; set; }

        public string FromName { get; set; }

        // — Microsoft Graph —
        public string TenantId { get; set; }

        public string ClientId { get; set; }

        /// <summary>Optional explicit sender mailbox; falls back to <see cref="FromAddress"/>.</summary>
        public string SenderUser { get; set; }

        // — HTTP relay: the endpoint and any extra headers. —
        public string Url { get; set; }

        public Dictionary<string, string> Headers { get; set; }

        public static NotificationChannelSettings Parse(string json)
        {
            // Null, empty or whitespace text gives an all-default bag, never null.
            if (string.IsNullOrWhiteSpace(json))
            {
                return new NotificationChannelSettings();
            }

            try
            {
                // The literal JSON null deserializes to null, so it also falls back to an empty
                // bag.
                return JsonSerializer.Deserialize<NotificationChannelSettings>(json, JsonOptions) ?? new NotificationChannelSettings();
            }
            catch (JsonException)
            {
                // A malformed row must not break sending.
                return new NotificationChannelSettings();
            }
        }

        public string ToJson() => JsonSerializer.Serialize(this, JsonOptions);

        /// <summary>
        /// Any provider value not listed here throws, so each new provider needs a case in this
        /// switch.
        /// </summary>
        public static NotificationChannelKind KindOf(NotificationProvider provider) => provider switch
        {
            NotificationProvider.Twilio
                or NotificationProvider.Vonage
                or NotificationProvider.AwsSns
                or NotificationProvider.AwsSes => NotificationChannelKind.Sms,
            NotificationProvider.Smtp
                or NotificationProvider.MicrosoftGraph => NotificationChannelKind.Email,
            NotificationProvider.GenericHttp => NotificationChannelKind.HttpRelay,
            _ => throw new ArgumentOutOfRangeException(nameof(provider), provider, null),
        };

        /// <summary>
        /// What is missing before this channel could send or verify at all. Deliberately not a full
        /// validity check — a wrong token fails on first use, where the test button exists precisely
        /// to surface it — only "required settings absent" and "required secret absent".
        /// </summary>
        public IReadOnlyList<string> Problems(NotificationProvider provider, bool hasSecret)
        {
            // Problems are reported in the order of the checks below. An empty list means nothing
            // required is missing.
            var problems = new List<string>();

            // A provider with no case here reports no problems.
            switch (provider)
            {
                case NotificationProvider.Twilio:
                    Need(AccountSid, "AccountSid");
                    // Either sender satisfies the check. Whitespace counts as missing for both.
                    if (string.IsNullOrWhiteSpace(FromNumber) && string.IsNullOrWhiteSpace(MessagingServiceSid))
                    {
                        problems.Add("FromNumber or MessagingServiceSid");
                    }

                    if (!hasSecret)
                    {
                        problems.Add("Secret");
                    }

                    break;
                case NotificationProvider.Vonage:
                    Need(ApiKey, "ApiKey");
                    if (string.IsNullOrWhiteSpace(FromNumber) && string.IsNullOrWhiteSpace(SenderId))
                    {
                        problems.Add("FromNumber or SenderId");
                    }

                    if (!hasSecret)
                    {
                        problems.Add("Secret");
                    }

                    break;
                case NotificationProvider.AwsSns:
                case NotificationProvider.AwsSes:
                    Need(Region, "Region");
                    // The SDK's own credential chain is legitimate (instance role), so only a
                    // half-configured key pair — a key id with no secret — is reported here.
                    if (!string.IsNullOrWhiteSpace(AccessKeyId) && !hasSecret)
                    {
                        problems.Add("Secret");
                    }

                    break;
                case NotificationProvider.Smtp:
                    Need(Host, "Host");
                    Need(FromAddress, "FromAddress");
                    // Without a Username, a missing secret is not reported.
                    if (!string.IsNullOrWhiteSpace(Username) && !hasSecret)
                    {
                        problems.Add("Secret");
                    }

                    break;
                case NotificationProvider.MicrosoftGraph:
                    Need(TenantId, "TenantId");
                    Need(ClientId, "ClientId");
                    // The fallback applies only when SenderUser is null. The problem is named
                    // SenderUser even when FromAddress was the value checked.
                    Need(SenderUser ?? FromAddress, "SenderUser");
                    if (!hasSecret)
                    {
                        problems.Add("Secret");
                    }

                    break;
                case NotificationProvider.GenericHttp:
                    // A null or relative Url fails TryCreate. Absolute URLs with any scheme other
                    // than http or https are also reported.
                    if (!Uri.TryCreate(Url, UriKind.Absolute, out var uri)
                        || uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp)
                    {
                        problems.Add("Url");
                    }

                    break;
            }

            return problems;

            // Whitespace-only values count as missing. The reported name is the one passed in, not
            // taken from the member.
            void Need(string value, string name)
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    problems.Add(name);
                }
            }
        }
    }
}
