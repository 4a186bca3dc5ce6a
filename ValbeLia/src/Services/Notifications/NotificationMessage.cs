using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services.Notifications;

/// <summary>
/// One alert, in the delivery-neutral shape the dispatcher renders per provider.
///
/// Built either from a real <see cref="SystemEventDto"/> as it is raised, or
/// synthesised for a test or a batched digest, which is why the envelope fields
/// are optional rather than derived from an event.
/// </summary>
public sealed record NotificationMessage
{
    /// <summary>
    /// One SMS segment in the GSM 7-bit alphabet; SmsText keeps the whole text, clock included,
    /// within this.
    /// </summary>
    public const int SmsMaxLength = 160;

    /// <summary>Where it happened, as an operator would name it: "Instance 3" or its configured name.</summary>
    public required string Source { get; init; }

    /// <summary>Drives the severity tag and the colour of the HTML part.</summary>
    public required SystemEventSeverity Severity { get; init; }

    /// <summary>Shown among the facts and in the webhook body.</summary>
    public required SystemEventCategory Category { get; init; }

    /// <summary>Whether the condition was raised or cleared; a clear gets its own tag and colour.</summary>
    public required SystemEventKind Kind { get; init; }

    /// <summary>The subject line.</summary>
    public required string Title { get; init; }

    /// <summary>The body; the subject alone when this is empty.</summary>
    public string? Detail { get; init; }

    /// <summary>Names the condition a raise or a clear refers to, and keys the dedup window; null when none.</summary>
    public string? ConditionId { get; init; }

    /// <summary>The <c>system_event</c> row this came from; null for synthetics.</summary>
    public long? EventId { get; init; }

    /// <summary>The instance that raised it, for the dedup key and the link.</summary>
    public long SourceId { get; init; }

    /// <summary>When it happened, for the message body; a past event is attributed truthfully.</summary>
    public required DateTimeOffset Timestamp { get; init; }

    /// <summary>The page in the Admin client; null when the host has no reliable public URL.</summary>
    public string? Link { get; init; }

    /// <summary>
    /// True for a message the service made rather than observed: a test send or a
    /// drop digest. Lets a receiver or a test tell the two apart without guessing.
    /// </summary>
    public bool IsSynthetic { get; init; }


    /// <summary>The webhook body. Snake_case, as this service's own wire format is.</summary>
    /// <remarks>
    /// <see cref="JsonStringEnumConverter"/> writes enum values as snake_case words
    /// rather than numbers, because a receiver compares against the words.
    /// </remarks>
    private static readonly JsonSerializerOptions WebhookJson = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.SnakeCaseLower) },
    };

    /// <summary>Builds the message for an event as it is raised.</summary>
    public static NotificationMessage FromEvent(SystemEventDto e, string? adminPublicUrl) => new()
    {
        Source = string.IsNullOrWhiteSpace(e.QuameniaInstanceName)
            ? $"Instance {e.QuameniaInstanceId}"
            : e.QuameniaInstanceName,
        SourceId = e.QuameniaInstanceId,
        Severity = e.Severity,
        Category = e.Category,
        Kind = e.Kind,
        Title = e.Title,
        Detail = e.Detail,
        ConditionId = e.ConditionId,
        EventId = e.Id,
        Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(
            e.TimestampUnixMs > 0 ? e.TimestampUnixMs : DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()),
        Link = LinkFor(adminPublicUrl, e.QuameniaInstanceId),
    };


    /// <summary>Says the channel is wired up; synthetic so a real rule cannot be mistaken for it.</summary>
    public static NotificationMessage Test(string? adminPublicUrl, DateTimeOffset now) => new()
    {
        Source = "Admin",
        Severity = SystemEventSeverity.Info,
        Category = SystemEventCategory.System,
        Title = "Test notification from BradaVik",
        Detail = "If you can read this, this channel is set up correctly.",
        Kind = SystemEventKind.Event,
        Timestamp = now,
        Link = LinkFor(adminPublicUrl, null),
        IsSynthetic = true,
    };

    /// <summary>
    /// "3 more alerts were suppressed", so a burst leaves a trace rather than silence.
    /// Carries the highest severity among the alerts that were held back.
    /// </summary>
    public static NotificationMessage Digest(int suppressed, SystemEventSeverity highest, string? adminPublicUrl, DateTimeOffset now) => new()
    {
        Source = "Admin",
        Severity = highest,
        Category = SystemEventCategory.System,
        Title = suppressed == 1
            ? "1 further alert was not sent"
            : $"{suppressed} further alerts were not sent",
        Detail = "Alerts were held back by the notification rate limit. See the Events page in Admin.",
        Kind = SystemEventKind.Event,
        Timestamp = now,
        Link = LinkFor(adminPublicUrl, null),
        IsSynthetic = true,
    };

    /// <summary>
    /// The page an operator lands on, filtered to the instance that raised it; or
    /// null when the host offers no reliable public URL to point at.
    /// </summary>
    private static string? LinkFor(string? adminPublicUrl, long? sourceId)
    {
        // A blank or relative URL gives no link at all, rather than a link that resolves against
        // nothing.
        if (string.IsNullOrWhiteSpace(adminPublicUrl) || !Uri.TryCreate(adminPublicUrl.Trim(), UriKind.Absolute, out var baseUri))
        {
            return null;
        }

        var path = sourceId is { } id ? $"events/system?instance={id}" : "events/system";
        return new Uri(baseUri, path).ToString();
    }

    /// <summary>
    /// The severity word an SMS or a subject line leads with. A clear gets its own
    /// word rather than repeating the severity.
    /// </summary>
    public string Tag => Kind == SystemEventKind.Cleared
        ? "CLEARED"
        : Severity switch
        {
            SystemEventSeverity.Warning => "WARNING",
            SystemEventSeverity.Alarm => "ALARM",
            _ => "INFO",
        };

    /// <summary>
    /// Shared by the text and HTML parts of an email so both list the same facts in the same order.
    /// The condition row is left out when there is none.
    /// </summary>
    private IEnumerable<(string Name, string Value)> Facts()
    {
        yield return ("Source", Source);
        yield return ("Severity", Severity.ToString());
        yield return ("Category", Category.ToString());
        yield return ("Event", Kind.ToString());
        // Always UTC with an invariant format, so the time reads the same whatever the host's
        // culture or zone.
        yield return ("Time", Timestamp.UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss 'UTC'", CultureInfo.InvariantCulture));
        if (!string.IsNullOrEmpty(ConditionId))
        {
            yield return ("Condition", ConditionId!);
        }
    }

    /// <summary>
    /// Folds line breaks and maps typographic dashes, quotes, the ellipsis and the
    /// no-break space to plain characters, so a short message is not pushed out of
    /// the GSM alphabet by a device name or a pasted text.
    /// </summary>
    internal static string ToGsm(string s)
    {
        // Mapping is one character for one, so the length is known in advance; '…' becomes a
        // single '.', not three.
        var sb = new StringBuilder(s.Length);
        // Line breaks are folded first, so a multi-line detail cannot split an SMS into extra
        // lines.
        foreach (var ch in ToSingleLine(s))
        {
            sb.Append(ch switch
            {
                '–' or '—' or '−' => '-',
                '‘' or '’' or '‛' => '\'',
                '“' or '”' => '"',
                '…' => '.',
                '\u00A0' => ' ',
                _ => ch,
            });
        }
        return sb.ToString();
    }

    /// <summary>
    /// "[ALARM] Quamenia Garage: Black out - mains lost 07:42Z". The clock at the end
    /// is kept when the rest is cut short to fit one message.
    /// </summary>
    public string SmsText()
    {
        // Minutes only and marked Z, to keep the tail short; the date is left out of an SMS.
        var clock = Timestamp.UtcDateTime.ToString("HH:mm'Z'", CultureInfo.InvariantCulture);
        var head = $"[{Tag}] Quamenia {Source}: {Title}";
        var tail = $" {clock}";
        var body = string.IsNullOrWhiteSpace(Detail) ? head : head + " - " + Detail;
        // Mapped before measuring, so the length checked is the length sent.
        body = ToGsm(body);

        // Example: a 200-character body with the 7-character tail " 07:42Z" is cut to 150
        // characters, trimmed, then "..." added, for at most 160 in all.
        if (body.Length + tail.Length > SmsMaxLength)
        {
            // Math.Max keeps the slice bound from going negative; with today's tail it is always
            // positive.
            body = body[..Math.Max(0, SmsMaxLength - tail.Length - 3)].TrimEnd() + "...";
        }

        return body + tail;
    }

    // A real operator name or device title can carry a newline, and a subject line
    // with one is folded by mail clients into something nobody asked for.
    private static string ToSingleLine(string s) => s.Replace('\r', ' ').Replace('\n', ' ');

    /// <summary>
    /// Only the subject is folded; the text and HTML bodies keep their line breaks.
    /// </summary>
    public string EmailSubject() => ToSingleLine($"[Quamenia {Tag}] {Source}: {Title}");

    public string EmailText()
    {
        var sb = new StringBuilder();
        sb.AppendLine(Title);
        if (!string.IsNullOrWhiteSpace(Detail))
        {
            sb.AppendLine().AppendLine(Detail);
        }

        sb.AppendLine();
        foreach (var (name, value) in Facts())
        {
            sb.AppendLine($"{name}: {value}");
        }

        if (Link is not null)
        {
            sb.AppendLine().AppendLine(Link);
        }

        return sb.ToString();
    }

    /// <summary>
    /// An HTML alternative with the same facts as the text part, so nothing the HTML
    /// version says is missing from the one a client shows instead.
    /// </summary>
    public string EmailHtml()
    {
        // A clear is green whatever its severity, matching Tag, which also ranks Kind above
        // Severity.
        var color = Kind == SystemEventKind.Cleared
            ? "#1a7f37"
            : Severity switch
            {
                SystemEventSeverity.Warning => "#b26a00",
                SystemEventSeverity.Alarm => "#c62828",
                _ => "#1f5fbf",
            };

        var sb = new StringBuilder();
        sb.Append("<div style=\"font-family:Segoe UI,Helvetica,Arial,sans-serif;font-size:14px;color:#1b1f24\">");
        // Every value put into the markup goes through Enc, including the tag and the fact names,
        // so names and details from devices cannot inject markup.
        sb.Append($"<p style=\"margin:0 0 4px;font-weight:600;color:{color}\">{Enc(Tag)}</p>");
        sb.Append($"<h2 style=\"margin:0 0 12px;font-size:18px\">{Enc(Title)}</h2>");
        if (!string.IsNullOrWhiteSpace(Detail))
        {
            sb.Append($"<p style=\"margin:0 0 12px\">{Enc(Detail)}</p>");
        }

        sb.Append("<table style=\"border-collapse:collapse\">");
        foreach (var (name, value) in Facts())
        {
            sb.Append($"<tr><td style=\"padding:2px 12px 2px 0;color:#57606a\">{Enc(name)}</td><td style=\"padding:2px 0\">{Enc(value)}</td></tr>");
        }

        sb.Append("</table>");
        if (Link is not null)
        {
            // The link is encoded too, since it lands inside an attribute value.
            sb.Append($"<p style=\"margin:16px 0 0\"><a href=\"{Enc(Link)}\">Open in BradaVik</a></p>");
        }

        sb.Append("</div>");
        return sb.ToString();
    }

    /// <summary>
    /// Null-tolerant so a caller can pass an optional field without checking it first.
    /// </summary>
    internal static string Enc(string s) => System.Net.WebUtility.HtmlEncode(s ?? "");

    /// <summary>
    /// "quamenia.system_event" for a real event, "quamenia.notification" for a test or a
    /// digest, so a receiver can treat a synthetic message as a notification rather
    /// than as the alert it is describing.
    /// </summary>
    public string WebhookJsonBody()
    {
        // Real events and synthetic messages carry the same fields; only the schema tells them
        // apart. Null fields such as event_id on a synthetic are left out by WebhookJson.
        var schema = IsSynthetic ? "quamenia.notification" : "quamenia.system_event";
        return JsonSerializer.Serialize(
            new
            {
                schema,
                event_id = EventId,
                kind = Kind,
                severity = Severity,
                category = Category,
                source = Source,
                source_id = SourceId,
                condition_id = ConditionId,
                title = Title,
                detail = Detail,
                timestamp = Timestamp.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture),
                url = Link,
            },
            WebhookJson);
    }
}
