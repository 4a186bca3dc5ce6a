/*
 * Serves HTTP endpoints for registered cores: reading and refreshing a core's capability report,
 * starting, stopping and listing mDNS discovery, and reading, creating and updating instance
 * records. On create, the controller first asks the core for its settings over gRPC and copies
 * them onto the submitted model through ApplyRetrievedSettings, which fans out to the smaller
 * Apply and Read helpers; if that call fails, the model is stored as submitted. Create and update
 * both save to the database before notifying workers, and update also restores core trust in
 * between. ApplyAdminOwnedSettings maps the other way, from the stored model onto an outgoing
 * SystemSettings message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia;
using ValbeLia.ChannelModels;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    [RequiresOperableCore]
    public partial class AtherInstanceController(
        AppDbContext context,
        ChannelWriter<AtherInstanceControllerToGrpcWorker> InstanceControllerToGrpcWorker,
        ILogger<AtherInstanceController> logger,
        AtherInstanceManager atherInstanceManager,
        GrpcWorker grpcWorker,
        ValbeLia.Services.QuameniaInstanceMdnsScanService mdnsScanService,
        LiveStreamViewers liveStreamViewers,
        GrpcCredentialProvisioner credentialProvisioner,
        ValbeLia.Compatibility.CoreCapabilityRegistry coreCapabilities,
        AdminIdentityService adminIdentity,
        CoreControllerService coreController,
        CoreAccessMonitor coreAccess,
        AdminDirectoryService adminDirectory,
        ActiveCoreResolver activeCores) : ControllerBase
    {
        /// <summary>
        /// Each injected service is kept in a readonly field. ASP.NET Core creates controllers per
        /// request by default, so these instances serve one request.
        /// </summary>
        private readonly AppDbContext _context = context;
        private readonly ChannelWriter<AtherInstanceControllerToGrpcWorker> _instanceControllerToGrpcWorker = InstanceControllerToGrpcWorker;
        private readonly ILogger<AtherInstanceController> _logger = logger;
        private readonly AtherInstanceManager _atherInstanceManager = atherInstanceManager;
        private readonly GrpcWorker _grpcWorker = grpcWorker;
        private readonly ValbeLia.Services.QuameniaInstanceMdnsScanService _mdnsScanService = mdnsScanService;
        private readonly LiveStreamViewers _liveStreamViewers = liveStreamViewers;
        private readonly GrpcCredentialProvisioner _credentialProvisioner = credentialProvisioner;
        private readonly ValbeLia.Compatibility.CoreCapabilityRegistry _coreCapabilities = coreCapabilities;
        private readonly AdminIdentityService _adminIdentity = adminIdentity;
        private readonly CoreControllerService _coreController = coreController;
        private readonly CoreAccessMonitor _coreAccess = coreAccess;
        private readonly AdminDirectoryService _adminDirectory = adminDirectory;
        private readonly ActiveCoreResolver _activeCores = activeCores;

        private const string PartyLineMembersStream = "party-line-members";
        private const string NetworkInterfacesStream = "network-interfaces";
        private const string SipStatusStream = "sip-status";
        private const string IncomingCallsStream = "incoming-calls";
        private const string DtmfStream = "dtmf";
        /// <summary>
        /// A gRPC full method name in package.Service/Method form.
        /// </summary>
        private const string SetRpcPortRpc = "audio_worker.SystemService/SetRpcPort";
        private const string SetRpcPortUnsupported = "This core can't change its RPC port while running. Update the core, or change rpc_port in its config file and restart it.";

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        [AllowDisabledCore]
        public async Task<ActionResult<CoreCapabilitiesDto>> GetCapabilities(long id, CancellationToken cancellationToken)
        {
            // The existence check comes first, so an unknown id returns 404 instead of building a
            // capabilities DTO for a core that isn't registered.
            var exists = await _context.AtherInstance.AnyAsync(i => i.Id == id, cancellationToken);
            if (!exists) return NotFound();

            // This reads whatever the registry currently holds for the id. The core is not
            // contacted here.
            var hello = _coreCapabilities.Get(id);
            return CoreCapabilitiesDto.From(id, hello);
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost("{id:long}")]
        [AllowDisabledCore]
        public async Task<ActionResult<CoreCapabilitiesDto>> RefreshCapabilities(long id, CancellationToken cancellationToken)
        {
            var exists = await _context.AtherInstance.AnyAsync(i => i.Id == id, cancellationToken);
            if (!exists) return NotFound();

            var client = _atherInstanceManager.GetClient(id);
            // A missing or dead client returns 503 before any RPC is attempted, so a refresh only
            // ever runs over a live channel.
            if (client is null || !client.IsAlive)
                return StatusCode(StatusCodes.Status503ServiceUnavailable, "The core is not connected, so its capabilities can't be checked.");

            // The request's cancellation token is passed through, so an aborted HTTP request also
            // cancels the capability query to the core.
            var hello = await _coreCapabilities.RefreshAsync(id, client.Channel, cancellationToken);
            return CoreCapabilitiesDto.From(id, hello);
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost]
        public IActionResult StartMdnsScan()
        {
            // Returns 204 straight away. Results are read later through
            // GetMdnsDiscoveredInstances.
            _mdnsScanService.StartScan();
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpPost]
        public IActionResult StopMdnsScan()
        {
            _mdnsScanService.StopScan();
            return NoContent();
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public ActionResult<IEnumerable<ValbeLia.WebServer.Models.QuameniaInstanceMdnsDto>> GetMdnsDiscoveredInstances()
        {
            // ToList builds a new list, so the response is serialized from a snapshot of the last
            // results.
            var instances = _mdnsScanService.GetLastDiscovered().ToList();
            return instances;
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        [AllowDisabledCore]
        public async Task<ActionResult<AtherInstanceModel>> GetItem(long id)
        {
            // The Include calls load the related collections in the same query, so the returned
            // model carries them. ThenInclude reaches through each junction row to its
            // configuration.
            var instanceItem = await _context.AtherInstance
                .Include(instance => instance.AudioNetworkConfigurations)
                    .ThenInclude(junction => junction.AudioNetworkConfiguration)
                .Include(instance => instance.NetworkInterfaces)
                .Include(instance => instance.InputAudioDevices)
                .Include(instance => instance.OutputAudioDevices)
                .FirstOrDefaultAsync(instance => instance.Id == id);

            if (instanceItem == null)
                return NotFound();

            return instanceItem;
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<ActionResult<InstancePostItemResponseDto>> PostItem([FromBody] AtherInstanceModel AtherInstanceItem)
        {
            // Duplicates are detected only by an exact GrpcUri match, which yields 409 with the
            // conflicting URI.
            var instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.GrpcUri == AtherInstanceItem.GrpcUri);
            if (instance != null)
            {
                _logger.LogInformation("Instance with GrpcUri {GrpcUri} already exists", AtherInstanceItem.GrpcUri);
                return Conflict(new { message = $"Instance with gRPC URI '{AtherInstanceItem.GrpcUri}' is already registered" });
            }
            // New instance - try to get settings from instance
            var retrievedSettingsFromInstance = false;
            // Any exception from the gRPC fetch or from applying its result is swallowed, and the
            // instance is still created. The flag is set once the fetch returns, before the
            // settings are applied.
            try
            {
                var systemSettings = await GetConfigurationFromGrpcServer(AtherInstanceItem.GrpcUri);
                retrievedSettingsFromInstance = true;
                ApplyRetrievedSettings(AtherInstanceItem, systemSettings, PanelCapabilities(AtherInstanceItem.Id));
            }
            catch
            {
                _logger.LogInformation("could not get the settings from the instance on crate");
            }
            // This is a new instance, default configurations
            AtherInstanceItem.LogFile ??= "";
            // Any CA certificate sent in the body is discarded for a new instance.
            AtherInstanceItem.TlsCaCertificatePem = null;

            // Seed the freshly created instance's CA to the current default.
            AtherInstanceItem.CertificateAuthorityId =
                await _context.CertificateAuthority
                    .Where(c => c.IsDefault)
                    .Select(c => (long?)c.Id)
                    .FirstOrDefaultAsync();

            // Saving before NotifyWorkers means workers receive the database-generated Id.
            _context.AtherInstance.Add(AtherInstanceItem);
            await _context.SaveChangesAsync();
            await NotifyWorkers(CrudOperation.Create, AtherInstanceItem);
            return CreatedAtAction(nameof(PostItem), new { id = AtherInstanceItem.Id }, new InstancePostItemResponseDto
            {
                Instance = AtherInstanceItem,
                RetrievedSettingsFromInstance = retrievedSettingsFromInstance
            });
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPut("{id:long}")]
        public async Task<IActionResult> PutItem(long id, [FromBody] AtherInstanceModel AtherInstanceItem)
        {
            // A body whose Id differs from the route id returns 400, so the URL and payload always
            // name the same record.
            if (id != AtherInstanceItem.Id)
                return BadRequest();
            // Instances the caller can't see return 404, the same answer as a missing id, so the
            // caller can't tell a hidden instance from one that doesn't exist.
            if (!(await this.Access(_context).VisibleInstanceIdsAsync()).Contains(id))
                return NotFound();
            AtherInstanceItem.LogFile ??= "";
            // The range is inclusive. Start 5000 and end 5031 give 5031-5000+1 = 32 ports and
            // pass, while end 5030 gives 31 and is rejected. A start above the end gives a
            // negative span, which also fails.
            if (AtherInstanceItem.SchedulerPortRangeStart < 1
                || AtherInstanceItem.SchedulerPortRangeEnd > 65535
                || AtherInstanceItem.SchedulerPortRangeEnd - AtherInstanceItem.SchedulerPortRangeStart + 1 < 32)
            {
                return BadRequest("The scheduler port range must lie within 1-65535 and span at least 32 ports, enough for one event.");
            }

            // Marking the whole entity Modified writes every column from the request body. The
            // lines below exempt the listed properties so they keep their database values.
            _context.Entry(AtherInstanceItem).State = EntityState.Modified;
            // These fields only rotate when the corresponding rotation action fires.
            // Don't let a settings save clobber a rotation that just happened.
            _context.Entry(AtherInstanceItem).Property(x => x.NmosAuthSecret).IsModified = false;
            _context.Entry(AtherInstanceItem).Property(x => x.TlsCaCertificatePem).IsModified = false;
            _context.Entry(AtherInstanceItem).Property(x => x.GrpcTlsActive).IsModified = false;
            _context.Entry(AtherInstanceItem).Property(x => x.GrpcApiKey).IsModified = false;
            _context.Entry(AtherInstanceItem).Property(x => x.GrpcApiKeyId).IsModified = false;
            _context.Entry(AtherInstanceItem).Property(x => x.CertificateAuthorityId).IsModified = false;
            _context.Entry(AtherInstanceItem).Property(x => x.MeshCoreId).IsModified = false;
            _context.Entry(AtherInstanceItem).Property(x => x.PublicIpAddress).IsModified = false;
            _context.Entry(AtherInstanceItem).Property(x => x.PublicIpRetrievedAt).IsModified = false;

            try
            {
                // The save must succeed before trust is restored and workers are notified, so both
                // act on the persisted row.
                await _context.SaveChangesAsync();
                // The save may have changed what the instance should trust (its mesh
                // role now differs) — apply that without needing a full reconnect.
                await RestoreCoreTrustAsync(id);
                await NotifyWorkers(CrudOperation.Update, AtherInstanceItem);
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency failure becomes 404 only when the row no longer exists. Any other
                // concurrency conflict is rethrown.
                if (!AtherInstancesItemExists(id))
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

        // Copies settings reported by a core onto our instance model.
        internal static void ApplyRetrievedSettings(AtherInstanceModel instance, SystemSettings systemSettings, ValbeLia.Compatibility.CoreCapabilityReport? capabilities)
        {
            // The explicit int casts narrow the message's numeric fields to the model's int
            // properties.
            instance.AudioDriftPackets = (int)systemSettings.AudioDriftPackets;
            instance.AudioInterfaceAddress = systemSettings.AudioInterfaceAddress;
            instance.AudioProvider = systemSettings.AudioProvider;
            instance.IgnoreMasterClock = systemSettings.IgnoreMasterClock;
            instance.LogFile = systemSettings.LogFile;
            instance.LogLevel = systemSettings.LogLevel;
            instance.MulticastTtl = (int)systemSettings.MulticastTtl;
            instance.PtpDomain = (int)systemSettings.Domain;
            instance.PtpInterfaceAddress = systemSettings.PtpInterfaceAddress;
            instance.RpcPort = (int)systemSettings.RpcPort;
            // Which legacy panel fields get read depends on the mode derived from the capability
            // report and the reported settings.
            ValbeLia.Compatibility.WebPanelSupport.ReadLegacyPanelSettings(
                ValbeLia.Compatibility.WebPanelSupport.ModeOf(capabilities, systemSettings),
                instance,
                systemSettings);
            instance.SyncInterval = (int)systemSettings.SyncInterval;
            instance.SdpAddress = systemSettings.SdpAddress;
            instance.SdpPort = (int)systemSettings.SdpPort;
            // The helpers below only overwrite optional fields the core actually reports, so
            // values already on the model survive when a field is absent.
            ApplyCoreNmosSettings(instance, systemSettings);
            ApplyCorePersistence(instance, systemSettings);
            ReadSchedulerPortRange(systemSettings, instance);
            // Passing false means a reported playout delay is always copied, even when the core is
            // in auto mode.
            ApplyCorePlayoutSettings(instance, systemSettings, keepConfiguredPlayoutDelay: false);
        }

        /// <summary>
        /// A null id yields no report. Otherwise the registry's current entry for that id is
        /// returned.
        /// </summary>
        private ValbeLia.Compatibility.CoreCapabilityReport? PanelCapabilities(long? instanceId)
            => instanceId is long id ? _coreCapabilities.Get(id) : null;

        // The settings the server holds a value for and the core applies as-is.
        private static void ApplyAdminOwnedSettings(SystemSettings target, AtherInstanceModel instance, ValbeLia.Compatibility.WebPanelMode panelMode)
        {
            target.AudioDriftPackets = instance.AudioDriftPackets;
            target.AudioInterfaceAddress = instance.AudioInterfaceAddress;
            target.AudioProvider = instance.AudioProvider;
            target.Domain = instance.PtpDomain;
            target.IgnoreMasterClock = instance.IgnoreMasterClock;
            target.PlayoutDelayMs = instance.PlayoutDelayMs;
            // A null LogFile is sent as an empty string.
            target.LogFile = instance.LogFile ?? "";
            target.LogLevel = instance.LogLevel;
            target.MulticastTtl = instance.MulticastTtl;
            target.ForwardingLeadMs = instance.ForwardingLeadMs;
            target.ResyncThresholdMs = instance.ResyncThresholdMs;
            target.EarlyWindowMs = instance.EarlyWindowMs;
            target.PlayoutDelayAuto = instance.PlayoutDelayAuto;
            target.PtpInterfaceAddress = instance.PtpInterfaceAddress;
            target.RpcPort = instance.RpcPort;
            // Whether the WebSocket, HTTP and WebRTC ports are sent depends on the panel mode.
            ValbeLia.Compatibility.WebPanelSupport.AddLegacyPanelSettings(panelMode, target, instance.WsPort, instance.HttpPort, instance.WebRtcUdpPort);
            target.SyncInterval = instance.SyncInterval;
            target.SdpAddress = instance.SdpAddress;
            target.SdpPort = instance.SdpPort;
            target.NmosEnabled = instance.NmosEnabled;
            target.NmosPort = instance.NmosPort;
            target.NmosEventsPort = instance.NmosEventsPort;
            target.NmosUseTls = instance.NmosUseTls;
            target.NmosAuthRequired = instance.NmosAuthRequired;
            target.NmosControllerEnabled = instance.NmosControllerEnabled;
            target.NmosControllerFacadePort = instance.NmosControllerFacadePort;
            // An empty or null secret leaves the target's secret as it was, so a blank value on
            // the model never overwrites the core's secret.
            if (!string.IsNullOrEmpty(instance.NmosAuthSecret))
                target.NmosAuthSecret = instance.NmosAuthSecret;
            // Nullable settings are only assigned when the model has a value. Left unassigned, the
            // optional fields stay absent from the message.
            if (instance.PersistConfiguration is bool persist)
                target.PersistConfiguration = persist;
            if (instance.SipPort is int sipPort)
                target.SipPort = sipPort;
            target.SchedulerPortRangeStart = instance.SchedulerPortRangeStart;
            target.SchedulerPortRangeEnd = instance.SchedulerPortRangeEnd;
        }

        // Older cores may not report a range yet, so only read one they actually have.
        private static void ReadSchedulerPortRange(SystemSettings source, AtherInstanceModel instance)
        {
            // Both ends must be present. If only one is reported, the model keeps its existing
            // range rather than mixing old and new ends.
            if (!source.HasSchedulerPortRangeStart || !source.HasSchedulerPortRangeEnd)
                return;
            instance.SchedulerPortRangeStart = (int)source.SchedulerPortRangeStart;
            instance.SchedulerPortRangeEnd = (int)source.SchedulerPortRangeEnd;
        }

        private static void ApplyCorePersistence(AtherInstanceModel instance, SystemSettings source)
        {
            // Older cores cannot have an explicit setting yet.
            instance.PersistConfiguration = source.HasPersistConfiguration ? source.PersistConfiguration : null;
            instance.SipPort = source.HasSipPort ? (int)source.SipPort : null;
        }

        private static void ApplyCorePlayoutSettings(
            AtherInstanceModel instance,
            SystemSettings source,
            bool keepConfiguredPlayoutDelay)
        {
            // The auto flag is always copied, even when no delay value accompanies it.
            instance.PlayoutDelayAuto = source.PlayoutDelayAuto;
            // The delay is copied when reported, unless the caller asked to keep the configured
            // value and the core is in auto mode. For example, with keep=true and auto=true the
            // model's delay stays. With keep=true and auto=false, or with keep=false, the core's
            // value is taken.
            if (source.HasPlayoutDelayMs && (!keepConfiguredPlayoutDelay || !source.PlayoutDelayAuto))
                instance.PlayoutDelayMs = (int)source.PlayoutDelayMs;
            // The three timing values are each copied only when present, so unreported ones keep
            // the model's current values.
            if (source.HasForwardingLeadMs)
                instance.ForwardingLeadMs = (int)source.ForwardingLeadMs;
            if (source.HasResyncThresholdMs)
                instance.ResyncThresholdMs = (int)source.ResyncThresholdMs;
            if (source.HasEarlyWindowMs)
                instance.EarlyWindowMs = (int)source.EarlyWindowMs;
        }
    }
}
