/*
 * Exposes HTTP endpoints for stored instances of type Archer 8x8, mostly by forwarding calls to
 * the unit over gRPC and mapping the replies to DTOs. Every per-instance endpoint except
 * StopGpioStream and InstallFirmwareAll first calls FindAsync, which answers 404 or 409 from the
 * database row. Most endpoints then call Unit, which answers 503 or 409 from the live client and
 * the reported capabilities, before they make a call. A gRPC failure reaching Failed becomes 403
 * or 502. Analogue settings are kept on the instance row and compared with the unit, while network
 * changes and firmware updates are started through ArcherNetworkChanges and ArcherFirmwareUpdates
 * and read back from them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Compatibility;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services.Archer;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// Calls for Archer 8x8 units: device info, GPIO lines, analogue settings,
/// network ports and firmware. They only work against a unit whose core
/// reports Archer 8x8 hardware.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public sealed class ArcherController : ControllerBase
{
    /// <summary>
    /// Key for this controller's GPIO stream in LiveStreamViewers; StartGpioStream and
    /// StopGpioStream both pass it, so they must agree for a stop to match a start.
    /// </summary>
    private const string GpioStream = "archer-gpio";
    /// <summary>
    /// 1610612736 bytes is 1.5 × 1024 × 1024 × 1024, i.e. 1536 MiB. The same value sets both the
    /// request size limit and the multipart body limit on UploadFirmware, so neither limit cuts an
    /// upload off sooner than the other.
    /// </summary>
    private const long MaxFirmwareUploadBytes = 1610612736L;

    private readonly AppDbContext _db;
    /// <summary>
    /// Source of the live gRPC client for an instance id, which Unit checks.
    /// </summary>
    private readonly AtherInstanceManager _instances;
    private readonly CoreCapabilityRegistry _capabilities;
    /// <summary>
    /// Records network changes per instance; GetNetwork reads them even when the unit cannot be
    /// reached.
    /// </summary>
    private readonly ArcherNetworkChanges _networkChanges;
    /// <summary>
    /// Starts firmware updates and keeps their progress and the release catalogue.
    /// </summary>
    private readonly ArcherFirmwareUpdates _firmware;
    private readonly LiveStreamViewers _liveStreamViewers;
    private readonly ILogger<ArcherController> _logger;

    public ArcherController(AppDbContext context,
                            AtherInstanceManager instances,
                            CoreCapabilityRegistry capabilities,
                            ArcherNetworkChanges networkChanges,
                            ArcherFirmwareUpdates firmware,
                            LiveStreamViewers liveStreamViewers,
                            ILogger<ArcherController> logger)
    {
        _db = context;
        _instances = instances;
        _capabilities = capabilities;
        _networkChanges = networkChanges;
        _firmware = firmware;
        _liveStreamViewers = liveStreamViewers;
        _logger = logger;
    }

    /// <summary>
    /// The instance, or a ready answer of why not.
    /// </summary>
    private async Task<(AtherInstanceModel? Instance, ActionResult? Error)> FindAsync(
        long id, CancellationToken cancellationToken)
    {
        // The row is loaded without AsNoTracking, and PutAnalog and AdoptAnalog change it and then
        // call SaveChangesAsync on the same context.
        var instance = await _db.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        if (instance is null)
            return (null, NotFound());

        // This checks the type marked in the database; what the running core reports is checked
        // separately in Unit.
        if (instance.InstanceType != InstanceType.Archer8x8)
            return (null, Conflict("This instance is not marked as an Archer 8x8."));

        return (instance, null);
    }

    /// <summary>
    /// The live client, or a refusal.
    /// </summary>
    private ActionResult? Unit(long id, out AudioEngineGrpcClient? client)
    {
        // GetClient can give null when no client is held for the id, and a held client may be
        // dead; both cases give 503.
        client = _instances.GetClient(id);
        if (client is null || !client.IsAlive)
            return StatusCode(StatusCodes.Status503ServiceUnavailable,
                              "The unit is not connected.");

        // The capability check comes after the liveness check, so a disconnected unit is reported
        // as 503 and not as a firmware mismatch.
        if (!_capabilities.SupportsArcher8x8(id))
            return Conflict("This core does not report Archer 8x8 hardware. "
                          + "Check that the unit runs Archer 8x8 firmware.");

        // Null means go ahead, with client set to a live client. Callers rely on this when they
        // write client!.
        return null;
    }

    /// <summary>
    /// Turns a failed gRPC call into an HTTP answer and logs it as a warning with the name of the
    /// operation. For example, Unavailable with detail "x" gives 502 with "(Unavailable: x)".
    /// </summary>
    private ActionResult Failed(RpcException ex, string what)
    {
        _logger.LogWarning(ex, "Archer {What} failed", what);
        switch (ex.StatusCode)
        {
            // An auth refusal by the unit becomes 403 with the unit's detail. Every other status
            // code falls through to 502.
            case Grpc.Core.StatusCode.PermissionDenied:
            case Grpc.Core.StatusCode.Unauthenticated:
                return StatusCode(StatusCodes.Status403Forbidden,
                                  "The unit refused: " + ex.Status.Detail);
            default:
                return StatusCode(StatusCodes.Status502BadGateway,
                                  $"The unit did not answer ({ex.StatusCode}: {ex.Status.Detail}).");
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<ArcherDeviceDto>> GetDevice(long id,
        CancellationToken cancellationToken)
    {
        // Only the existence and type of the row matter here, so the instance itself is discarded.
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        if (Unit(id, out var client) is { } refusal)
            return refusal;

        try
        {
            // client! holds because Unit returned null only after finding a live client.
            var reply = await client!.Archer.GetDeviceInfo(cancellationToken);
            return new ArcherDeviceDto
            {
                Board = reply.Board,
                HardwareRevision = reply.HardwareRevision,
                Model = reply.Model,
                OsName = reply.OsName,
                OsVersion = reply.OsVersion,
                ActiveSlot = reply.ActiveSlot,
                Serial = reply.Serial,
            };
        }
        catch (RpcException ex)
        {
            return Failed(ex, "device info");
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<List<ArcherGpioLineDto>>> GetGpio(long id,
        CancellationToken cancellationToken)
    {
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        if (Unit(id, out var client) is { } refusal)
            return refusal;

        try
        {
            var reply = await client!.Archer.ListGpioLines(cancellationToken);
            // The direction enum is reduced to a bool that is true only for Output. An empty error
            // string becomes null, so only lines with a real error carry one.
            return reply.Lines.Select(l => new ArcherGpioLineDto
            {
                Name = l.Name,
                Output = l.Direction == Protos.GpioDirection.Output,
                Value = l.Value,
                Available = l.Available,
                Error = string.IsNullOrEmpty(l.Error) ? null : l.Error,
            }).ToList();
        }
        catch (RpcException ex)
        {
            return Failed(ex, "GPIO list");
        }
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<ArcherActionResultDto>> SetGpio(long id,
        [FromBody] ArcherGpioSetDto dto, CancellationToken cancellationToken)
    {
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        if (Unit(id, out var client) is { } refusal)
            return refusal;

        try
        {
            // The log line is written once the call returns, whatever reply.Ok says. It records
            // the request, and the reply reports whether it took.
            var reply = await client!.Archer.SetGpioOutput(dto.Line, dto.Value, cancellationToken);
            _logger.LogInformation("Archer GPIO {Line} set to {Value} on instance {InstanceId} by {User}",
                                   dto.Line, dto.Value, id, User.Identity?.Name);
            return new ArcherActionResultDto
            {
                Ok = reply.Ok,
                Error = string.IsNullOrEmpty(reply.Error) ? null : reply.Error,
            };
        }
        catch (RpcException ex)
        {
            return Failed(ex, "GPIO set");
        }
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<ArcherActionResultDto>> PulseGpio(long id,
        [FromBody] ArcherGpioPulseDto dto, CancellationToken cancellationToken)
    {
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        if (Unit(id, out var client) is { } refusal)
            return refusal;

        try
        {
            // DurationMs is passed to the unit as given; this method does no range check of its
            // own.
            var reply = await client!.Archer.PulseGpioOutput(dto.Line, dto.DurationMs, cancellationToken);
            _logger.LogInformation("Archer GPIO {Line} pulsed {Ms} ms on instance {InstanceId} by {User}",
                                   dto.Line, dto.DurationMs, id, User.Identity?.Name);
            return new ArcherActionResultDto
            {
                Ok = reply.Ok,
                Error = string.IsNullOrEmpty(reply.Error) ? null : reply.Error,
            };
        }
        catch (RpcException ex)
        {
            return Failed(ex, "GPIO pulse");
        }
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult> StartGpioStream(long id, CancellationToken cancellationToken)
    {
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        // The client is not needed here because LiveStreamViewers is given the calls to make on a
        // client as delegates.
        if (Unit(id, out _) is { } refusal)
            return refusal;

        // Registers this request's caller under the GPIO stream key, together with the client
        // calls that start and stop the unit's GPIO stream.
        await _liveStreamViewers.StartAsync(
            HttpContext, id, GpioStream,
            client => client.StartGpioStream(),
            client => client.StopGpioStream());

        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult> StopGpioStream(long id)
    {
        // No FindAsync or Unit check is made here, so a viewer can still be released after the
        // instance is gone or the unit is offline.
        await _liveStreamViewers.StopAsync(HttpContext, id, GpioStream);
        return NoContent();
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<ArcherAnalogStateDto>> GetAnalog(long id,
        CancellationToken cancellationToken)
    {
        // Unit is not called: AnalogStateAsync fills LiveError itself, so the stored settings are
        // returned even when the unit is offline.
        var (instance, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        return await AnalogStateAsync(instance!, cancellationToken);
    }

    /// <summary>
    /// Saves the settings, and by default pushes them to the unit at once.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}")]
    public async Task<ActionResult<ArcherAnalogStateDto>> PutAnalog(long id,
        [FromBody] ArcherAnalogSettingsDto dto, [FromQuery] bool apply = true,
        CancellationToken cancellationToken = default)
    {
        var (instance, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        // Validate gives a problem text or null. Invalid settings are refused before anything is
        // stored.
        if (ArcherAnalog.Validate(dto) is { } problem)
            return BadRequest(problem);

        // The settings are saved before any push, so a push that fails leaves them stored in
        // Admin, and ApplyError says why they did not reach the unit.
        instance!.ArcherAnalogSettings = ArcherAnalog.ToStored(dto);
        await _db.SaveChangesAsync(cancellationToken);

        _logger.LogInformation("Archer analogue settings for instance {InstanceId} saved by {User}",
                               id, User.Identity?.Name);

        string? applyError = null;
        // With ?apply=false the settings are only stored, and ApplyError stays null.
        if (apply)
            applyError = await ApplyAnalogAsync(id, dto, cancellationToken);

        // The state is read after the push, so Live and Differences show what the unit holds now.
        var state = await AnalogStateAsync(instance, cancellationToken);
        state.ApplyError = applyError;
        return state;
    }

    /// <summary>Pushes the stored settings to the unit.</summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<ArcherAnalogStateDto>> PushAnalog(long id,
        CancellationToken cancellationToken)
    {
        var (instance, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        // When nothing is stored, FromStored gives null and the default settings are pushed
        // instead.
        var dto = ArcherAnalog.FromStored(instance!.ArcherAnalogSettings)
                  ?? ArcherAnalog.Default();

        var applyError = await ApplyAnalogAsync(id, dto, cancellationToken);

        var state = await AnalogStateAsync(instance, cancellationToken);
        state.ApplyError = applyError;
        return state;
    }

    /// <summary>Reads the unit's settings into the admin layer.</summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<ArcherAnalogStateDto>> AdoptAnalog(long id,
        CancellationToken cancellationToken)
    {
        var (instance, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        // Adopting needs the unit's answer, so a refusal is returned here. Pushing, in contrast,
        // reports a missing unit through ApplyError.
        if (Unit(id, out var client) is { } refusal)
            return refusal;

        Protos.GetAnalogSettingsResponse reply;
        try
        {
            reply = await client!.Archer.GetAnalogSettings(cancellationToken);
        }
        catch (RpcException ex)
        {
            return Failed(ex, "analogue read");
        }

        // Whatever Admin held is replaced by the unit's settings, converted from proto form to DTO
        // form and then to stored form.
        instance!.ArcherAnalogSettings = ArcherAnalog.ToStored(ArcherAnalog.FromProto(reply.Inputs, reply.Outputs));
        await _db.SaveChangesAsync(cancellationToken);

        return await AnalogStateAsync(instance, cancellationToken);
    }

    /// <summary>Pushes the settings to the unit; null on success, otherwise what the unit said.</summary>
    private async Task<string?> ApplyAnalogAsync(long id, ArcherAnalogSettingsDto settings,
        CancellationToken cancellationToken)
    {
        // The refusal itself is dropped. A message is returned instead, so that PutAnalog still
        // answers with the saved state and does not answer with an error status.
        if (Unit(id, out var client) is not null)
            return "Saved in Admin. The unit is not connected or does not report Archer 8x8 hardware, "
                 + "so push the settings when it is.";

        try
        {
            var reply = await client!.Archer.SetAnalogSettings(
                ArcherAnalog.ToRequest(settings), cancellationToken);
            // A reply with Ok false yields the unit's own error text. Ok true yields null.
            return reply.Ok ? null : reply.Error;
        }
        catch (RpcException ex)
        {
            _logger.LogWarning(ex, "Archer analogue apply failed for instance {InstanceId}", id);
            // The exception is not passed to Failed, because callers have already saved and still
            // answer 200. The failure travels as text in ApplyError.
            return $"The unit did not take the settings ({ex.StatusCode}: {ex.Status.Detail}).";
        }
    }

    /// <summary>What Admin holds, and what the unit holds when it answers.</summary>
    private async Task<ArcherAnalogStateDto> AnalogStateAsync(AtherInstanceModel instance,
        CancellationToken cancellationToken)
    {
        // FromStored gives null when Admin holds nothing. In that case the defaults are shown and
        // StoredInAdmin is false.
        var stored = ArcherAnalog.FromStored(instance.ArcherAnalogSettings);
        var state = new ArcherAnalogStateDto
        {
            Stored = stored ?? ArcherAnalog.Default(),
            StoredInAdmin = stored is not null,
        };

        // Id matches the id FindAsync looked up, so it is set. Both kinds of refusal give the same
        // LiveError message.
        if (Unit(instance.Id!.Value, out var client) is not null)
        {
            state.LiveError = "The unit is not connected.";
            return state;
        }

        try
        {
            var reply = await client!.Archer.GetAnalogSettings(cancellationToken);
            state.Live = ArcherAnalog.FromProto(reply.Inputs, reply.Outputs);
            // Differences are only computed when Admin holds its own copy, so defaults are never
            // compared against the unit.
            if (stored is not null)
                state.Differences = ArcherAnalog.Differences(stored, state.Live);
        }
        catch (RpcException ex)
        {
            // Only the status code is reported here, not the detail.
            state.LiveError = $"The unit did not answer ({ex.StatusCode}).";
        }

        return state;
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<ArcherNetworkStateDto>> GetNetwork(long id,
        CancellationToken cancellationToken)
    {
        var (instance, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        // The recorded change is read before the unit is checked, so its progress stays visible
        // while the unit cannot be reached.
        var state = new ArcherNetworkStateDto { Change = ToDto(_networkChanges.Get(id)) };

        if (Unit(id, out var client) is { } refusal)
            return state.Change is null ? refusal : state;

        try
        {
            var reply = await client!.Archer.GetNetwork(cancellationToken);

            // The host Admin uses to reach the unit; CarriesAdmin marks each port whose addresses
            // include it.
            var adminHost = ArcherNetwork.HostOf(instance!.GrpcUri);

            state.Persistent = reply.Persistent;
            // Saved is null when the unit reports no saved config for the port. Empty gateway text
            // becomes null.
            state.Ports = reply.Ports.Select(p => new ArcherNetworkPortDto
            {
                Interface = p.Interface,
                Config = ArcherNetwork.FromProto(p.Config),
                Saved = p.Saved is null ? null : ArcherNetwork.FromProto(p.Saved),
                Present = p.Present,
                Carrier = p.Carrier,
                SpeedMbps = p.SpeedMbps,
                Mac = p.Mac,
                Addresses = p.Addresses.ToList(),
                LiveGateway = string.IsNullOrEmpty(p.LiveGateway) ? null : p.LiveGateway,
                LiveDns = p.LiveDns.ToList(),
                Pending = p.Pending,
                RevertInS = p.RevertInS,
                CarriesAdmin = ArcherNetwork.Carries(p.Addresses, adminHost),
            }).ToList();

            return state;
        }
        catch (RpcException ex)
        {
            return Failed(ex, "network read");
        }
    }

    /// <summary>
    /// Starts a change of a port's network settings, with an optional window
    /// after which it is reverted unless confirmed.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<ArcherNetworkStateDto>> SetNetwork(long id,
        [FromBody] ArcherNetworkSetDto dto, CancellationToken cancellationToken)
    {
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        if (Unit(id, out _) is { } refusal)
            return refusal;

        try
        {
            // StartAsync can refuse with a problem text, which becomes 409, or throw an
            // RpcException, which goes to Failed.
            if (await _networkChanges.StartAsync(id, dto.Interface, dto.Config,
                    dto.RevertAfterS, User.Identity?.Name, cancellationToken) is { } problem)
                return Conflict(problem);
        }
        catch (RpcException ex)
        {
            return Failed(ex, "network change");
        }

        // Answers with the fresh network state, which includes the change just recorded.
        return await GetNetwork(id, cancellationToken);
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<ArcherActionResultDto>> ConfirmNetwork(long id,
        [FromBody] ArcherInterfaceDto dto, CancellationToken cancellationToken)
    {
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        if (Unit(id, out var client) is { } refusal)
            return refusal;

        try
        {
            // Only the interface name is sent. The unit's Ok and error text are returned as they
            // are, with an empty error text turned into null.
            var reply = await client!.Archer.ConfirmNetwork(dto.Interface, cancellationToken);
            return new ArcherActionResultDto
            {
                Ok = reply.Ok,
                Error = string.IsNullOrEmpty(reply.Error) ? null : reply.Error,
            };
        }
        catch (RpcException ex)
        {
            return Failed(ex, "network confirm");
        }
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<ArcherActionResultDto>> RevertNetwork(long id,
        [FromBody] ArcherInterfaceDto dto, CancellationToken cancellationToken)
    {
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        if (Unit(id, out var client) is { } refusal)
            return refusal;

        try
        {
            // Same shape as ConfirmNetwork, but it asks the unit to revert the interface.
            var reply = await client!.Archer.RevertNetwork(dto.Interface, cancellationToken);
            return new ArcherActionResultDto
            {
                Ok = reply.Ok,
                Error = string.IsNullOrEmpty(reply.Error) ? null : reply.Error,
            };
        }
        catch (RpcException ex)
        {
            return Failed(ex, "network revert");
        }
    }

    /// <summary>
    /// Null when no change is recorded for the instance. Phase is sent as the enum member's name.
    /// </summary>
    private static ArcherNetworkChangeDto? ToDto(ArcherNetworkChange? change)
    {
        return change is null ? null : new ArcherNetworkChangeDto
        {
            Interface = change.Interface,
            Phase = change.Phase.ToString(),
            Active = change.Active,
            Message = change.Message,
            OldGrpcUri = change.OldGrpcUri,
            NewGrpcUri = change.NewGrpcUri,
            StartedAt = change.StartedAt,
            FinishedAt = change.FinishedAt,
        };
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<ArcherFirmwareStateDto>> GetFirmware(long id,
        CancellationToken cancellationToken)
    {
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        // Progress and the release list come from local state before the unit is contacted, so
        // they are returned even when the unit cannot be reached. In each catalogue entry, Item1
        // is the version and Item2 holds File and Size.
        var state = new ArcherFirmwareStateDto
        {
            Progress = ToDto(_firmware.Get(id)),
            Releases = _firmware.CatalogFirmware()
                .Select(r => new ArcherFirmwareReleaseDto
                {
                    Version = r.Item1,
                    File = r.Item2.File,
                    Size = r.Item2.Size,
                }).ToList(),
        };

        // An unreachable unit gives 200 with UnitError set, not an error status, and the unit
        // fields stay unset.
        if (Unit(id, out var client) is not null)
        {
            state.UnitError = "The unit is not connected or does not report Archer 8x8 hardware.";
            return state;
        }

        try
        {
            var reply = await client!.Archer.GetFirmwareStatus(cancellationToken);
            state.OsVersion = reply.OsVersion;
            state.ActiveSlot = reply.ActiveSlot;
            state.MaxBytes = reply.MaxBytes;
            state.FreeBytes = reply.FreeBytes;
        }
        catch (RpcException ex)
        {
            state.UnitError = $"The unit did not answer ({ex.StatusCode}).";
        }

        return state;
    }

    /// <summary>
    /// Starts an upgrade to a release from the catalogue.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<ArcherFirmwareStateDto>> InstallFirmware(long id,
        [FromBody] ArcherFirmwareInstallDto dto, CancellationToken cancellationToken)
    {
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        if (Unit(id, out _) is { } refusal)
            return refusal;

        // StartFromCatalog gives a problem text, for example when it refuses the version, or null
        // once the update has started.
        if (_firmware.StartFromCatalog(id, dto.Version, User.Identity?.Name) is { } problem)
            return Conflict(problem);

        // Answers with the full firmware state, so the caller sees the new progress straight away.
        return await GetFirmware(id, cancellationToken);
    }

    /// <summary>
    /// Starts an update from a file the operator picked. The file is staged
    /// here and handed to the update job.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [RequestSizeLimit(MaxFirmwareUploadBytes)]
    [RequestFormLimits(MultipartBodyLengthLimit = MaxFirmwareUploadBytes)]
    public async Task<ActionResult<ArcherFirmwareStateDto>> UploadFirmware(long id,
        IFormFile file, CancellationToken cancellationToken)
    {
        var (_, error) = await FindAsync(id, cancellationToken);
        if (error is not null) return error;

        // A missing or empty upload is refused before the name is looked at.
        if (file is null || file.Length == 0)
            return BadRequest("Choose a firmware file (.swu).");

        // The extension check ignores case, so "update.SWU" is accepted.
        if (!file.FileName.EndsWith(".swu", System.StringComparison.OrdinalIgnoreCase))
            return BadRequest("The firmware must be a .swu file.");

        // The unit is checked after the file has been validated but before it is written, so
        // nothing is staged for a unit that cannot be reached.
        if (Unit(id, out _) is { } refusal)
            return refusal;

        // Uploads are staged under firmware-uploads in the app data folder, which is created if it
        // is missing.
        var staged = System.IO.Path.Combine(AppDataPaths.BasePath, "firmware-uploads");
        System.IO.Directory.CreateDirectory(staged);
        // The name joins the instance id and a GUID in "N" format (32 hex digits, no dashes), so
        // each upload gets its own file, for example "7-<32 hex digits>.swu".
        var path = System.IO.Path.Combine(staged, $"{id}-{System.Guid.NewGuid():N}.swu");
        // The stream is closed at the end of this block, before the path is handed over, so the
        // job gets a complete, closed file.
        await using (var destination = System.IO.File.Create(path))
            await file.CopyToAsync(destination, cancellationToken);

        // GetFileName keeps only the name part of the client's file name and drops any folders.
        if (_firmware.StartFromFile(id, path, System.IO.Path.GetFileName(file.FileName),
                                    User.Identity?.Name) is { } problem)
        {
            // A refused start removes the staged file. After a successful start the file is left
            // in place for the update job.
            System.IO.File.Delete(path);
            return Conflict(problem);
        }

        return await GetFirmware(id, cancellationToken);
    }

    /// <summary>
    /// Updates every Archer 8x8 instance. It waits for none of them: each
    /// runs on its own, and the row says which failed to start.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost]
    public async Task<ActionResult<List<ArcherFirmwareStartResultDto>>> InstallFirmwareAll(
        [FromBody] ArcherFirmwareInstallDto dto, CancellationToken cancellationToken)
    {
        // Only the ids are read, so no tracking is needed. Rows without an Id are skipped so that
        // Id!.Value holds.
        var ids = await _db.AtherInstance.AsNoTracking()
            .Where(i => i.InstanceType == InstanceType.Archer8x8 && i.Id != null)
            .Select(i => i.Id!.Value)
            .ToListAsync(cancellationToken);

        var results = new List<ArcherFirmwareStartResultDto>();
        foreach (var id in ids)
        {
            // Each id is checked with Unit and then started, with nothing awaited in between, so
            // this returns once every unit has been started or refused. For three units with one
            // offline, it returns three rows, and only the offline one carries an Error.
            var problem = Unit(id, out _) is not null ? "The unit is not connected or does not report Archer 8x8 hardware."
                                                      : _firmware.StartFromCatalog(id, dto.Version, User.Identity?.Name);
            results.Add(new ArcherFirmwareStartResultDto { InstanceId = id, Error = problem });
        }

        return results;
    }

    /// <summary>
    /// Null when the instance has no firmware progress. State is sent as the enum member's name.
    /// </summary>
    private static ArcherFirmwareProgressDto? ToDto(ArcherFirmwareProgress? progress)
    {
        return progress is null ? null : new ArcherFirmwareProgressDto
        {
            State = progress.State.ToString(),
            Active = progress.Active,
            Message = progress.Message,
            Source = progress.Source,
            Percent = progress.Percent,
            BytesDone = progress.BytesDone,
            BytesTotal = progress.BytesTotal,
            FromVersion = progress.FromVersion,
            ToVersion = progress.ToVersion,
            StartedAt = progress.StartedAt,
            FinishedAt = progress.FinishedAt,
        };
    }
}
