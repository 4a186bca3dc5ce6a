/*
 * Serves an HTTP API for managing notifications: one global settings row, channels with their
 * provider settings and secret, the recipients of each channel, test sends and a paged delivery
 * log. Read actions require the SystemSettings_Read policy, and every action that changes data or
 * sends requires SystemSettings_Write. Write actions first check the body with a Validate
 * overload, which returns the first NotificationErrorDto with a code and optional field. If that
 * passes, they change tracked entities and call SaveChangesAsync once. Responses come from the
 * ToDto overloads, which report only whether a channel secret is stored, never the Secret column
 * itself. Deleting a recipient, directly or through its channel, calls
 * NotificationDispatcher.Forget with that recipient's id.
 */
using System.Net.Mail;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services.Notifications;
using ValbeLia.WebServer.DataTransferObjects;
using MimeKitAddress = MimeKit.MailboxAddress;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public partial class NotificationsController : ControllerBase
{
    private AppDbContext _context;
    private NotificationDispatcher _dispatcher;

    /// <summary>
    /// Policy names used by the Authorize attributes: the Read policy guards GetConfiguration and
    /// GetDeliveries, and the Write policy guards everything else.
    /// </summary>
    private const string SettingsRead = "SystemSettings_Read";
    private const string SettingsWrite = "SystemSettings_Write";
    /// <summary>
    /// Upper bound for the pageSize that GetDeliveries clamps.
    /// </summary>
    private const int MaxPageSize = 200;

    public NotificationsController(AppDbContext context, NotificationDispatcher dispatcher)
    {
        _context = context;
        _dispatcher = dispatcher;
    }

    /// <summary>
    /// Requires a plus sign, then a first digit from 1 to 9, then 6 to 14 more digits, so 7 to 15
    /// digits in total. "+15551234567" matches, while "+0123456" and numbers with spaces or dashes
    /// do not. Callers trim the value before matching.
    /// </summary>
    [GeneratedRegex(@"^\+[1-9][0-9]{6,14}$")]
    private static partial Regex E164();

    #region GetConfiguration

    /// <summary>
    /// If no settings row exists yet, a default model is returned without being saved. Channels
    /// come back with their recipients.
    /// </summary>
    [Authorize(Policy = SettingsRead)]
    [HttpGet]
    public async Task<ActionResult<NotificationConfigurationDto>> GetConfiguration(CancellationToken cancellationToken)
    {
        // Takes the row with the lowest Id, the same row SaveSettings updates, so reads and writes
        // agree even if several rows exist.
        NotificationSettingsModel? settings = await _context.NotificationSettings.AsNoTracking()
            .OrderBy(s => s.Id)
            .FirstOrDefaultAsync(cancellationToken);

        settings ??= new NotificationSettingsModel { Id = null };

        // Channels are sorted by Kind and then by Name; each channel's recipients are sorted by
        // name later, in ToDto.
        List<NotificationChannelModel> channels = await _context.NotificationChannel.AsNoTracking()
            .Include(c => c.Recipients)
            .OrderBy(c => c.Kind)
            .ThenBy(c => c.Name)
            .ToListAsync(cancellationToken);

        return new NotificationConfigurationDto
        {
            Settings = ToDto(settings),
            Channels = channels.Select(ToDto).ToList()
        };
    }

    #endregion

    #region SaveSettings

    [Authorize(Policy = SettingsWrite)]
    [HttpPut]
    public async Task<ActionResult<NotificationSettingsDto>> SaveSettings([FromBody] NotificationSettingsDto dto, CancellationToken cancellationToken)
    {
        // All four limits are inclusive ranges. DedupeMinutes may be 0, while the others must be
        // at least 1. For example, RecipientWindowMinutes = 1441 is rejected because 1440 minutes
        // is one day.
        if (dto.RecipientBurst is < 1 or > 1000
            || dto.RecipientWindowMinutes is < 1 or > 1440
            || dto.ChannelMaxPerHour is < 1 or > 10000
            || dto.DedupeMinutes is < 0 or > 1440)
        {
            return BadRequest(new NotificationErrorDto { Code = NotificationErrorCode.InvalidLimits });
        }

        // The URL is trimmed first, so a whitespace-only value becomes empty and clears the stored
        // URL instead of failing validation.
        string? url = dto.AdminPublicUrl?.Trim();

        if (!string.IsNullOrEmpty(url) && !IsHttpUrl(url))
        {
            return BadRequest(new NotificationErrorDto { Code = NotificationErrorCode.InvalidUrl, Field = "AdminPublicUrl" });
        }

        // This query is tracked, unlike the one in GetConfiguration, so the assignments below are
        // written by SaveChangesAsync.
        NotificationSettingsModel? settings = await _context.NotificationSettings
            .OrderBy(s => s.Id)
            .FirstOrDefaultAsync(cancellationToken);

        // On the first save there is no row yet; a new one is added and gets its Id when saved.
        if (settings == null)
        {
            settings = new NotificationSettingsModel { Id = null };
            _context.NotificationSettings.Add(settings);
        }

        settings.RecipientBurst = dto.RecipientBurst;
        settings.RecipientWindowMinutes = dto.RecipientWindowMinutes;
        settings.ChannelMaxPerHour = dto.ChannelMaxPerHour;
        settings.DedupeMinutes = dto.DedupeMinutes;
        settings.SendDigest = dto.SendDigest;
        settings.AdminPublicUrl = string.IsNullOrEmpty(url) ? null : url;

        await _context.SaveChangesAsync(cancellationToken);

        return ToDto(settings);
    }

    #endregion

    #region Channels

    [Authorize(Policy = SettingsWrite)]
    [HttpPost]
    public async Task<ActionResult<NotificationChannelDto>> CreateChannel([FromBody] SaveNotificationChannelDto dto, CancellationToken cancellationToken)
    {
        NotificationErrorDto? validation = Validate(dto);

        if (validation != null)
        {
            return BadRequest(validation);
        }

        // Kind is derived from Provider and is fixed from here on, because UpdateChannel rejects a
        // provider of another kind. An empty secret is stored as null, and the settings are
        // trimmed by Clean before being serialized.
        var channel = new NotificationChannelModel
        {
            Id = null,
            Name = dto.Name.Trim(),
            Provider = dto.Provider,
            Kind = NotificationChannelSettings.KindOf(dto.Provider),
            Enabled = dto.Enabled,
            SettingsJson = Clean(dto.Settings).ToJson(),
            Secret = string.IsNullOrEmpty(dto.Secret) ? null : dto.Secret
        };

        _context.NotificationChannel.Add(channel);
        await _context.SaveChangesAsync(cancellationToken);

        return ToDto(channel);
    }

    [Authorize(Policy = SettingsWrite)]
    [HttpPut("{id:long}")]
    public async Task<ActionResult<NotificationChannelDto>> UpdateChannel(long id, [FromBody] SaveNotificationChannelDto dto, CancellationToken cancellationToken)
    {
        // Recipients are loaded only so that the returned DTO lists them.
        NotificationChannelModel? channel = await _context.NotificationChannel
            .Include(c => c.Recipients)
            .FirstOrDefaultAsync(c => c.Id == id, cancellationToken);

        if (channel == null)
        {
            return NotFound(new NotificationErrorDto { Code = NotificationErrorCode.ChannelNotFound });
        }

        // The existence check runs before validation, so an unknown id gives 404 even when the
        // body is also invalid.
        NotificationErrorDto? validation = Validate(dto);

        if (validation != null)
        {
            return BadRequest(validation);
        }

        // A channel may switch providers only within its own kind, for example from one SMS
        // provider to another.
        if (NotificationChannelSettings.KindOf(dto.Provider) != channel.Kind)
        {
            return BadRequest(new NotificationErrorDto { Code = NotificationErrorCode.ProviderChanged });
        }

        channel.Name = dto.Name.Trim();

        // Secret handling: a null dto.Secret keeps the stored secret, an empty string clears it,
        // and any other value replaces it. The one exception is a provider change sent with a null
        // secret, which clears the old secret here.
        if (channel.Provider != dto.Provider && dto.Secret == null)
        {
            channel.Secret = null; // свой секрет не подходит новому провайдеру
        }

        channel.Provider = dto.Provider;
        channel.Enabled = dto.Enabled;
        channel.SettingsJson = Clean(dto.Settings).ToJson();

        if (dto.Secret != null)
        {
            channel.Secret = dto.Secret.Length == 0 ? null : dto.Secret;
        }

        channel.UpdatedAt = DateTimeOffset.UtcNow;

        await _context.SaveChangesAsync(cancellationToken);

        return ToDto(channel);
    }

    [Authorize(Policy = SettingsWrite)]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteChannel(long id, CancellationToken cancellationToken)
    {
        // Recipients are loaded so that each of their ids can be passed to the dispatcher before
        // the channel is removed.
        NotificationChannelModel? channel = await _context.NotificationChannel
            .Include(c => c.Recipients)
            .FirstOrDefaultAsync(c => c.Id == id, cancellationToken);

        if (channel == null)
        {
            return NotFound(new NotificationErrorDto { Code = NotificationErrorCode.ChannelNotFound });
        }

        // A null Recipients collection is treated as empty. Rows loaded from the database have
        // ids, which the Id!.Value unwrap relies on.
        foreach (NotificationRecipientModel recipient in channel.Recipients ?? [])
        {
            _dispatcher.Forget(recipient.Id!.Value);
        }

        _context.NotificationChannel.Remove(channel);
        await _context.SaveChangesAsync(cancellationToken);

        return NoContent();
    }

    #endregion

    #region Recipients

    [Authorize(Policy = SettingsWrite)]
    [HttpPost]
    public async Task<ActionResult<NotificationRecipientDto>> CreateRecipient([FromBody] SaveNotificationRecipientDto dto, CancellationToken cancellationToken)
    {
        // The channel is read without tracking; it supplies only the Kind used for validation and
        // the Id that links the new recipient.
        NotificationChannelModel? channel = await _context.NotificationChannel.AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == dto.ChannelId, cancellationToken);

        if (channel == null)
        {
            return NotFound(new NotificationErrorDto { Code = NotificationErrorCode.ChannelNotFound });
        }

        NotificationErrorDto? validation = Validate(channel.Kind, dto);

        if (validation != null)
        {
            return BadRequest(validation);
        }

        var recipient = new NotificationRecipientModel
        {
            Id = null,
            Name = dto.Name.Trim(),
            NotificationChannelModelId = channel.Id!.Value
        };

        // Apply sets the address, severity, categories and flags according to the channel kind.
        // Name and channel link are set above.
        Apply(recipient, channel.Kind, dto);

        _context.NotificationRecipient.Add(recipient);
        await _context.SaveChangesAsync(cancellationToken);

        return ToDto(recipient);
    }

    [Authorize(Policy = SettingsWrite)]
    [HttpPut("{id:long}")]
    public async Task<ActionResult<NotificationRecipientDto>> UpdateRecipient(long id, [FromBody] SaveNotificationRecipientDto dto, CancellationToken cancellationToken)
    {
        // The channel is included because its Kind decides how the address is validated and
        // stored. dto.ChannelId is not read here, so a recipient always stays on its channel.
        NotificationRecipientModel? recipient = await _context.NotificationRecipient
            .Include(r => r.Channel)
            .FirstOrDefaultAsync(r => r.Id == id, cancellationToken);

        // A recipient that is missing, or whose channel did not load, both give RecipientNotFound.
        if (recipient?.Channel == null)
        {
            return NotFound(new NotificationErrorDto { Code = NotificationErrorCode.RecipientNotFound });
        }

        NotificationErrorDto? validation = Validate(recipient.Channel.Kind, dto);

        if (validation != null)
        {
            return BadRequest(validation);
        }

        recipient.Name = dto.Name.Trim();
        Apply(recipient, recipient.Channel.Kind, dto);

        await _context.SaveChangesAsync(cancellationToken);

        return ToDto(recipient);
    }

    [Authorize(Policy = SettingsWrite)]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteRecipient(long id, CancellationToken cancellationToken)
    {
        NotificationRecipientModel? recipient = await _context.NotificationRecipient
            .FirstOrDefaultAsync(r => r.Id == id, cancellationToken);

        if (recipient == null)
        {
            return NotFound(new NotificationErrorDto { Code = NotificationErrorCode.RecipientNotFound });
        }

        _context.NotificationRecipient.Remove(recipient);
        await _context.SaveChangesAsync(cancellationToken);

        // Forget runs only after the delete is saved; if SaveChangesAsync throws, it is not
        // reached.
        _dispatcher.Forget(id);

        return NoContent();
    }

    #endregion

    #region Test & deliveries

    /// <summary>
    /// recipientId is optional and is passed straight to the dispatcher. A KeyNotFoundException
    /// from the dispatcher is mapped to a 404 with ChannelNotFound; other exceptions propagate.
    /// </summary>
    [Authorize(Policy = SettingsWrite)]
    [HttpPost("{channelId:long}")]
    public async Task<ActionResult<List<NotificationTestResultDto>>> Test(long channelId, [FromQuery] long? recipientId, CancellationToken cancellationToken)
    {
        try
        {
            List<NotificationTestResult> results = await _dispatcher.SendTestAsync(channelId, recipientId, cancellationToken);

            return results.Select(r => new NotificationTestResultDto
            {
                RecipientId = r.RecipientId,
                Recipient = r.Recipient,
                Success = r.Success,
                Error = r.Error
            }).ToList();
        }
        catch (KeyNotFoundException)
        {
            return NotFound(new NotificationErrorDto { Code = NotificationErrorCode.ChannelNotFound });
        }
    }

    [Authorize(Policy = SettingsRead)]
    [HttpGet]
    public async Task<ActionResult<NotificationDeliveryPageDto>> GetDeliveries(
        [FromQuery] long? channelId,
        [FromQuery] NotificationDeliveryStatus? status,
        [FromQuery] int page = 1,
        [FromQuery] int pageSize = 50,
        CancellationToken cancellationToken = default)
    {
        // Out-of-range paging values are corrected instead of rejected. page=0 becomes 1, and
        // pageSize=500 becomes 200. With page=3 and pageSize=50, rows 101 to 150 are returned.
        page = Math.Max(1, page);
        pageSize = Math.Clamp(pageSize, 1, MaxPageSize);

        IQueryable<NotificationDeliveryModel> query = _context.NotificationDelivery.AsNoTracking();

        if (channelId.HasValue)
        {
            // The filters are added only when a value is given, so requesting without them lists
            // deliveries from every channel and status.
            query = query.Where(d => d.NotificationChannelModelId == channelId);
        }

        if (status.HasValue)
        {
            query = query.Where(d => d.Status == status);
        }

        // Total counts all rows that match the filters before paging, so a client can work out the
        // number of pages.
        int total = await query.CountAsync(cancellationToken);

        // Rows are listed newest first. Id breaks ties between equal timestamps, which keeps the
        // order stable from one page to the next.
        List<NotificationDeliveryModel> items = await query
            .OrderByDescending(d => d.TimestampUnixMs)
            .ThenByDescending(d => d.Id)
            .Skip((page - 1) * pageSize)
            .Take(pageSize)
            .ToListAsync(cancellationToken);

        return new NotificationDeliveryPageDto
        {
            Total = total,
            Items = items.Select(d => new NotificationDeliveryDto
            {
                Id = d.Id.GetValueOrDefault(),
                TimestampUnixMs = d.TimestampUnixMs,
                ChannelId = d.NotificationChannelModelId,
                ChannelName = d.ChannelName,
                Provider = d.Provider,
                Recipient = d.Recipient,
                ConditionId = d.ConditionId,
                Title = d.Title,
                Severity = d.Severity,
                Status = d.Status,
                ProviderMessageId = d.ProviderMessageId,
                Error = d.Error
            }).ToList()
        };
    }

    #endregion

    #region Validation / mapping

    /// <summary>
    /// The checks run in order and the first failure is returned. They run on the raw settings,
    /// before Clean trims them.
    /// </summary>
    private static NotificationErrorDto? Validate(SaveNotificationChannelDto dto)
    {
        if (string.IsNullOrWhiteSpace(dto.Name))
        {
            return new NotificationErrorDto { Code = NotificationErrorCode.NameRequired };
        }

        // Rejects numeric values that are not named members of the enum, which model binding would
        // otherwise accept.
        if (!Enum.IsDefined(dto.Provider))
        {
            return new NotificationErrorDto { Code = NotificationErrorCode.UnknownProvider };
        }

        // Missing settings are checked as empty ones, so a Webhook channel sent without settings
        // fails with InvalidUrl.
        var s = dto.Settings ?? new NotificationChannelSettings();

        if (dto.Provider == NotificationProvider.Webhook && !IsHttpUrl(s.Url))
        {
            return new NotificationErrorDto { Code = NotificationErrorCode.InvalidUrl, Field = nameof(s.Url) };
        }

        // A Twilio sender number may be left blank; if one is given, it must match E.164 after
        // trimming.
        if (!string.IsNullOrWhiteSpace(s.FromNumber) && dto.Provider == NotificationProvider.Twilio
            && !E164().IsMatch(s.FromNumber.Trim()))
        {
            return new NotificationErrorDto { Code = NotificationErrorCode.InvalidPhoneNumber, Field = nameof(s.FromNumber) };
        }

        // The sender address is checked for every provider whenever it is filled in.
        if (!string.IsNullOrWhiteSpace(s.FromAddress) && !IsEmail(s.FromAddress))
        {
            return new NotificationErrorDto { Code = NotificationErrorCode.InvalidEmail, Field = nameof(s.FromAddress) };
        }

        return null;
    }

    /// <summary>
    /// The address is trimmed, and a null address becomes an empty string. That empty value fails
    /// the Sms and Email checks, so those kinds always need a valid address.
    /// </summary>
    private static NotificationErrorDto? Validate(NotificationChannelKind kind, SaveNotificationRecipientDto dto)
    {
        if (string.IsNullOrWhiteSpace(dto.Name))
        {
            return new NotificationErrorDto { Code = NotificationErrorCode.NameRequired };
        }

        string address = dto.Address?.Trim() ?? "";

        return kind switch
        {
            NotificationChannelKind.Sms when !E164().IsMatch(address)
                => new NotificationErrorDto { Code = NotificationErrorCode.InvalidPhoneNumber, Field = nameof(dto.Address) },
            NotificationChannelKind.Email when !IsEmail(address)
                => new NotificationErrorDto { Code = NotificationErrorCode.InvalidEmail, Field = nameof(dto.Address) },
            _ => null // webhook получателя не имеет — его адрес это URL канала
        };
    }

    private static void Apply(NotificationRecipientModel recipient, NotificationChannelKind kind, SaveNotificationRecipientDto dto)
    {
        // For Webhook channels the stored address is always an empty string; for other kinds it is
        // the trimmed value that was validated above.
        recipient.Address = kind == NotificationChannelKind.Webhook ? "" : dto.Address.Trim();
        recipient.MinSeverity = dto.MinSeverity;

        // The Unspecified category is dropped and duplicates are removed. An empty result is stored as
        // null, so null here means no category filter was saved.
        List<ValbeLia.Models.Enums.SystemEventCategory> categories = (dto.Categories ?? [])
            .Where(c => c != ValbeLia.Models.Enums.SystemEventCategory.Unspecified)
            .Distinct()
            .ToList();

        // Enum names are joined with commas in input order, for example two categories give "A,B".
        // ToDto reads them back through NotificationDispatcher.ParseCategories and sorts them.
        recipient.Categories = categories.Count == 0 ? null : string.Join(',', categories);
        recipient.NotifyOnClear = dto.NotifyOnClear;
        recipient.Enabled = dto.Enabled;
    }

    /// <summary>
    /// Changes the given object in place and returns it; a null argument is replaced with an empty
    /// settings object. Each string field becomes either null or trimmed text.
    /// </summary>
    private static NotificationChannelSettings Clean(NotificationChannelSettings? settings)
    {
        settings ??= new NotificationChannelSettings();

        settings.AccountSid = Tidy(settings.AccountSid);
        settings.ApiKeySid = Tidy(settings.ApiKeySid);
        settings.MessagingServiceSid = Tidy(settings.MessagingServiceSid);
        settings.FromNumber = Tidy(settings.FromNumber);
        settings.SenderId = Tidy(settings.SenderId);
        settings.ApiKey = Tidy(settings.ApiKey);
        settings.Region = Tidy(settings.Region);
        settings.AccessKeyId = Tidy(settings.AccessKeyId);
        settings.OriginationIdentity = Tidy(settings.OriginationIdentity);
        settings.ConfigurationSetName = Tidy(settings.ConfigurationSetName);
        settings.Host = Tidy(settings.Host);
        settings.Username = Tidy(settings.Username);
        settings.FromAddress = Tidy(settings.FromAddress);
        settings.FromName = Tidy(settings.FromName);
        settings.TenantId = Tidy(settings.TenantId);
        settings.ClientId = Tidy(settings.ClientId);
        settings.SenderUser = Tidy(settings.SenderUser);
        settings.Url = Tidy(settings.Url);

        // Headers with blank keys are dropped, keys are trimmed, and null values become empty
        // strings. Two keys that differ only by surrounding spaces, such as "X-Key" and " X-Key",
        // make ToDictionary throw.
        settings.Headers = settings.Headers?
            .Where(h => !string.IsNullOrWhiteSpace(h.Key))
            .ToDictionary(h => h.Key.Trim(), h => h.Value ?? "");

        // A dictionary left empty after filtering is stored as null, just like one that was never
        // sent.
        if (settings.Headers?.Count == 0)
        {
            settings.Headers = null;
        }

        return settings;
    }

    /// <summary>
    /// "  abc " becomes "abc", and null, "" or "   " become null.
    /// </summary>
    internal static string? Tidy(string? s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();

    private static bool IsHttpUrl(string url)
        => Uri.TryCreate(url, UriKind.Absolute, out Uri? uri)
           && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp);

    private static bool IsEmail(string address)
        => !string.IsNullOrWhiteSpace(address)
           && MimeKitAddress.TryParse(address.Trim(), out MimeKitAddress? parsed)
           && parsed.Address.Contains('@')
           && parsed.Address == address.Trim(); // без комментариев и display-name

    private static NotificationSettingsDto ToDto(NotificationSettingsModel s) => new()
    {
        RecipientBurst = s.RecipientBurst,
        RecipientWindowMinutes = s.RecipientWindowMinutes,
        ChannelMaxPerHour = s.ChannelMaxPerHour,
        DedupeMinutes = s.DedupeMinutes,
        SendDigest = s.SendDigest,
        AdminPublicUrl = s.AdminPublicUrl
    };

    /// <summary>
    /// The settings are parsed back from the stored JSON. Problems come from that parsed object
    /// together with the provider and whether a secret is stored, while the secret itself is not
    /// copied into the DTO.
    /// </summary>
    private static NotificationChannelDto ToDto(NotificationChannelModel c)
    {
        var settings = NotificationChannelSettings.Parse(c.SettingsJson);
        bool hasSecret = !string.IsNullOrEmpty(c.Secret);

        return new NotificationChannelDto
        {
            Id = c.Id.GetValueOrDefault(),
            Name = c.Name,
            Kind = c.Kind,
            Provider = c.Provider,
            Enabled = c.Enabled,
            Settings = settings,
            HasSecret = hasSecret,
            Problems = settings.Problems(c.Provider, hasSecret).ToList(),
            Recipients = (c.Recipients ?? [])
                .OrderBy(r => r.Name)
                .Select(ToDto)
                .ToList()
        };
    }

    /// <summary>
    /// A recipient that has not been saved has a null Id, which is reported as 0. A null Categories
    /// value gives whatever ParseCategories returns for null, sorted.
    /// </summary>
    private static NotificationRecipientDto ToDto(NotificationRecipientModel r) => new()
    {
        Id = r.Id.GetValueOrDefault(),
        ChannelId = r.NotificationChannelModelId,
        Name = r.Name,
        Address = r.Address,
        MinSeverity = r.MinSeverity,
        Categories = NotificationDispatcher.ParseCategories(r.Categories).OrderBy(c => c).ToList(),
        NotifyOnClear = r.NotifyOnClear,
        Enabled = r.Enabled
    };

    #endregion
}
