using System.Collections.Concurrent;
using Grpc.Net.Client;

namespace ValbeLia.Compatibility;

/// <summary>
/// What one check of a core's gRPC contract found: the findings of the comparison with the
/// contract this service was built from, and the RPCs the core serves.
/// </summary>
public sealed class CoreCapabilityReport
{
    /// <summary>The RPC paths ("package.Service/Method") the core described.</summary>
    private readonly HashSet<string> _rpcs;

    public CoreCapabilityReport(bool reflectionAvailable, DateTimeOffset checkedAt, string? error,
        IReadOnlyList<ContractFinding> findings, IEnumerable<string> rpcs, bool archer8x8)
    {
        ReflectionAvailable = reflectionAvailable;
        CheckedAt = checkedAt;
        Error = error;
        Findings = findings;
        _rpcs = new HashSet<string>(rpcs, StringComparer.Ordinal);
        Archer8x8 = archer8x8;
    }

    /// <summary>False when the core answered no reflection: an older core.</summary>
    public bool ReflectionAvailable { get; }

    public DateTimeOffset CheckedAt { get; }

    public string? Error { get; }

    public IReadOnlyList<ContractFinding> Findings { get; }

    /// <summary>What this service uses and the core lacks or serves in another form.</summary>
    public IEnumerable<ContractFinding> Unsupported => Findings.Where(f => f.Severity == ContractSeverity.Breaking);

    /// <summary>What only the core has.</summary>
    public IEnumerable<ContractFinding> UnknownToAdmin => Findings.Where(f => f.Change == ContractChange.OnlyOnCore);

    /// <summary>Services the core lists but could not describe, so they were not compared.</summary>
    public IEnumerable<ContractFinding> Unavailable => Findings.Where(f => f.Change == ContractChange.Cosmetic && f.Element == ContractElement.Service);

    /// <summary>True when the core serves the Archer 8x8 device service.</summary>
    public bool Archer8x8 { get; }

    /// <summary>True when the core serves the RPC at this path ("audio_worker.AuthService/SetController").</summary>
    public bool Supports(string rpc) => _rpcs.Contains(rpc);
}

/// <summary>
/// The last capability report of each core, made through gRPC server reflection.
/// </summary>
public sealed class CoreCapabilityRegistry(ILogger<CoreCapabilityRegistry> logger)
{
    /// <summary>The service the Archer 8x8 firmware adds.</summary>
    public const string ArcherDeviceService = "audio_worker.ArcherDeviceService";

    private static readonly Lazy<ProtoSchema> Ours = new(() => ProtoSchema.FromAssembly(typeof(CoreCapabilityRegistry).Assembly));

    private readonly ConcurrentDictionary<long, CoreCapabilityReport> _reports = new();

    public CoreCapabilityReport? Get(long instanceId) => _reports.TryGetValue(instanceId, out var report) ? report : null;

    public IReadOnlyDictionary<long, CoreCapabilityReport> GetAll() => new Dictionary<long, CoreCapabilityReport>(_reports);

    public void Remove(long instanceId) => _reports.TryRemove(instanceId, out _);

    /// <summary>True when the last report says the core serves the Archer 8x8 services.</summary>
    public bool SupportsArcher8x8(long instanceId) => Get(instanceId)?.Archer8x8 == true;

    /// <summary>Reads the core's contract through reflection, compares it with ours and keeps the result.</summary>
    public async Task<CoreCapabilityReport> RefreshAsync(long instanceId, GrpcChannel channel, CancellationToken cancellationToken)
    {
        CoreCapabilityReport report;
        try
        {
            var core = await ProtoSchema.FromServerReflectionAsync(channel, cancellationToken);
            var findings = ProtoContract.Compare(Ours.Value, core).Concat(ProtoContract.CoreOnlyServices(Ours.Value, core)).ToList();
            var rpcs = core.Services.SelectMany(s => s.Value.Method.Select(m => s.Key.TrimStart('.') + "/" + m.Name));
            report = new CoreCapabilityReport(true, DateTimeOffset.UtcNow, null, findings, rpcs,
                core.Advertised.Contains(ArcherDeviceService));
        }
        catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // The core serves no reflection.
            report = new CoreCapabilityReport(false, DateTimeOffset.UtcNow, null, [], [], false);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            logger.LogWarning(ex, "Could not check the capabilities of instance {InstanceId}", instanceId);
            report = new CoreCapabilityReport(false, DateTimeOffset.UtcNow, ex.Message, [], [], false);
        }
        _reports[instanceId] = report;
        return report;
    }
}
