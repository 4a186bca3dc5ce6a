/*
 * An ASP.NET Core API controller for core instance records, with routes of the form
 * api/QuameniaInstance/{action}. It reads and edits instance rows through the EF Core context,
 * serves capability reports from a registry, and starts, stops and reads mDNS discovery scans.
 * Creating an instance first tries to fetch the core's settings over gRPC and copy them onto the
 * record. It then saves the row, attaches the default certificate authority and a partition, and
 * notifies the workers. Updating saves the submitted record but leaves a fixed set of credential,
 * trust and cloud columns as they are stored.
 */
using System.Net.Sockets;
using System.Threading.Channels;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Serilog;
using ValbeLia.ChannelModels;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.Services.Networking;
using ValbeLia.Startup;
using ValbeLia.WebServer;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;
using ValbeLia.Security;
using ValbeLia.Compatibility;

namespace ValbeLia.WebServer.Controllers;


[ApiController]
[Route("api/[controller]/[Action]")]
[RequiresOperableCore]
public partial class QuameniaInstanceController : ControllerBase
{
    private readonly AppDbContext _context;
    /// <summary>
    /// The writer end of an in-process channel whose messages are typed for the gRPC worker.
    /// </summary>
    private readonly ChannelWriter<QuameniaInstanceControllerToGrpcWorker> _channelWriter;
    private readonly ILogger<QuameniaInstanceController> _logger;
    private readonly QuameniaInstanceManager _quameniaInstanceManager;
    private readonly GrpcWorker _grpcWorker;
    private readonly QuameniaInstanceMdnsScanService _mdnsScanService;
    private readonly LiveStreamViewers _liveStreamViewers;
    private readonly CoreCapabilityRegistry _coreCapabilities;
    private readonly AdminIdentityService _adminIdentity;
    private readonly CoreControllerService _coreController;
    private readonly CoreAccessMonitor _coreAccess;
    private readonly AdminDirectoryService _adminDirectory;
    private readonly ActiveCoreResolver _activeCores;
    private readonly InstanceInventoryRefresher _inventoryRefresher;

    private const string PartyLineMembersStream = "party-line-members";
    private const string NetworkInterfacesStream = "network-interfaces";
    private const string SipStatusStream = "sip-status";
    private const string IncomingCallsStream = "incoming-calls";
    private const string DtmfStream = "dtmf";
    /// <summary>
    /// A full gRPC method path in the usual package.Service/Method form.
    /// </summary>
    private const string SetRpcPortRpc = "audio_worker.SystemService/SetRpcPort";
    private const string SetRpcPortUnsupported = "This core can't change its RPC port while running. Update the core, or change rpc_port in its config file and restart it.";

    public QuameniaInstanceController(AppDbContext context,
        ChannelWriter<QuameniaInstanceControllerToGrpcWorker> InstanceControllerToGrpcWorker,
        ILogger<QuameniaInstanceController> logger, QuameniaInstanceManager quameniaInstanceManager,
        GrpcWorker grpcWorker, QuameniaInstanceMdnsScanService mdnsScanService, LiveStreamViewers liveStreamViewers,
        GrpcCredentialProvisioner credentialProvisioner, CoreCapabilityRegistry coreCapabilities,
        AdminIdentityService adminIdentity, CoreControllerService coreController, CoreAccessMonitor coreAccess,
        AdminDirectoryService adminDirectory, ActiveCoreResolver activeCores,
        InstanceInventoryRefresher inventoryRefresher)
    {
        _context = context;
        _channelWriter = InstanceControllerToGrpcWorker;
        _logger = logger;
        _quameniaInstanceManager = quameniaInstanceManager;
        _grpcWorker = grpcWorker;
        _mdnsScanService = mdnsScanService;
        _liveStreamViewers = liveStreamViewers;
        _coreCapabilities = coreCapabilities;
        _adminIdentity = adminIdentity;
        _coreController = coreController;
        _coreAccess = coreAccess;
        _adminDirectory = adminDirectory;
        _activeCores = activeCores;
        _inventoryRefresher = inventoryRefresher;
    }

    [Authorize(Policy = "QuameniaInstances_Read")]
    [HttpGet("{id:long}")]
    [AllowDisabledCore]
    public async Task<ActionResult<CoreCapabilitiesDto>> GetCapabilities(long id, CancellationToken cancellationToken)
    {
        // Checking that the row exists first makes an unknown id return 404 rather than a report
        // for an id with no instance.
        var exists = await _context.QuameniaInstance.AnyAsync(i => i.Id == id, cancellationToken);
        if (!exists)
        {
            return NotFound();
        }

        // Reads the registry's current entry for the id and does not contact the core.
        return CoreCapabilitiesDto.From(id, _coreCapabilities.Get(id));
    }

    [Authorize(Policy = "QuameniaInstances_Read")]
    [HttpPost("{id:long}")]
    [AllowDisabledCore]
    public async Task<ActionResult<CoreCapabilitiesDto>> RefreshCapabilities(long id, CancellationToken cancellationToken)
    {
        var exists = await _context.QuameniaInstance.AnyAsync(i => i.Id == id, cancellationToken);
        if (!exists)
        {
            return NotFound();
        }

        // The request needs a live connection, because the refresh queries the core over the
        // client's channel.
        var client = _quameniaInstanceManager.GetClient(id);
        if (client == null || !client.IsAlive)
        {
            // Say so rather than cache an all-false entry: a core that's down for a minute
            // isn't one that can't do these things.
            return StatusCode(StatusCodes.Status503ServiceUnavailable,
                "The core is not connected, so its capabilities can't be checked.");
        }

        // The registry refreshes its stored report for this id, and the response is built from
        // that report.
        var report = await _coreCapabilities.RefreshAsync(id, client.Channel, cancellationToken);
        return CoreCapabilitiesDto.From(id, report);
    }

    [Authorize(Policy = "QuameniaInstances_Read")]
    [HttpPost]
    public IActionResult StartMdnsScan()
    {
        // Returns 204 at once, without waiting for any scan result.
        _mdnsScanService.StartScan();
        return NoContent();
    }

    [Authorize(Policy = "QuameniaInstances_Read")]
    [HttpPost]
    public IActionResult StopMdnsScan()
    {
        _mdnsScanService.StopScan();
        return NoContent();
    }



    [Authorize(Policy = "QuameniaInstances_Read")]
    [HttpGet]
    public ActionResult<IEnumerable<QuameniaInstanceMdnsDto>> GetMdnsDiscoveredInstances()
    {
        // ToList copies the last discovered set into a list, so the response holds a snapshot of
        // that set.
        return _mdnsScanService.GetLastDiscovered().ToList();
    }


    [Authorize(Policy = "QuameniaInstances_Read")]
    [HttpGet("{id:long}")]
    [AllowDisabledCore]
    public async Task<ActionResult<QuameniaInstanceModel>> GetItem(long id)
    {
        // Eager-loads the audio network configurations through their junction rows, plus the
        // interfaces and both device lists, so the returned model carries them.
        var quameniaInstanceItem = await _context.QuameniaInstance
            .Include(instance => instance.AudioNetworkConfigurations)
            .ThenInclude(junction => junction.AudioNetworkConfiguration)
            .Include(instance => instance.NetworkInterfaces)
            .Include(instance => instance.InputAudioDevices)
            .Include(instance => instance.OutputAudioDevices)
            .FirstOrDefaultAsync(instance => instance.Id == id)
            ;

        // An instance the caller may not see gets the same 404 as a missing one, so the response
        // doesn't show whether the id exists.
        if (quameniaInstanceItem is null || !(await this.Access(_context).VisibleInstanceIdsAsync()).Contains(id))
        {
            return NotFound();
        }

        return quameniaInstanceItem;
    }

    /// <summary>
    /// The ?? chain returns the first non-null message: the gRPC URI is checked first, then the
    /// PTP, audio and SDP addresses. Null means all four checks passed.
    /// </summary>
    private static string? Ipv6Problem(QuameniaInstanceModel instance) =>
        NetworkPolicy.RejectIpv6Uri(instance.GrpcUri)
        ?? NetworkPolicy.RejectIpv6(instance.PtpInterfaceAddress)
        ?? NetworkPolicy.RejectIpv6(instance.AudioInterfaceAddress)
        ?? NetworkPolicy.RejectIpv6(instance.SdpAddress);

    [Authorize(Policy = "QuameniaInstances_Write")]
    [HttpPost]
    public async Task<ActionResult<InstancePostItemResponseDto>> PostItem([FromBody] QuameniaInstanceModel QuameniaInstanceItem)
    {
        // The property pattern binds problem only when Ipv6Problem returned a non-null message.
        if (Ipv6Problem(QuameniaInstanceItem) is { } problem)
        {
            return BadRequest(problem);
        }
        
        // Duplicates are found by exact equality on GrpcUri, so a URI written in a different form
        // does not match.
        var existingQuameniaInstances = await _context.QuameniaInstance.FirstOrDefaultAsync(i => i.GrpcUri == QuameniaInstanceItem.GrpcUri);

        if (existingQuameniaInstances != null)
        {
            _logger.LogInformation("Instance with GrpcUri {GrpcUri} already exists", QuameniaInstanceItem.GrpcUri);
            return Conflict(new { message = $"Instance with gRPC URI '{QuameniaInstanceItem.GrpcUri}' is already registered" });
        }

        // Reported in the response so the client can tell whether the stored values came from the
        // core or from the submitted form.
        var retrievedSettingsFromInstance = false;
        try
        {
            // Any failure here, including an unreachable core, lands in the bare catch below, and
            // creation carries on with the submitted values.
            Protos.SystemSettings systemSettings = await GetConfigurationFromGrpcServer(QuameniaInstanceItem.GrpcUri);

            retrievedSettingsFromInstance = true;
            // For a new record without an Id, PanelCapabilities gives null, so the panel settings
            // are read without a capability report.
            ApplyRetrievedSettings(QuameniaInstanceItem, systemSettings, PanelCapabilities(QuameniaInstanceItem.Id));
        }
        catch
        {
            _logger.LogInformation("could not get the settings from the instance on crate");
        }

        if (QuameniaInstanceItem.LogFile is null)
        {
            // An absent log file is stored as an empty string.
            QuameniaInstanceItem.LogFile = "";
        }

        // A CA certificate sent in the body is discarded, so a client cannot set it on create.
        QuameniaInstanceItem.TlsCaCertificatePem = null;
        // Join the instance to the default CA, if there is one.
        QuameniaInstanceItem.CertificateAuthorityId = await _context.CertificateAuthority
            .Where(c => c.IsDefault).Select(c => (long?)c.Id).FirstOrDefaultAsync();
        _context.QuameniaInstance.Add(QuameniaInstanceItem);
        // Saving before the partition calls lets the database assign Id, which the Id!.Value below
        // depends on.
        await _context.SaveChangesAsync();
        // The partition choice depends on whether the "partitions" feature is shown, and the
        // instance is added to the partition that PartitionForNewInstanceAsync returns.
        bool partitionsVisible = await FeatureVisibility.IsShownAsync(_context, "partitions");
        long partitionId = await Partitions.PartitionForNewInstanceAsync(_context, partitionsVisible);
        await Partitions.AddInstanceAsync(_context, partitionId, QuameniaInstanceItem.Id!.Value);

        // Workers are notified only after the row and its partition membership are saved.
        await NotifyWorkers(CrudOperation.Create, QuameniaInstanceItem);

        return CreatedAtAction("PostItem", new { id = QuameniaInstanceItem.Id }, new InstancePostItemResponseDto
        {
            Instance = QuameniaInstanceItem,
            RetrievedSettingsFromInstance = retrievedSettingsFromInstance
        });
    }


    [Authorize(Policy = "QuameniaInstances_Write")]
    [HttpPut("{id:long}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] QuameniaInstanceModel QuameniaInstanceItem)
    {
        // The route id and the body's Id must match, or the request is rejected before any access
        // check.
        if (id != QuameniaInstanceItem.Id)
        {
            return BadRequest();
        }

        // As in GetItem, an instance the caller can't see is reported as not found.
        if (!(await this.Access(_context).VisibleInstanceIdsAsync()).Contains(id))
        {
            return NotFound();
        }

        if (Ipv6Problem(QuameniaInstanceItem) is { } problem)
        {
            return BadRequest(problem);
        }

        if (QuameniaInstanceItem.LogFile is null)
        {
            QuameniaInstanceItem.LogFile = "";
        }

        // The port range has to contain at least one event's worth of ports, or the scheduler's
        // allocator has nothing to allocate and no panel endpoint to hand a caller.
        if (QuameniaInstanceItem.SchedulerPortRangeStart < 1
            || QuameniaInstanceItem.SchedulerPortRangeEnd > 65535
            || QuameniaInstanceItem.SchedulerPortRangeEnd - QuameniaInstanceItem.SchedulerPortRangeStart + 1 < 32)
        {
            return BadRequest($"The scheduler port range must lie within 1-65535 and span at least {32} ports, enough for one event.");
        }

        // These columns are not taken from the form: they keep the values stored in the database.
        _context.Entry(QuameniaInstanceItem).State = EntityState.Modified;
        _context.Entry(QuameniaInstanceItem).Property(x => x.NmosAuthSecret).IsModified = false;
        _context.Entry(QuameniaInstanceItem).Property(x => x.TlsCaCertificatePem).IsModified = false;
        _context.Entry(QuameniaInstanceItem).Property(x => x.GrpcTlsActive).IsModified = false;
        _context.Entry(QuameniaInstanceItem).Property(x => x.GrpcApiKey).IsModified = false;
        _context.Entry(QuameniaInstanceItem).Property(x => x.GrpcApiKeyId).IsModified = false;
        _context.Entry(QuameniaInstanceItem).Property(x => x.CertificateAuthorityId).IsModified = false;
        _context.Entry(QuameniaInstanceItem).Property(x => x.MeshCoreId).IsModified = false;
        _context.Entry(QuameniaInstanceItem).Property(x => x.PublicIpAddress).IsModified = false;
        _context.Entry(QuameniaInstanceItem).Property(x => x.PublicIpRetrievedAt).IsModified = false;
        _context.Entry(QuameniaInstanceItem).Property(x => x.CloudPlatform).IsModified = false;

        try
        {
            await _context.SaveChangesAsync();
            // Runs only after a successful save, and is followed by the worker notification with
            // the updated record.
            await RefreshCoreTrust(id);
            await NotifyWorkers(CrudOperation.Update, QuameniaInstanceItem);
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency failure on a row that no longer exists becomes 404. Any other
            // concurrency failure is rethrown.
            if (!QuameniaInstancesItemExists(id))
            {
                return NotFound();
            }
            else
            {
                throw;
            }
        }

        return NoContent();
    }

    /// <summary>
    /// Write everything the core reports into the instance record's columns. Internal rather
    /// than private, so a test can drive it from a fake settings message.
    /// </summary>
    internal static void ApplyRetrievedSettings(QuameniaInstanceModel instance, Protos.SystemSettings systemSettings,
        CoreCapabilityReport? capabilities)
    {
        instance.AudioDriftPackets = (int)systemSettings.AudioDriftPackets;
        instance.AudioInterfaceAddress = systemSettings.AudioInterfaceAddress;
        // The provider string is passed through RetiredAudioProviders.Normalize instead of being
        // copied as reported.
        instance.AudioProvider = RetiredAudioProviders.Normalize(systemSettings.AudioProvider);
        instance.IgnoreMasterClock = systemSettings.IgnoreMasterClock;
        instance.LogFile = systemSettings.LogFile;
        instance.LogLevel = systemSettings.LogLevel;
        instance.MulticastTtl = (int)systemSettings.MulticastTtl;
        instance.PtpDomain = (int)systemSettings.Domain;
        instance.PtpInterfaceAddress = systemSettings.PtpInterfaceAddress;
        instance.RpcPort = (int)systemSettings.RpcPort;
        // The mode that decides how legacy panel settings are read comes from both the capability
        // report, which may be null, and the settings message.
        WebPanelSupport.ReadLegacyPanelSettings(WebPanelSupport.ModeOf(capabilities, systemSettings), instance, systemSettings);
        instance.SyncInterval = (int)systemSettings.SyncInterval;
        instance.SdpAddress = systemSettings.SdpAddress;
        instance.SdpPort = (int)systemSettings.SdpPort;
        // NMOS and persistence settings are copied by their own helpers, which are also given the
        // whole settings message.
        ApplyCoreNmosSettings(instance, systemSettings);
        ApplyCorePersistence(instance, systemSettings);

        ReadSchedulerPortRange(systemSettings, instance);

        // markInitialized is false here, so the playout helper is told not to mark the playout
        // settings as initialized while importing.
        ApplyCorePlayoutSettings(instance, systemSettings, markInitialized: false);
        // The DSCP and AVB helpers change only the fields the core reports, so any others keep the
        // values already on the instance.
        ReadAvbSettings(systemSettings, instance);
        ReadDscp(systemSettings, instance);
    }

    /// <summary>
    /// The core's DSCP marks. An older core does not report them, so only present values
    /// replace the panel's current settings.
    /// </summary>
    private static void ReadDscp(Protos.SystemSettings source, QuameniaInstanceModel instance)
    {
        // For example, a core that leaves out the audio mark leaves AudioDscp at whatever the
        // submitted record carried.
        if (source.HasAudioDscp) instance.AudioDscp = (int)source.AudioDscp;
        if (source.HasVideoDscp) instance.VideoDscp = (int)source.VideoDscp;
    }

    /// <summary>
    /// The core's AVB interface and gPTP settings. Older cores do not report these fields,
    /// so only present values replace the panel's current settings.
    /// </summary>
    private static void ReadAvbSettings(Protos.SystemSettings source, QuameniaInstanceModel instance)
    {
        // Each Has check is done on its own, so a core can report some of the gPTP fields and omit
        // others.
        if (source.HasAvbInterfaceName) instance.AvbInterfaceName = source.AvbInterfaceName;
        if (source.HasGptpEnabled) instance.GptpEnabled = source.GptpEnabled;
        if (source.HasGptpPriority1) instance.GptpPriority1 = (int)source.GptpPriority1;
        if (source.HasGptpPriority2) instance.GptpPriority2 = (int)source.GptpPriority2;
        if (source.HasGptpDomain) instance.GptpDomain = (int)source.GptpDomain;
    }

    /// <summary>
    /// The report for an instance that already has an id, and null when the id is null, as for a
    /// record not yet saved.
    /// </summary>
    private CoreCapabilityReport? PanelCapabilities(long? instanceId)
    {
        return instanceId is long liveInstanceId ? _coreCapabilities.Get(liveInstanceId) : null;
    }
}
