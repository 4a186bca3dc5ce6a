/*
 * Brings a newly started core into admin in separate steps keyed by its instance id. RegisterAsync
 * finds or creates the core's row, polling the core over gRPC for its settings. It then links the
 * row to a configuration and waits until admin holds a live client for it. LicenseAsync writes the
 * core's allocation and pushes its assignments, and JoinAsync adds cluster membership and
 * re-applies the configuration. AdvertiseAsync sends the WebRTC address through the client that
 * RegisterAsync waited for. Each method that touches the database opens its own scope, so no
 * tracked entities carry over between calls.
 */
using System.Threading.Channels;
using Microsoft.EntityFrameworkCore;
using ValbeLia.ChannelModels;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.Controllers;

namespace ValbeLia.Services.Autoscale;

/// <summary>
///     What a new core has to be before admin sends it anything - a row, a connection, a place in
///     the intramesh, a licence.
/// </summary>
public sealed class CoreOnboarding : ICoreOnboarding
{
    /// <summary>
    /// Each method creates its own scope from this, so every call gets a fresh AppDbContext.
    /// </summary>
    private readonly IServiceScopeFactory _scopeFactory;

    /// <summary>
    /// RegisterAsync polls this for the new core's client, and AdvertiseAsync requires a client
    /// from it.
    /// </summary>
    private readonly AtherInstanceManager _instances;

    /// <summary>
    /// Gets a Create message only when RegisterAsync inserts a new row.
    /// </summary>
    private readonly ChannelWriter<AtherInstanceControllerToGrpcWorker> _workers;

    private readonly ILogger<CoreOnboarding> _logger;

    public CoreOnboarding(IServiceScopeFactory scopeFactory,
        AtherInstanceManager instances,
        ChannelWriter<AtherInstanceControllerToGrpcWorker> workers,
        ILogger<CoreOnboarding> logger)
    {
        _scopeFactory = scopeFactory;
        _instances = instances;
        _workers = workers;
        _logger = logger;
    }

    /// <summary>
    /// One deadline covers both the settings polling and the connection wait. With a 60 s timeout
    /// and settings that take 50 s to arrive, the client must be alive within about 10 s more.
    /// Registering a grpcUri that already has a row reuses that row: settings are not fetched and
    /// no Create message is sent, but the link and the connection wait still run.
    /// </summary>
    public async Task<long> RegisterAsync(string name, string grpcUri, long configurationId, TimeSpan timeout,
        CancellationToken ct)
    {
        DateTimeOffset deadline = DateTimeOffset.UtcNow + timeout;

        using (IServiceScope scope = _scopeFactory.CreateScope())
        {
            AppDbContext context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

            // The gRPC URI is what identifies an already registered core.
            AtherInstanceModel? instance = await context.AtherInstance.FirstOrDefaultAsync(i => i.GrpcUri == grpcUri, ct);
            if (instance is null)
            {
                SystemSettings? settings = null;
                Exception? last = null;
                // The deadline is checked before each attempt, so a zero or negative timeout makes
                // no attempt and the exception then has no cause to report.
                while (settings is null && DateTimeOffset.UtcNow < deadline)
                {
                    try
                    {
                        settings = await AtherInstanceController.GetConfigurationFromGrpcServer(grpcUri);
                    }
                    catch (Exception e) when (e is not OperationCanceledException)
                    {
                        last = e;
                        await Task.Delay(TimeSpan.FromSeconds(3), ct);
                    }
                }

                if (settings is null)
                {
                    throw new InvalidOperationException($"{name} didn't answer at {grpcUri}: {last?.Message}");
                }

                // These are starting values; the next call may replace some of them with what the
                // core reported.
                instance = new AtherInstanceModel
                {
                    Id = null,
                    Name = name,
                    GrpcUri = grpcUri,
                    InstanceType = default,
                    PtpInterfaceAddress = "",
                    AudioInterfaceAddress = "",
                    PtpDomain = 0,
                    SyncInterval = 0,
                    AudioRecordingLength = 60,
                    AudioRecordingFilePathTemplate = "",
                    MulticastTtl = 32,
                    IgnoreMasterClock = true,
                    RpcPort = 50051,
                    WsPort = 0,
                    HttpPort = 0,
                    WebRtcUdpPort = 0,
                    LogFile = "",
                    LogLevel = 2,
                    AudioProvider = "",
                    AudioDriftPackets = 0,
                    InboundJitterMs = 10,
                    OutboundJitterMs = 10,
                    SdpAddress = "239.255.255.255",
                    SdpPort = 9875
                };
                AtherInstanceController.ApplyRetrievedSettings(instance, settings, null);
                // Keeps LogFile non-null if the retrieved settings cleared it.
                instance.LogFile ??= "";
                instance.TlsCaCertificatePem = null;
                // If no authority is marked default, FirstOrDefaultAsync stores the id type's
                // default value.
                instance.CertificateAuthorityId = await context.CertificateAuthority
                    .Where(c => c.IsDefault)
                    .Select(c => c.Id)
                    .FirstOrDefaultAsync(ct);

                context.AtherInstance.Add(instance);
                // Saving first means instance.Id is filled in before the worker receives the
                // instance.
                await context.SaveChangesAsync(ct);

                await _workers.WriteAsync(new AtherInstanceControllerToGrpcWorker
                {
                    CrudOperation = CrudOperation.Create,
                    AtherInstance = instance
                }, ct);

                AtherInstanceModel added = instance;
                LoggerExtensions.LogInformation(_logger, "Autoscaling: registered {Name} at {Uri} as instance {Id}", name, grpcUri, added.Id);
            }

            // Id is set in both cases, because the row was either read from the database or just
            // saved.
            long instanceId = instance.Id!.Value;

            // The configuration the core joined has to be in its link-candidate set, or no MASTER it
            // describes will ever reach it.
            bool linked = await context.AtherInstanceAudioNetworkConfiguration.AnyAsync(
                j => j.AtherInstanceModelId == instanceId && j.AudioNetworkConfigurationModelId == configurationId, ct);
            // The existence check keeps repeated registrations from adding duplicate link rows.
            if (!linked)
            {
                context.AtherInstanceAudioNetworkConfiguration.Add(new AtherInstanceAudioNetworkConfigurationModel
                {
                    Id = null,
                    AtherInstanceModelId = instanceId,
                    AudioNetworkConfigurationModelId = configurationId
                });
                await context.SaveChangesAsync(ct);
            }

            while (true)
            {
                AudioEngineGrpcClient? client = _instances.GetClient(instanceId);
                // A live client counts as success even if the deadline has already passed, because
                // this check runs before the timeout check.
                if (client is not null && client.IsAlive)
                {
                    break;
                }

                if (DateTimeOffset.UtcNow > deadline)
                {
                    throw new TimeoutException($"Admin couldn't connect to {name}.");
                }

                // Cancellation during the wait throws from Task.Delay.
                await Task.Delay(TimeSpan.FromSeconds(2), ct);
            }

            return instanceId;
        }
    }

    /// <summary>
    /// Throws if the cluster, its configuration or a global master is missing. It also throws if
    /// nothing could be delivered.
    /// </summary>
    public async Task LicenseAsync(long clusterId, long instanceId, IReadOnlyDictionary<string, int> template,
        CancellationToken ct)
    {
        using IServiceScope scope = _scopeFactory.CreateScope();
        AppDbContext context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        IntrameshClusterModel cluster = await context.IntrameshCluster.AsNoTracking()
            .FirstAsync(c => c.Id == clusterId, ct);
        AudioNetworkConfigurationModel nc = await context.AudioNetworkConfiguration.AsNoTracking()
            .FirstAsync(c => c.Id == cluster.AudioNetworkConfigurationModelId, ct);

        // Uses the configuration's own profile, or otherwise the default profile that
        // EnsureDefaultAsync provides.
        long profileId = nc.LicenseProfileModelId
                         ?? (await LicenseProfileService.EnsureDefaultAsync(context, ct)).Id!.Value;

        MasterLicenseModel? master = await LicenseProfileService.GlobalMasterAsync(context, ct)
                                     ?? throw new InvalidOperationException("There is no licence to give the new core.");

        // Copies the template and forces one core whatever it says. For example,
        // {"x":4,"intramesh_cores":3} becomes {"x":4,"intramesh_cores":1}.
        Dictionary<string, int> quantities =
            new(template, StringComparer.Ordinal) { ["intramesh_cores"] = 1 };

        // An allocation that already exists for this profile and instance is overwritten rather
        // than duplicated.
        LicenseProfileAllocationModel? existing = await context.LicenseProfileAllocation
            .FirstOrDefaultAsync(a => a.LicenseProfileModelId == profileId && a.AtherInstanceModelId == instanceId, ct);

        string data = LicenseItems.Serialize(LicenseItems.CleanAllocation(quantities));
        if (existing is null)
        {
            context.LicenseProfileAllocation.Add(new LicenseProfileAllocationModel
            {
                Id = null,
                LicenseProfileModelId = profileId,
                AtherInstanceModelId = instanceId,
                QUANTITIES = data
            });
        }
        else
        {
            existing.QUANTITIES = data;
        }

        // Saved first so the new allocation is in the database before the assignments are rebuilt
        // and queried.
        await context.SaveChangesAsync(ct);

        await LicenseProfileService.RebuildAssignmentsAsync(context, master, ct);

        // Only this core's assignments under the global master are pushed.
        List<AssignedLicenseModel> assignments = await context.AssignedLicense
            .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId == instanceId)
            .ToListAsync(ct);

        LicensePushOutcome outcome = await scope.ServiceProvider.GetRequiredService<LicenseAllocationService>()
            .PushAssignmentsAsync(master, assignments, ct: ct);

        // A push counts as successful if at least one assignment was delivered.
        if (outcome.Delivered == 0)
        {
            throw new InvalidOperationException("The new core's licence couldn't be pushed to it.");
        }
    }

    /// <summary>
    /// Returns whatever ApplyAsync reports for the configuration.
    /// </summary>
    public async Task<IReadOnlyList<string>> JoinAsync(long clusterId, long instanceId, CancellationToken ct)
    {
        using IServiceScope scope = _scopeFactory.CreateScope();
        AppDbContext context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        // FirstAsync throws for an unknown cluster before any membership is written.
        IntrameshClusterModel cluster = await context.IntrameshCluster
            .FirstAsync(c => c.Id == clusterId, ct);

        bool already = await context.IntrameshClusterMember.AnyAsync(
            m => m.AtherInstanceModelId == instanceId && m.IntrameshClusterModelId == clusterId, ct);
        // The check keeps a retried join from adding a second membership row.
        if (!already)
        {
            context.IntrameshClusterMember.Add(new IntrameshClusterMemberModel
            {
                Id = null,
                IntrameshClusterModelId = clusterId,
                AtherInstanceModelId = instanceId
            });
            await context.SaveChangesAsync(ct);
        }

        // Put the whole configuration out, so the core admin just added hears about the cores already
        // in it and the existing ones hear about it, not only the core whose account ended up joining
        // it. Best-effort; an operator can retry the join afterwards.
        return await scope.ServiceProvider.GetRequiredService<IntrameshClusterService>()
            .ApplyAsync(cluster.AudioNetworkConfigurationModelId, ct);
    }

    public async Task AdvertiseAsync(long instanceId, string address, CancellationToken ct)
    {
        // Only requires that a client exists; unlike RegisterAsync, it does not check IsAlive.
        AudioEngineGrpcClient client = _instances.GetClient(instanceId)
                                       ?? throw new InvalidOperationException("Admin isn't connected to the new core.");

        // The message sets only the advertised WebRTC addresses.
        await client.SetWebPanelSettings(new WebPanelSettings { WebrtcAdvertisedAddresses = address }, ct);
    }
}
