namespace ValbeLia.Services.Scheduler;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

// Talks to the other Admin servers that share a scheduled event: sending the mesh, schedule,
// invite, response, invite and change requests, handover, acknowledgement, administrator change
// and cancellation, and reading the name and identity another Admin advertises.
//
// Thin: it does not decide what a peer is allowed to do with what it receives. A copy that did
// not go through is reported back rather than thrown, so the shared schedule can repair it.
public class SchedulerFederationClient
{
    /// <summary>
    /// Every call here uses this named client, so whatever is registered under this name governs
    /// all federation traffic.
    /// </summary>
    public const string HttpClientName = "SchedulerFederation";
    private readonly IHttpClientFactory httpClientFactory;
    private readonly ILogger<SchedulerFederationClient> logger;

    // Reading who another Admin server is takes a second or two through a firewall that ignores
    // the connection rather than refusing it. The address row is worth one quick look; once the
    // timeout passes, an unnamed Admin keeps the address it was known by.
    private static readonly TimeSpan IdentityTimeout = TimeSpan.FromSeconds(3);

    public SchedulerFederationClient(IHttpClientFactory httpClientFactory, ILogger<SchedulerFederationClient> logger)
    {
        this.httpClientFactory = httpClientFactory;
        this.logger = logger;
    }

    public Task<SchedulerFederationCallResult> SendInvite(
        string peerBaseUrl, SchedulerFederationInviteDto invite, CancellationToken cancellationToken = default)
        => Post(peerBaseUrl, "Invite", invite, cancellationToken);

    public Task<SchedulerFederationCallResult> SendResponse(
        string peerBaseUrl, SchedulerFederationResponseDto response, CancellationToken cancellationToken = default)
        => Post(peerBaseUrl, "Respond", response, cancellationToken);

    public Task<SchedulerFederationCallResult> SendMesh(
        string peerBaseUrl, SchedulerFederationMeshDto mesh, CancellationToken cancellationToken = default)
        => Post(peerBaseUrl, "Mesh", mesh, cancellationToken);

    public Task<SchedulerFederationCallResult> SendSchedule(
        string peerBaseUrl, SchedulerFederationScheduleDto schedule, CancellationToken cancellationToken = default)
        => Post(peerBaseUrl, "Schedule", schedule, cancellationToken);

    public Task<SchedulerFederationCallResult> SendAcknowledge(
        string peerBaseUrl, SchedulerFederationAcknowledgeDto acknowledge, CancellationToken cancellationToken = default)
        => Post(peerBaseUrl, "Acknowledge", acknowledge, cancellationToken);

    public Task<SchedulerFederationCallResult> SendRequestInvite(
        string peerBaseUrl, SchedulerFederationRequestInviteDto request, CancellationToken cancellationToken = default)
        => Post(peerBaseUrl, "RequestInvite", request, cancellationToken);

    public Task<SchedulerFederationCallResult> SendRequestChange(
        string peerBaseUrl, SchedulerFederationRequestChangeDto request, CancellationToken cancellationToken = default)
        => Post(peerBaseUrl, "RequestChange", request, cancellationToken);

    public Task<SchedulerFederationCallResult> SendHandover(
        string peerBaseUrl, SchedulerFederationHandoverDto handover, CancellationToken cancellationToken = default)
        => Post(peerBaseUrl, "Handover", handover, cancellationToken);

    public Task<SchedulerFederationCallResult> SendAdministratorChanged(
        string peerBaseUrl, SchedulerFederationAdministratorChangedDto changed,
        CancellationToken cancellationToken = default)
        => Post(peerBaseUrl, "AdministratorChanged", changed, cancellationToken);

    public Task<SchedulerFederationCallResult> SendCancel(
        string peerBaseUrl, SchedulerFederationCancelDto cancel, CancellationToken cancellationToken = default)
        => Post(peerBaseUrl, "Cancel", cancel, cancellationToken);

    // What a server says about itself when another Admin asks who it is.
    public static SchedulerFederationParticipantDto Describe(SchedulerParticipantModel participant) => new()
    {
        Name = participant.Name,
        Abbreviation = participant.Abbreviation,
        BaseUrl = participant.BaseUrl ?? string.Empty,

        // Only the local participant is described by this copy. A peer row is this Admin’s memory
        // of another Admin, so advertising it would let stale memory overwrite that Admin later.
        AdminVersion = participant.IsLocal ? ValbeLia.Versioning.AdminVersion.Current.ToString() : null
    };

    // Adopts a peer's advertised version. Only peer rows obey it: the local row describes this
    // copy. Returns true when the value changed, so callers can save only real news.
    public static bool ApplyAdvertisedVersion(SchedulerParticipantModel participant, string? version)
    {
        // A whitespace-only version counts as none and never clears a held one.
        string clean = version?.Trim() ?? string.Empty;

        // The local row never adopts a version from outside.
        if (participant.IsLocal || clean.Length == 0)
        {
            return false;
        }

        // Capped before comparing, so a repeated over-long version matches what is stored and is
        // not counted as news.
        clean = clean.Length <= 100 ? clean : clean[..100];

        if (participant.AdminVersion == clean)
        {
            return false;
        }

        participant.AdminVersion = clean;

        return true;
    }

    // What to call a peer Admin without an advertised name: the host part of where it lives,
    // such as "127.0.0.1" or "example.com", cut to 20 characters. Never the whole URL:
    // "http://127.0.0.1:5600/sc/schedulerfederation/describe/x" hangs out of a table.
    public static string AbbreviateAddress(string baseUrl)
    {
        // An address it cannot read is used whole rather than not at all.
        string host = Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri? uri) ? uri.Host : baseUrl;

        // Cut to 20 characters, the same limit ApplyAdvertisedName puts on abbreviations.
        return host.Length <= 20 ? host : host[..20];
    }

    // Adopts what a peer advertises as its own name. True when anything changed, so the caller
    // saves and repopulates only when needed.
    public static bool ApplyAdvertisedName(SchedulerParticipantModel participant, SchedulerFederationParticipantDto? advertised)
    {
        string name = advertised?.Name?.Trim() ?? string.Empty;

        // An unnamed advertisement says nothing: keep what is held rather than wiping it.
        if (participant.IsLocal || name.Length == 0)
        {
            return false;
        }

        // Non-null here, because a non-empty name could only have come from an advertisement.
        string abbreviation = advertised!.Abbreviation?.Trim() ?? string.Empty;
        if (abbreviation.Length == 0)
        {
            // A missing abbreviation falls back to the name and is then cut to 20. A 32-character
            // name becomes its first 20 characters.
            abbreviation = name;
        }

        participant.Name = name.Length <= 200 ? name : name[..200];
        participant.Abbreviation = abbreviation.Length <= 20 ? abbreviation : abbreviation[..20];

        // Only a name that came back advertised is one to hold against a different Admin appearing
        // at this address later: what the operator typed is not one.
        participant.NameConfirmedAtUtcMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        // The version rides with the advertisement, on the same valid answer.
        ApplyAdvertisedVersion(participant, advertised.AdminVersion);

        return true;
    }

    /// <summary>
    /// Fetches a participant’s advertised name and keeps it locally, after confirming which
    /// Admin is actually answering at its address now.
    /// </summary>
    /// <returns>True when anything about the row changed and the caller should save it.</returns>
    public async Task<bool> RefreshPeer(SchedulerParticipantModel participant, CancellationToken cancellationToken = default)
    {
        // Local and address-less rows never cause a network read.
        if (participant.IsLocal || string.IsNullOrWhiteSpace(participant.BaseUrl))
        {
            return false;
        }

        // Captured before RecordIdentity overwrites AdminId. The reset below needs two known,
        // different ids, so a first-ever identity read or a failed read never wipes a name.
        string? previousAdminId = participant.AdminId;
        bool identityChanged = await RecordIdentity(participant, cancellationToken);

        // A different Admin now answers at this address than the one that advertised the name.
        // The name belongs to the Admin identity, not to the network address.
        if (previousAdminId is not null && participant.AdminId is not null
            && !string.Equals(previousAdminId, participant.AdminId, StringComparison.Ordinal))
        {
            this.logger.LogInformation(
                "Scheduler: a different Admin now answers at {BaseUrl}; forgetting the name {Name}",
                participant.BaseUrl, participant.Name);

            // BaseUrl is known non-blank from the guard above. Name and abbreviation revert to the
            // address until the new Admin advertises.
            participant.Name = participant.BaseUrl;
            participant.Abbreviation = AbbreviateAddress(participant.BaseUrl);
            // Cleared so that only a name advertised by the new identity counts as confirmed.
            participant.NameConfirmedAtUtcMs = null;
        }

        // Fetched after any reset, so a new Admin's advertised name can replace the address-name
        // in this same refresh. If the read fails, the row keeps the address as its name.
        SchedulerFederationParticipantDto? advertised = await FetchDescription(participant.BaseUrl, cancellationToken);
        bool nameChanged = ApplyAdvertisedName(participant, advertised);

        return nameChanged || identityChanged;
    }

    // What a peer advertises about itself. Null when it cannot be read.
    private async Task<SchedulerFederationParticipantDto?> FetchDescription(string baseUrl, CancellationToken cancellationToken)
    {
        string url = baseUrl.TrimEnd('/') + "/api/SchedulerFederation/Describe";

        try
        {
            using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // Each read gets its own three seconds, so one RefreshPeer can wait about six seconds
            // across its two reads.
            timeout.CancelAfter(IdentityTimeout);

            HttpClient client = this.httpClientFactory.CreateClient(HttpClientName);
            using HttpResponseMessage response = await client.GetAsync(url, timeout.Token);

            if (!response.IsSuccessStatusCode)
            {
                this.logger.LogInformation("Scheduler: {Url} did not describe its participant ({Status})", url, (int)response.StatusCode);

                return null;
            }

            // A JSON body of null yields null, which ApplyAdvertisedName treats as an unnamed
            // advertisement.
            return await response.Content.ReadFromJsonAsync<SchedulerFederationParticipantDto>(timeout.Token);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException
            or System.Text.Json.JsonException or NotSupportedException)
        {
            // Only the caller's own cancellation is rethrown. When the local three-second timeout
            // fires, the TaskCanceledException is logged and reported as null instead.
            if (cancellationToken.IsCancellationRequested)
            {
                throw;
            }

            this.logger.LogInformation("Scheduler: could not read the participant at {Url}: {Error}", url, Explain(ex));

            return null;
        }
    }

    /// <summary>
    /// Confirms which Admin identity currently answers at a participant address.
    /// Names are advertised data; identity is what lets a federation peer notice that the
    /// address was reused by another Admin.
    /// </summary>
    public async Task<bool> RecordIdentity(SchedulerParticipantModel participant, CancellationToken cancellationToken = default)
    {
        if (participant.IsLocal || string.IsNullOrWhiteSpace(participant.BaseUrl))
        {
            return false;
        }

        string url = participant.BaseUrl.TrimEnd('/') + "/api/AdminIdentity/GetPublic";

        try
        {
            using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            timeout.CancelAfter(IdentityTimeout);

            HttpClient client = this.httpClientFactory.CreateClient(HttpClientName);
            using HttpResponseMessage response = await client.GetAsync(url, timeout.Token);

            if (!response.IsSuccessStatusCode)
            {
                this.logger.LogInformation("Scheduler: {Url} did not give its Admin identity ({Status})",
                    url, (int)response.StatusCode);

                return false;
            }

            PublicAdminIdentityDto? identity = await response.Content.ReadFromJsonAsync<PublicAdminIdentityDto>(timeout.Token);
            // A blank id changes nothing, and the previous AdminId stays held.
            if (identity == null || string.IsNullOrWhiteSpace(identity.Id))
            {
                return false;
            }

            // Trimmed so the ordinal comparison in RefreshPeer is not tripped by stray whitespace.
            participant.AdminId = identity.Id.Trim();
            ApplyAdvertisedVersion(participant, identity.Version);
            // Takes the first fingerprint that is non-empty after normalizing. A missing list, or
            // one that is all blank, stores null over any held value.
            participant.CaFingerprint = identity.CaFingerprints?
                .Select(AdminIdentityService.NormalizeFingerprint)
                .FirstOrDefault(f => f.Length > 0);

            // True on every readable identity, even when nothing differs from what was held.
            return true;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException
            or System.Text.Json.JsonException or NotSupportedException)
        {
            // As in FetchDescription, the caller's cancellation propagates, while the identity
            // timeout only yields false.
            if (cancellationToken.IsCancellationRequested)
            {
                throw;
            }

            this.logger.LogInformation("Scheduler: could not read the Admin identity at {Url}: {Error}", url, Explain(ex));

            return false;
        }
    }

    private async Task<SchedulerFederationCallResult> Post<T>(
        string peerBaseUrl, string action, T body, CancellationToken cancellationToken)
    {
        // A blank address is refused without any request being made.
        if (string.IsNullOrWhiteSpace(peerBaseUrl))
        {
            return SchedulerFederationCallResult.Refused("the peer participant has no base URL");
        }

        string url = peerBaseUrl.TrimEnd('/') + "/api/SchedulerFederation/" + action;

        try
        {
            HttpClient client = this.httpClientFactory.CreateClient(HttpClientName);
            // IdentityTimeout does not apply here. Only the named client's configuration and the
            // caller's token bound this call.
            HttpResponseMessage response = await client.PostAsJsonAsync(url, body, cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                // The detail is computed before it is used, so it can be both logged and handed back.
                string detail = await SafeReadBody(response, cancellationToken);

                this.logger.LogWarning("Scheduler federation {Action} to {Url} refused: {Status} {Detail}",
                    action, url, (int)response.StatusCode, detail);

                return SchedulerFederationCallResult.Refused($"{(int)response.StatusCode}: {detail}");
            }

            SchedulerFederationAckDto? ack = await response.Content.ReadFromJsonAsync<SchedulerFederationAckDto>(cancellationToken);

            // Checked before TooLate and the pending flags, so an explicit decline wins over
            // anything else the ack carries.
            if (ack is not null && !ack.Accepted)
            {
                // The refusal names who administers the event now, so the caller can say so
                // instead of the generic "the peer declined".
                return new SchedulerFederationCallResult
                {
                    Success = false,
                    Message = ack.Message ?? "the peer declined",
                    CurrentAdministrator = ack.CurrentAdministrator
                };
            }

            // The peer was reached and answered in protocol but refused because the event had already
            // started. Distinct from a refusal: the peer is behaving correctly, the event had been overtaken.
            if (ack is not null && ack.TooLate)
            {
                return SchedulerFederationCallResult.AnsweredTooLate(ack.Message ?? "the event had already started");
            }

            // Answered and accepted, but parked pending the peer's approval. A request is not an apply:
            // reporting it as a success would let the caller mark its side done when nothing has changed.
            // Two different waits, so a caller says which one it is.
            if (ack is not null && (ack.PendingApproval || ack.NotAdmitted))
            {
                // When both flags are set, NotAdmitted wins and PendingApproval is reported false.
                return new SchedulerFederationCallResult
                {
                    Success = true,
                    PendingApproval = ack.PendingApproval && !ack.NotAdmitted,
                    NotAdmitted = ack.NotAdmitted,
                    Message = ack.Message ?? string.Empty
                };
            }

            // A body that deserializes to null counts as a plain success with no message.
            return SchedulerFederationCallResult.Ok(ack?.Message);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            // Down, unreachable or timed out is normal: the event already exists here and the
            // schedule re-sends it.
            string cause = Explain(ex);
            this.logger.LogInformation(
                "Scheduler federation {Action} to {Url} did not reach the peer: {Error}", action, url, cause);

            return SchedulerFederationCallResult.NotReached(cause);
        }
    }

    // Follow the exception chain so the log names the real cause rather than the wrapper:
    // HttpRequestException's own message is a bare "Connection refused" with the actual reason
    // (SocketException: 111, no route, certificate trust failure, ...) two levels down. Without
    // this, every failure looks identical and there is nothing to tell them apart with.
    private static string Explain(Exception ex)
    {
        List<string> parts = new();

        for (Exception? current = ex; current != null; current = current.InnerException)
        {
            string message = current.Message.Trim();

            // Empty messages are skipped, and a message repeated exactly down the chain appears
            // once. A wrapper and an inner that both say "Connection refused" log it a single
            // time.
            if (message.Length > 0 && !parts.Contains(message))
            {
                parts.Add(message);
            }
        }

        // Empty when every message in the chain is blank.
        return string.Join(": ", parts);
    }

    // The peer's error page can be large; a logged summary is enough to tell what failed.
    private static async Task<string> SafeReadBody(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        string body;

        try
        {
            body = await response.Content.ReadAsStringAsync(cancellationToken);
        }
        catch (Exception)
        {
            // Reading is only for the log; the HTTP status already identifies the refusal.
            return response.ReasonPhrase ?? string.Empty;
        }

        // "a plain HTTP request was sent to HTTPS port" means the address configured is http://
        // but the peer needs https://, not a refused share.
        if (body.Contains("plain HTTP request was sent to HTTPS port", StringComparison.OrdinalIgnoreCase))
        {
            return "this peer speaks HTTPS on that port - give its base URL an https:// scheme";
        }

        string cleaned = LooksLikeHtml(body)
            ? SummarizeHtml(body, response)
            : body.Trim();

        // Cut to 300 characters after summarizing, so the log and the returned result stay one
        // short line.
        return cleaned.Length <= 300 ? cleaned : cleaned[..300];
    }

    /// <summary>
    /// Leading whitespace is ignored. Any body opening with '&lt;' goes through SummarizeHtml,
    /// including XML.
    /// </summary>
    private static bool LooksLikeHtml(string body) => body.TrimStart().StartsWith('<');

    // Turns an HTML error page into its one useful line: the <title> (usually the real reason -
    // "404 - File or directory not found."), or the status text as a fallback.
    private static string SummarizeHtml(string body, HttpResponseMessage response)
    {
        int start = body.IndexOf("<title>", StringComparison.OrdinalIgnoreCase);
        if (start >= 0)
        {
            // The search starts at the opening tag, so a stray closing tag earlier in the page is
            // not matched.
            int end = body.IndexOf("</title>", start, StringComparison.OrdinalIgnoreCase);
            if (end > start)
            {
                // The slice excludes both tags: "<title> 404 </title>" yields "404".
                string title = body[(start + "<title>".Length)..end].Trim();

                if (title.Length > 0)
                {
                    return title;
                }
            }
        }

        return response.ReasonPhrase ?? "the peer returned an HTML error page";
    }
}
