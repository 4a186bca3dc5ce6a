/*
 * Turns an admin's remote mic kill form into a gRPC RemoteMicKillRequest, checking the chosen
 * scope, party line and user against the database and returning either a resolved target or a
 * user-facing error message. Further helpers shape a core's reply into the web result, translate a
 * core's gRPC failure status into an HTTP response, and write the audit event. AuditAsync takes
 * the target that BuildAsync returns and a result shaped by ToDto, and uses the target's
 * Description to name what was killed.
 */
using Grpc.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;
using SystemEventSeverity = ValbeLia.Models.Enums.SystemEventSeverity;
using SystemEventCategory = ValbeLia.Models.Enums.SystemEventCategory;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Claims;

namespace ValbeLia.Services.PanelUsers;

/// <summary>
/// A remote mic kill, resolved down to what a core needs: the request itself, the party line's
/// audio network configuration id when a line was chosen, and a description for the audit.
/// </summary>
public sealed record RemoteMicKillTarget(
    RemoteMicKillRequest Request,
    long? LineJunctionId,
    string Description);

/// <summary>
/// Holds no state; every member is static and works only on its arguments, the database context or
/// the request services.
/// </summary>
public static class RemoteMicKillCommand
{
    /// <summary>
    /// The admin's web login, or "Admin" when there is none. Sent as the request's <c>by_name</c> so
    /// the audit line reads "Admin: &lt;login&gt;".
    /// </summary>
    public static string OperatorName(ClaimsPrincipal? user) =>
        !string.IsNullOrWhiteSpace(user?.Identity?.Name) ? user!.Identity!.Name! : "Admin";

    /// <summary>
    /// For example, "ops" becomes "Admin: ops".
    /// </summary>
    public static string ByName(string operatorName) => "Admin: " + operatorName;

    /// <summary>
    /// The tuple always carries exactly one of a target or an error message. The first failing
    /// check returns at once, so later lookups never run.
    /// </summary>
    public static async Task<(RemoteMicKillTarget? Target, string? Error)> BuildAsync(
        AppDbContext context,
        RemoteMicKillRequestDto? dto,
        string operatorName,
        CancellationToken ct = default)
    {
        if (dto == null) return (null, "Invalid request");
        // Rejects numeric scope values outside the enum. Without this, the default arms of both
        // switches below would treat any unknown value as UserOnPartyLine.
        if (!Enum.IsDefined(dto.Scope)) return (null, "Choose what to mic kill");

        // UserOnPartyLine sets both flags, so it passes through the line check and the user check.
        bool needsLine = dto.Scope is RemoteMicKillScope.PartyLine or RemoteMicKillScope.UserOnPartyLine;
        bool needsUser = dto.Scope is RemoteMicKillScope.User or RemoteMicKillScope.UserOnPartyLine;

        var request = new RemoteMicKillRequest
        {
            Scope = dto.Scope switch
            {
                RemoteMicKillScope.All => RmkScopeKind.All,
                RemoteMicKillScope.PartyLine => RmkScopeKind.PartyLine,
                RemoteMicKillScope.User => RmkScopeKind.User,
                _ => RmkScopeKind.UserOnPartyLine
            },
            ByName = ByName(operatorName),
            LocalOnly = false
        };

        // Both stay null for the All and User scopes, which neither use nor need them.
        long? lineJunctionId = null;
        string? lineLabel = null;
        if (needsLine)
        {
            // A line-based scope with no party line id fails here, before any query runs.
            if (dto.PartyLineId is not { } partyLineId) return (null, "Choose the party line");
            // An id that fails this check gets the same "not found" message as an id with no
            // matching row.
            if (!PartyLineScope.IdFitsCores(partyLineId))
                return (null, $"Party line {partyLineId} not found");

            // Reads only the label and the audio network configuration id, without tracking,
            // because nothing here is saved.
            var line = await context.PartyLine.AsNoTracking()
                .Where(pl => pl.Id == partyLineId)
                .Select(pl => new { pl.Label, pl.AtherInstanceAudioNetworkConfigurationModelId })
                .FirstOrDefaultAsync(ct);
            if (line == null) return (null, $"Party line {partyLineId} not found");
            // The request gets the id only after the row is found, so an unknown line never
            // reaches the request.
            request.PartyLineId = (uint)partyLineId;
            lineJunctionId = line.AtherInstanceAudioNetworkConfigurationModelId;
            lineLabel = line.Label;
        }

        string? userLabel = null;
        if (needsUser)
        {
            string? username;
            // A panel user id takes precedence over a typed username. If the id matches no user,
            // the call fails even when a username was also supplied.
            if (dto.PanelUserId is { } userId)
            {
                username = await context.PanelUser.AsNoTracking()
                    .Where(u => u.Id == userId)
                    .Select(u => u.Username)
                    .FirstOrDefaultAsync(ct);
                if (username == null) return (null, "That user doesn't exist");
            }
            else if (!string.IsNullOrWhiteSpace(dto.Username))
            {
                // A typed username is only trimmed and is not looked up in the database.
                username = dto.Username.Trim();
            }
            else return (null, "Choose the user");
            // The request's user field carries the username, not the numeric panel user id.
            request.WebUserId = username;
            userLabel = username;
        }

        // For example, a User scope with user "op1" gives "op1 on all party lines".
        // UserOnPartyLine with line "Stage" gives "op1 on Stage".
        string description = dto.Scope switch
        {
            RemoteMicKillScope.All => "everyone",
            RemoteMicKillScope.PartyLine => $"everyone on {lineLabel}",
            RemoteMicKillScope.User => $"{userLabel} on all party lines",
            _ => $"{userLabel} on {lineLabel}"
        };
        return (new RemoteMicKillTarget(request, lineJunctionId, description), null);
    }

    /// <summary>
    /// Shapes the core's answer into the wire result, marking who handled it.
    /// </summary>
    public static RemoteMicKillResultDto ToDto(RemoteMicKillResponse response, string handledBy) => new()
    {
        KilledUsers = (int)Math.Min(response.KilledUsers, int.MaxValue),
        KilledKeys = (int)Math.Min(response.KilledKeys, int.MaxValue),
        UnreachableCores = response.UnreachableCores.ToList(),
        HandledBy = handledBy
    };

    /// <summary>True for the statuses meaning the core couldn't be reached.</summary>
    public static bool IsUnreachable(RpcException ex) =>
        ex.StatusCode is StatusCode.DeadlineExceeded or StatusCode.Unavailable;

    /// <summary>Maps a core's failure statuses to HTTP responses.</summary>
    public static ObjectResult RpcError(RpcException ex, string coreName) => ex.StatusCode switch
    {
        StatusCode.Unimplemented => new ConflictObjectResult(
            $"{coreName} doesn't support remote mic kill yet. Update the core to use it."),
        StatusCode.PermissionDenied => new ObjectResult(
            $"{coreName} refused Admin's key for remote mic kill.") { StatusCode = 403 },
        StatusCode.Unauthenticated => new ObjectResult(
            $"{coreName} refused Admin's credentials.") { StatusCode = 403 },
        StatusCode.InvalidArgument or StatusCode.NotFound => new BadRequestObjectResult(
            string.IsNullOrWhiteSpace(ex.Status.Detail) ? $"{coreName} refused the request." : ex.Status.Detail),
        StatusCode.DeadlineExceeded => new ObjectResult(
            $"{coreName} didn't answer in time.") { StatusCode = 504 },
        StatusCode.Unavailable => new ObjectResult(
            $"{coreName} is not reachable.") { StatusCode = 503 },
        _ => new ObjectResult($"{coreName} returned an error ({ex.StatusCode}: {ex.Status.Detail}).") { StatusCode = 502 }
    };

    /// <summary>
    /// Records the mic kill as an admin event, with the killed counts the core reports and any
    /// unreachable cores.
    /// </summary>
    public static async Task AuditAsync(
        HttpContext? http,
        string operatorName,
        string coreName,
        RemoteMicKillTarget target,
        RemoteMicKillResultDto result,
        CancellationToken ct = default)
    {
        // With no HttpContext, or no SystemEventMonitor registered, the audit is skipped silently
        // and nothing is thrown.
        if (http?.RequestServices?.GetService<SystemEventMonitor>() is not { } monitor) return;

        // For example, cores "B" and "C" give "; unreachable: B, C". An empty list adds nothing.
        string unreachable = result.UnreachableCores.Count == 0
            ? ""
            : $"; unreachable: {string.Join(", ", result.UnreachableCores)}";
        // The event always has Warning severity. A typical detail line reads "By ops: 3 user(s), 5
        // key(s)".
        await monitor.RecordAdminEvent(
            SystemEventSeverity.Warning,
            SystemEventCategory.Intermesh,
            $"Remote mic kill of {target.Description} via {coreName}",
            $"By {operatorName}: {result.KilledUsers} user(s), {result.KilledKeys} key(s){unreachable}",
            ct);
    }
}
