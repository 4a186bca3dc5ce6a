/*
 * Exposes maintenance actions on a connected audio core over HTTP: a two-step reset to defaults, a
 * public IP lookup, source-route listing, planning, applying and removal, and download and upload
 * of the core's data folder. Most actions pass a lambda to WithCore. WithCore calls Connected to
 * check that the instance row exists, the client is alive and the core advertises the RPC, then
 * runs the gRPC call and turns an RpcException into an HTTP status through RpcProblem. The two
 * data folder actions call Connected themselves because they stream bytes rather than return one
 * DTO. Proto responses become DTOs, with blank strings turned into null.
 */
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// With the action token, each action is reached as api/CoreMaintenance/{ActionName}/{id}, e.g.
/// api/CoreMaintenance/GetPublicIp/7.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
[RequiresOperableCore]
public class CoreMaintenanceController : ControllerBase
{
    /// <summary>
    /// Used for the instance existence check, the file name on download and storing a fetched
    /// public IP.
    /// </summary>
    private AppDbContext _context;
    /// <summary>
    /// Supplies the live gRPC client per instance id; Connected rejects a missing or dead one.
    /// </summary>
    private AtherInstanceManager _atherInstanceManager;
    /// <summary>
    /// Per-instance record of which RPCs the core reports; Connected only trusts it when reflection
    /// was available.
    /// </summary>
    private readonly Compatibility.CoreCapabilityRegistry _coreCapabilities;
    private readonly ILogger<CoreMaintenanceController> _logger;

    public CoreMaintenanceController(AppDbContext context, AtherInstanceManager atherInstanceManager,
        Compatibility.CoreCapabilityRegistry coreCapabilities, ILogger<CoreMaintenanceController> logger)
    {
        _context = context;
        _atherInstanceManager = atherInstanceManager;
        _coreCapabilities = coreCapabilities;
        _logger = logger;
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public Task<ActionResult<RequestResetToDefaultResultDto>> RequestResetToDefault(long id,
        [FromBody] RequestResetToDefaultDto dto, CancellationToken cancellationToken)
    {
        // The string is the core's RPC name, so it must match what Connected checks against the
        // capabilities and what RpcProblem logs. This first step only asks the core for a token
        // and its expiry; nothing is reset until ConfirmResetToDefault sends that token back.
        return WithCore(id, "RequestResetToDefault", async client =>
        {
            // A missing reason is sent as an empty string, since protobuf string fields cannot
            // hold null.
            var response = await client.RequestResetToDefault(dto.Reason?.Trim() ?? "", dto.IncludeLicense,
                cancellationToken);
            // Logged as a warning whatever status the core returns, so refused requests are
            // recorded too.
            _logger.LogWarning(
                "Reset to defaults requested for instance {InstanceId} by {User} ({Status})",
                id, User.Identity?.Name, response.Status);
            return new RequestResetToDefaultResultDto
            {
                Status = response.Status,
                Error = NullIfEmpty(response.Error),
                Token = NullIfEmpty(response.Token),
                ExpiresUnixMs = response.ExpiresUnixMs,
            };
        });
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public Task<ActionResult<CoreActionResultDto>> ConfirmResetToDefault(long id,
        [FromBody] ConfirmResetToDefaultDto dto, CancellationToken cancellationToken)
    {
        return WithCore(id, "ConfirmResetToDefault", async client =>
        {
            // The token is passed through as given; the core decides whether it is valid and
            // unexpired.
            var response = await client.ConfirmResetToDefault(dto.Token, cancellationToken);
            _logger.LogWarning("Reset to defaults confirmed for instance {InstanceId} by {User}: {Status} {Error}",
                id, User.Identity?.Name, response.Status, response.Error);
            return new CoreActionResultDto { Status = response.Status, Error = NullIfEmpty(response.Error) };
        });
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    public Task<ActionResult<PublicIpResultDto>> GetPublicIp(long id, CancellationToken cancellationToken)
    {
        // The RPC name differs from the action name because it has to match the core's method for
        // the capability check.
        return WithCore(id, "GetMyPublicIp", async client =>
        {
            var response = await client.GetMyPublicIp(cancellationToken);
            // A blank address becomes null first, so the trim and the checks below only ever see a
            // real value.
            var ip = NullIfEmpty(response.Ip)?.Trim();

            // Stored so it needn't be looked up remotely every time. Only a
            // plausibly sized address is stored.
            DateTimeOffset? retrievedAt = null;
            // 45 characters is the longest textual IPv6 form, including one with an embedded IPv4
            // part; a failed lookup or a longer value leaves the stored address untouched.
            if (response.Status == Protos.SystemActionStatus.Success && ip is { } && ip.Length <= 45)
            {
                var row = await _context.AtherInstance
                    .FirstOrDefaultAsync(a => a.Id == id, cancellationToken);
                // The row can disappear between Connected's check and this query; then nothing is
                // saved and RetrievedAt stays null in the reply.
                if (row is not null)
                {
                    // RetrievedAt is only set when the address is saved, so a non-null value in
                    // the reply means the database now holds this address.
                    retrievedAt = DateTimeOffset.UtcNow;
                    row.PublicIpAddress = ip;
                    row.PublicIpRetrievedAt = retrievedAt;
                    await _context.SaveChangesAsync(cancellationToken);
                }
            }

            return new PublicIpResultDto
            {
                Status = response.Status,
                Error = NullIfEmpty(response.Error),
                Ip = ip,
                Source = NullIfEmpty(response.Source),
                RetrievedAt = retrievedAt,
                Attempts = response.Attempts
                    .Select(a => new PublicIpAttemptDto { Url = a.Url, Error = NullIfEmpty(a.Error) })
                    .ToList()
            };
        });
    }

    /// <summary>
    /// The interfaces that could carry the core's traffic, and what already
    /// decides it does. Read-only — nothing is changed.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    public Task<ActionResult<SourceRoutesDto>> ListSourceRoutes(long id, CancellationToken cancellationToken)
    {
        return WithCore(id, "ListSourceRoutes", async client =>
        {
            // Each route is mapped through the SourceRoute overload of ToDto.
            var response = await client.ListSourceRoutes(cancellationToken);
            return new SourceRoutesDto
            {
                Supported = response.Supported,
                CanApply = response.CanApply,
                CannotApplyReason = NullIfEmpty(response.CannotApplyReason),
                Routes = response.Routes.Select(ToDto).ToList()
            };
        });
    }

    /// <summary>
    /// The routing commands that would make one source address leave by one
    /// chosen interface — worked out against gateways the core finds itself.
    /// Nothing is changed; the commands stand alone to be carried out by hand.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public Task<ActionResult<SourceRoutePlanDto>> PlanSourceRoute(long id,
        [FromBody] SourceRouteRequestDto dto, CancellationToken cancellationToken)
    {
        return WithCore(id, "PlanSourceRoute", async client =>
        {
            // SourceAddress is trimmed without a null check, while an omitted gateway or peer
            // address goes to the core as an empty string.
            var response = await client.PlanSourceRoute(dto.SourceAddress.Trim(), dto.Gateway?.Trim() ?? "",
                dto.PeerAddress?.Trim() ?? "", cancellationToken);
            // Mapped with the SourceRouteResponse overload, the same one ApplySourceRoute uses, so
            // both return the same shape.
            return ToDto(response);
        });
    }

    /// <summary>
    /// Carries the same plan out on the core itself.
    /// </summary>
    [Authorize(Policy = "SystemConfiguration_Write")]
    [HttpPost("{id:long}")]
    public Task<ActionResult<SourceRoutePlanDto>> ApplySourceRoute(long id,
        [FromBody] SourceRouteRequestDto dto, CancellationToken cancellationToken)
    {
        // Unlike PlanSourceRoute this needs the SystemConfiguration_Write policy, because the core
        // changes its own routing here.
        return WithCore(id, "ApplySourceRoute", async client =>
        {
            // The user's name is passed on to the core alongside the same three addresses
            // PlanSourceRoute sends.
            var response = await client.ApplySourceRoute(dto.SourceAddress.Trim(), dto.Gateway?.Trim() ?? "",
                dto.PeerAddress?.Trim() ?? "", User.Identity?.Name ?? "", cancellationToken);
            // Route can be null in the response, so Applied is logged as null in that case rather
            // than false.
            _logger.LogWarning(
                "Source route for {Source} on instance {InstanceId} requested by {User}: applied={Applied} {Error}",
                dto.SourceAddress, id, User.Identity?.Name, response.Route?.Applied, response.Error);
            return ToDto(response);
        });
    }

    /// <summary>
    /// Stops holding a source on its chosen interface.
    /// </summary>
    [Authorize(Policy = "SystemConfiguration_Write")]
    [HttpPost("{id:long}")]
    public Task<ActionResult<RemoveSourceRouteResultDto>> RemoveSourceRoute(long id,
        [FromBody] RemoveSourceRouteDto dto, CancellationToken cancellationToken)
    {
        return WithCore(id, "RemoveSourceRoute", async client =>
        {
            // Only the source address identifies the route to remove; the user name goes along as
            // with ApplySourceRoute.
            var response = await client.RemoveSourceRoute(dto.SourceAddress.Trim(), User.Identity?.Name ?? "",
                cancellationToken);
            _logger.LogWarning(
                "Source route for {Source} on instance {InstanceId} removed by {User}: {Status} {Error}",
                dto.SourceAddress, id, User.Identity?.Name, response.Status, response.Error);
            // The commands the core ran or would run are returned so the operator can see what
            // changed.
            return new RemoveSourceRouteResultDto
            {
                Status = response.Status,
                Error = NullIfEmpty(response.Error),
                Commands = response.Commands.ToList()
            };
        });
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpGet("{id:long}")]
    [Produces("application/gzip")]
    [ProducesResponseType(typeof(FileStreamResult), StatusCodes.Status200OK)]
    public async Task<IActionResult> DownloadDataFolder(long id, CancellationToken cancellationToken)
    {
        // Not routed through WithCore, because the response body is written by hand instead of
        // returned as a DTO.
        var (client, problem) = await Connected(id, "DownloadDataFolder");
        if (problem is not null) { return problem; }

        // Disposing the call at the end of the method also cancels the stream if it is still open.
        using var call = client!.DownloadDataFolder(cancellationToken);

        // Nothing is sent until the stream has actually begun, so a core
        // that fails at once still gets a proper status line.
        Protos.DataFolderChunk first;
        try
        {
            // A stream that ends before its first chunk counts as a bad reply from the core, not
            // an empty download.
            if (!await call.ResponseStream.MoveNext(cancellationToken))
            {
                return StatusCode(StatusCodes.Status502BadGateway, "The core sent an empty archive.");
            }
            first = call.ResponseStream.Current;
        }
        catch (RpcException ex)
        {
            // Still before any header is written, so the usual RpcException mapping to a status
            // code works here.
            return RpcProblem(ex, "DownloadDataFolder", id);
        }

        // Falls back to "core-{id}" when the row is gone or has no name.
        var name = await _context.AtherInstance.Where(i => i.Id == id).Select(i => i.Name)
            .FirstOrDefaultAsync(cancellationToken) ?? $"core-{id}";
        // Every run of characters other than ASCII letters, digits, underscores, dots and hyphens becomes one hyphen,
        // so the name cannot break out of the quoted filename; e.g. "Studio A/B" gives
        // "Studio-A-B-data-20240101-120000.tar.gz".
        var fileName = $"{Regex.Replace(name, @"[^A-Za-z0-9_.-]+", "-")}-data-{DateTime.UtcNow:yyyyMMdd-HHmmss}.tar.gz";

        // From here on the status line is out, so a failure can only end the
        // file early; the client notices through the length and the
        // checksum it's given up front.
        Response.ContentType = "application/gzip";
        Response.Headers.ContentDisposition = $"attachment; filename=\"{fileName}\"";
        // A zero or negative size leaves the length unset, and the body is then sent without a
        // declared length.
        if (first.TotalSize > 0)
        {
            Response.ContentLength = first.TotalSize;
        }
        if (!string.IsNullOrEmpty(first.Sha256))
        {
            // Gives the client the core's hash so it can verify the file it saved.
            Response.Headers["X-Archive-Sha256"] = first.Sha256;
        }

        // The hash is recomputed over exactly the bytes written, chunk by chunk, to compare with
        // the core's value once the stream ends.
        using var sha256 = SHA256.Create();
        long written = 0;
        try
        {
            var chunk = first;
            while (true)
            {
                var bytes = chunk.Data.Memory;
                // Each chunk is copied to an array because TransformBlock takes an array, not a
                // memory span.
                sha256.TransformBlock(bytes.ToArray(), 0, bytes.Length, null, 0);
                await Response.Body.WriteAsync(bytes, cancellationToken);
                written += bytes.Length;

                // The chunk already in hand is written before asking for the next, so the first
                // chunk read above is never skipped.
                if (!await call.ResponseStream.MoveNext(cancellationToken)) { break; }
                chunk = call.ResponseStream.Current;
            }
        }
        catch (RpcException ex)
        {
            // Too late for a status line — end the response and let the
            // client see a truncated file instead of a clean one. Logged so
            // the operator knows why this happens.
            _logger.LogWarning(ex, "Data folder download from instance {InstanceId} broke off after {Bytes} bytes",
                id, written);
            // Aborting drops the connection, so the client sees a broken transfer instead of a
            // response that ended normally.
            HttpContext.Abort();
            return new EmptyResult();
        }

        // Finishing with an empty final block is what makes Hash available for the comparison
        // below.
        sha256.TransformFinalBlock([], 0, 0);
        var actual = Convert.ToHexString(sha256.Hash!).ToLowerInvariant();

        // The check only runs when the core sent a hash; case is ignored because the local value
        // is lower-case hex.
        if (!string.IsNullOrEmpty(first.Sha256) &&
            !string.Equals(actual, first.Sha256, StringComparison.OrdinalIgnoreCase))
        {
            // The client's own hash will disagree too, so this ends up as a
            // visible failure either way — logged here too, since this is
            // the end that knows the checksum and the archive disagree.
            _logger.LogError("Data folder from instance {InstanceId} failed its checksum ({Actual} vs {Expected})",
                id, actual, first.Sha256);
            // Aborting here, after every byte is out, still keeps the client from treating the
            // file as complete.
            HttpContext.Abort();
            return new EmptyResult();
        }

        _logger.LogInformation("Sent instance {InstanceId}'s data folder ({Bytes} bytes, {Files} files) to {User}",
            id, written, first.Files, User.Identity?.Name);

        // The body is already written, so an empty result keeps MVC from adding anything to it.
        return new EmptyResult();
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [RequestSizeLimit(4L * 1024 * 1024 * 1024)]
    [RequestFormLimits(MultipartBodyLengthLimit = 4L * 1024 * 1024 * 1024)]
    public async Task<ActionResult<UploadDataFolderResultDto>> UploadDataFolder(long id,
        IFormFile file, [FromForm] bool removeSpeechModels, CancellationToken cancellationToken)
    {
        // Checked before contacting the core, so an empty upload never reaches it.
        if (file is null || file.Length == 0)
        {
            return BadRequest("Choose a .tar.gz archive to restore.");
        }

        var (client, problem) = await Connected(id, "UploadDataFolder");
        if (problem is not null) { return problem; }

        // Hashed once, streamed once: the core compares what arrived against
        // this before anything on disk is replaced.
        string sha256;
        // The upload is opened twice, once to hash and once to send, each read starting at the
        // beginning.
        await using (var hashing = file.OpenReadStream())
        {
            var hash = await SHA256.HashDataAsync(hashing, cancellationToken);
            // Lower-case hex, the same form the download path produces and compares against.
            sha256 = Convert.ToHexString(hash).ToLowerInvariant();
        }

        try
        {
            await using var stream = file.OpenReadStream();
            // removeSpeechModels is forwarded unchanged; the core decides what removing them
            // means.
            var response = await client!.UploadDataFolder(stream, sha256, removeSpeechModels, cancellationToken);

            _logger.LogWarning("Instance {InstanceId}'s data folder restored by {User} from {File}: {Status} {Error}",
                id, User.Identity?.Name, file.FileName, response.Status, response.Error);

            return new UploadDataFolderResultDto
            {
                Status = response.Status,
                Error = NullIfEmpty(response.Error),
                Files = response.Files,
                FileBytes = response.FileBytes,
                Skipped = response.Skipped,
                RestartRequired = response.RestartRequired,
                SpeechModelsRemoved = removeSpeechModels,
                BackupSpeechModels = response.BackupSpeechModels.Select(m => new BackupSpeechModelDto
                {
                    ModelId = m.ModelId,
                    DisplayName = string.IsNullOrEmpty(m.DisplayName) ? m.ModelId : m.DisplayName,
                    Engine = m.Engine,
                    SizeBytes = m.SizeBytes,
                    FromCatalog = m.FromCatalog
                }).ToList()
            };
        }
        catch (RpcException ex)
        {
            // Any RPC failure during the upload is mapped like every other call's.
            return RpcProblem(ex, "UploadDataFolder", id);
        }
    }

    /// <summary>
    /// Shared path for the DTO-returning actions: a Connected problem is returned as is, a returned
    /// T becomes a 200, and only RpcException is translated, so other exceptions propagate
    /// unchanged.
    /// </summary>
    private async Task<ActionResult<T>> WithCore<T>(long id, string rpc,
        Func<AudioEngineGrpcClient, Task<T>> call)
    {
        var (client, problem) = await Connected(id, rpc);
        if (problem is not null) { return problem; }

        try
        {
            return await call(client!);
        }
        catch (RpcException ex)
        {
            return RpcProblem(ex, rpc, id);
        }
    }

    /// <summary>
    /// The connected client for an instance, or the reason there isn't one
    /// that works — an unknown instance, a core that isn't connected, or a
    /// core that predates the feature (which would otherwise answer with its
    /// own "not implemented", a confusing thing to read in an admin UI).
    /// </summary>
    private async Task<(AudioEngineGrpcClient? Client, ObjectResult? Problem)> Connected(long id, string rpc)
    {
        // Checked first so an unknown id gives 404 rather than 503, even when no client exists for
        // it.
        var exists = await _context.AtherInstance.AnyAsync(i => i.Id == id);
        if (!exists) { return (null, NotFound("This instance doesn't exist.")); }

        var client = _atherInstanceManager.GetClient(id);
        // A client that exists but is no longer alive is treated the same as no client at all.
        if (client is null || !client.IsAlive)
        {
            return (null, StatusCode(StatusCodes.Status503ServiceUnavailable, "The core is not connected."));
        }

        var capabilities = _coreCapabilities.Get(id);
        // The check only rejects when reflection data exists and lacks the method; e.g. rpc
        // "ListSourceRoutes" is looked up as "audio_worker.SystemService/ListSourceRoutes".
        // Without reflection data the call goes ahead, and an Unimplemented reply is later mapped
        // by RpcProblem to the same Conflict message.
        if (capabilities is { ReflectionAvailable: true } && !capabilities.Supports(Rpc + rpc))
        {
            return (null, Conflict(Unsupported));
        }

        return (client, null);
    }

    /// <summary>
    /// Logs the failure, then maps the gRPC status to an HTTP one: Unimplemented to 409,
    /// Unauthenticated and PermissionDenied to 403, DeadlineExceeded to 504, and any other status
    /// to 502 carrying the status code and its detail.
    /// </summary>
    private ObjectResult RpcProblem(RpcException ex, string rpc, long id)
    {
        _logger.LogWarning(ex, "{Rpc} failed for instance {InstanceId}", rpc, id);
        return ex.StatusCode switch
        {
            Grpc.Core.StatusCode.Unimplemented => Conflict(Unsupported),
            Grpc.Core.StatusCode.Unauthenticated => StatusCode(StatusCodes.Status403Forbidden,
                "The core refused Admin's credentials."),
            Grpc.Core.StatusCode.PermissionDenied => StatusCode(StatusCodes.Status403Forbidden,
                "The core needs an admin key for this. Admin's key on this core isn't an admin key."),
            Grpc.Core.StatusCode.DeadlineExceeded => StatusCode(StatusCodes.Status504GatewayTimeout,
                "The core didn't answer in time."),
            _ => StatusCode(StatusCodes.Status502BadGateway,
                $"The core returned an error ({ex.StatusCode}: {ex.Status.Detail}).")
        };
    }

    /// <summary>
    /// Whitespace-only counts as empty too, while any other value is returned untrimmed.
    /// </summary>
    private static string? NullIfEmpty(string? value) => string.IsNullOrWhiteSpace(value) ? null : value;

    /// <summary>
    /// A null route gives an empty DTO rather than null, so clients can read its fields without a
    /// null check.
    /// </summary>
    private static SourceRouteDto ToDto(Protos.SourceRoute? route) => route is null ? new() : new SourceRouteDto
    {
        InterfaceName = route.InterfaceName,
        SourceAddress = route.SourceAddress,
        Subnet = route.Subnet,
        Gateway = route.Gateway,
        Table = route.Table,
        Applied = route.Applied,
        Error = NullIfEmpty(route.Error)
    };

    /// <summary>
    /// Lists are copied out of the protobuf repeated fields so the DTO holds plain List instances.
    /// </summary>
    private static SourceRoutePlanDto ToDto(Protos.SourceRouteResponse response) => new()
    {
        Status = response.Status,
        Error = NullIfEmpty(response.Error),
        Supported = response.Supported,
        CanApply = response.CanApply,
        CannotApplyReason = NullIfEmpty(response.CannotApplyReason),
        Route = ToDto(response.Route),
        DetectedGateways = response.DetectedGateways.ToList(),
        Commands = response.Commands.ToList(),
        RemoveCommands = response.RemoveCommands.ToList(),
        CurrentRoute = NullIfEmpty(response.CurrentRoute),
        CurrentRouteProblem = response.CurrentRouteProblem
    };

    /// <summary>Says what to do instead.</summary>
    private const string Unsupported = "This core doesn't support this yet. Update the core to use it.";

    /// <summary>
    /// The largest data folder archive accepted for a restore.
    /// </summary>
    private const long MaxArchiveBytes = 4L * 1024 * 1024 * 1024;

    /// <summary>
    /// Fully qualified service prefix that Connected prepends to an RPC name before asking the
    /// capability registry.
    /// </summary>
    private const string Rpc = "audio_worker.SystemService/";
}
