using System.Collections.Concurrent;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using ValbeLia.Models;
using ValbeLia.Protos;
using LicenseServiceClient = ValbeLia.Protos.LicenseService.LicenseServiceClient;
using static ValbeLia.Utilities;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Computes how much of the master license is currently assigned to Ather instances, and pushes the
/// license blob to every assigned instance over gRPC.
/// </summary>
public sealed partial class LicenseAllocationService
{
    private readonly AppDbContext _context;
    private readonly LicenseAllocationStateStore _store;
    private readonly AtherInstanceManager _atherInstanceManager;
    private readonly LicensingRuntimeStateStore _licensingState;
    private readonly LicensingOptions _options;
    private readonly ILogger<LicenseAllocationService> _logger;
    private readonly LicenseSigner? _signer;

    public LicenseAllocationService(
        AppDbContext context,
        LicenseAllocationStateStore store,
        AtherInstanceManager atherInstanceManager,
        LicensingRuntimeStateStore licensingState,
        IOptions<LicensingOptions> options,
        ILogger<LicenseAllocationService> logger,
        LicenseSigner? signer = null)
    {
        _signer = signer;
        _context = context;
        _store = store;
        _atherInstanceManager = atherInstanceManager;
        _licensingState = licensingState;
        _options = options.Value;
        _logger = logger;
    }

    /// <summary>
    /// Attach a per-message signature to <paramref name="request"/>. A no-op when no signer is registered,
    /// in which case the request is sent unsigned.
    /// </summary>
    public Task SignAsync(GrpcChannel channel, PushLicenseRequest request, DateTime deadline, CancellationToken ct)
        => _signer?.SignAsync(channel, request, deadline, ct) ?? Task.CompletedTask;

    /// <summary>
    /// Negative settings are clamped, so -5 minutes gives a zero-length grace rather than a grace
    /// that ends before the overage began.
    /// </summary>
    private TimeSpan Grace => TimeSpan.FromMinutes(Math.Max(0, _options.OverAllocationGraceMinutes));

    /// <summary>
    /// Re-evaluates the allocation state against the current master license and the stored assignments,
    /// without enforcing it.
    /// </summary>
    public async Task<LicenseAllocationState> EvaluateAsync(CancellationToken ct = default)
        => await EvaluateAsync(enforce: false, ct);

    /// <summary>
    /// Re-evaluates the allocation state and enforces it.
    /// </summary>
    public async Task<LicenseAllocationState> EnforceAsync(CancellationToken ct = default)
        => await EvaluateAsync(enforce: true, ct);

    /// <summary>
    /// The banner wording, which reads differently while the grace is running, once it has lapsed, and
    /// once instances have been sent an expired license.
    /// </summary>
    internal static string BuildMessage(
        IReadOnlyList<LicenseItemOverage> over,
        int minutesRemaining,
        bool instancesMarkedExpired)
    {
        string message =
            "More is assigned to Ather instances than the license holds: " +
            LicenseItems.Describe(over) +
            ". Reduce the allocations to fit the license.";

        // The expired wording takes precedence over the remaining minutes.
        if (instancesMarkedExpired)
        {
            return message + " The grace period has passed and the affected instances were sent an expired license.";
        }

        // Zero or negative minutes means the grace has lapsed but the expired license has not yet
        // been sent.
        return minutesRemaining > 0
            ? message + $" {minutesRemaining} minute(s) left before they are sent an expired license."
            : message + " The grace period has passed; the affected instances are about to be sent an expired license.";
    }

    /// <summary>
    /// A timestamp already in the past, used to push an expired license.
    /// </summary>
    public static DateTimeOffset ExpiredPushTimestamp() => DateTimeOffset.UtcNow.AddMinutes(-1);

    /// <summary>
    /// Pushes the master blob, stamped with the expiry the instances should operate on, to every Ather
    /// instance that currently holds an assignment, in bounded parallel batches. Progress is reported
    /// after each batch; the result counts attempted, delivered, failed and skipped pushes.
    /// </summary>
    public async Task<LicensePushOutcome> PushAssignmentsAsync(MasterLicenseModel master, List<AssignedLicenseModel> assigned,
        DateTimeOffset? expiryOverride = null, CancellationToken ct = default, IProgress<LicensePushProgress>? progress = null)
    {
        // Computed once so every instance in the run is stamped with the same expiry text.
        string timestamp = ExpiryText(master, expiryOverride);
        // Assignments without an instance are dropped here because PushOneAsync dereferences the
        // instance id without a null check.
        var targets = assigned.Where(a => a.AtherInstanceModelId is not null).ToList();
        if (targets.Count == 0)
        {
            return LicensePushOutcome.Empty;
        }

        // Both values are floored at 1: a batch size of 0 would never advance the offset below and
        // the loop would not end.
        int batchSize = Math.Max(1, _options.PropagationBatchSize);
        int parallelism = Math.Max(1, _options.PropagationParallelism);
        var run = new PushRun { Master = master, ExpiryText = timestamp, Timeout = PushTimeout };
        try
        {
            int offset = 0;
            while (offset < targets.Count)
            {
                ct.ThrowIfCancellationRequested();
                // With 250 targets and a batch size of 100, the batches hold 100, 100 and 50
                // assignments.
                var batch = targets.Skip(offset).Take(batchSize).ToList();

                // Instances are loaded per batch, so an instance deleted during the run is counted
                // as skipped rather than pushed.
                var instances = await LoadInstancesAsync(batch, ct);
                await PushBatchAsync(batch, instances, run, parallelism, ct);

                // For the 250-target example the reports read 100, 200, then 250.
                int done = Math.Min(targets.Count, offset + batch.Count);
                progress?.Report(new LicensePushProgress(done, run.Delivered, run.Failed, run.Skipped));

                offset += batchSize;
            }
        }
        finally
        {
            // Channels are disposed even when cancellation or a load failure ends the loop early.
            foreach (var channel in run.Channels.Values)
            {
                try { channel.Dispose(); }
                catch { /* best effort */ }
            }
        }

        // Skipped instances alone do not trigger the warning; only failed RPCs do.
        if (run.Failed > 0)
        {
            _logger.LogWarning(
                "License push finished: {Delivered} delivered, {Failed} unreachable, {Skipped} skipped of {Total} assigned instance(s).",
                run.Delivered, run.Failed, run.Skipped, targets.Count);
        }

        // Attempted excludes skipped instances, so after a full run Attempted equals Delivered
        // plus Failed.
        return new LicensePushOutcome(run.Attempted, run.Delivered, run.Failed, run.Skipped, targets.Count);
    }

    private TimeSpan PushTimeout => TimeSpan.FromSeconds(Math.Max(1, _options.PropagationTimeoutSeconds));

    /// <summary>
    /// The reference the component stamps each instance's blob with: the override (an already-elapsed
    /// timestamp in forced-expiry mode), else the master's own date of expiry, else nothing.
    /// </summary>
    private static string ExpiryText(MasterLicenseModel master, DateTimeOffset? expiryOverride)
        => (expiryOverride ?? master.DATE_TIME_OF_EXPIRY)?.ToUniversalTime().ToString("o") ?? string.Empty;

    /// <summary>
    /// Pushes the master blob, stamped with the expiry the instance should operate on, to the single
    /// instance of <paramref name="assignment"/> (as opposed to <see cref="PushAssignmentsAsync"/>, which
    /// pushes everything currently assigned).
    /// </summary>
    public async Task<LicenseInstancePushResult> PushToInstanceAsync(MasterLicenseModel master,
        AssignedLicenseModel assignment, DateTimeOffset? expiryOverride, CancellationToken ct)
    {
        // PushOneAsync requires a non-null instance id, so an unassigned license is rejected
        // before any channel is opened.
        if (assignment.AtherInstanceModelId is null)
        {
            return new LicenseInstancePushResult(false, "the license is not assigned to an instance");
        }

        var run = new PushRun { Master = master, ExpiryText = ExpiryText(master, expiryOverride), Timeout = PushTimeout };
        try
        {
            var instances = await LoadInstancesAsync([assignment], ct);
            await PushOneAsync(assignment, instances, run, ct);
        }
        finally
        {
            foreach (var channel in run.Channels.Values)
            {
                try { channel.Dispose(); }
                catch { /* best effort */ }
            }
        }

        // LastError is null when nothing went wrong, since only a skip or failure sets it.
        return new LicenseInstancePushResult(run.Delivered > 0, run.LastError);
    }

    /// <summary>
    /// A short description of a push failure: the gRPC status code and its detail where available,
    /// else the exception message.
    /// </summary>
    internal static string DescribeFailure(Exception ex)
    => ex switch
    {
        RpcException rpc when !string.IsNullOrWhiteSpace(rpc.Status.Detail) => $"{rpc.StatusCode}: {rpc.Status.Detail}",
        RpcException rpc => rpc.StatusCode.ToString(),
        _ => ex.Message
    };

    /// <summary>
    /// Works a batch over a bounded set of worker tasks that pull from a shared queue, so up to
    /// <paramref name="parallelism"/> RPCs are in flight without spawning one task per instance.
    /// </summary>
    private async Task PushBatchAsync(
        List<AssignedLicenseModel> batch,
        Dictionary<long, AtherInstanceModel> instances,
        PushRun run,
        int parallelism,
        CancellationToken ct)
    {
        var queue = new ConcurrentQueue<AssignedLicenseModel>(batch);
        // The while loop in the caller never passes an empty batch, and there are never more
        // workers than items.
        int workers = Math.Max(1, Math.Min(parallelism, batch.Count));

        var tasks = new Task[workers];
        for (int i = 0; i < workers; i++)
        {
            tasks[i] = DrainQueueAsync(queue, instances, run, ct);
        }

        // PushOneAsync catches its own exceptions, so only cancellation checks and load errors
        // reach here.
        await Task.WhenAll(tasks);
    }

    private async Task DrainQueueAsync(
        ConcurrentQueue<AssignedLicenseModel> queue,
        Dictionary<long, AtherInstanceModel> instances,
        PushRun run,
        CancellationToken ct)
    {
        while (queue.TryDequeue(out var assignment))
        {
            // Cancellation is checked between items; an RPC already in flight that is cancelled is
            // recorded as a failure instead.
            ct.ThrowIfCancellationRequested();
            await PushOneAsync(assignment, instances, run, ct);
        }
    }

    /// <summary>
    /// Builds and sends a single instance's <see cref="PushLicenseRequest"/>, reuses/creates its gRPC
    /// channel, and records the outcome on <paramref name="run"/>.
    /// </summary>
    private async Task PushOneAsync(
        AssignedLicenseModel assignment,
        Dictionary<long, AtherInstanceModel> instances,
        PushRun run,
        CancellationToken ct)
    {
        // Callers filter out null instance ids before reaching here.
        long instanceId = assignment.AtherInstanceModelId!.Value;
        if (!instances.TryGetValue(instanceId, out var instance))
        {
            // With parallel workers, LastError holds whichever message was written last.
            run.LastError = "the instance no longer exists";
            Interlocked.Increment(ref run.Skipped);
            return;
        }

        if (string.IsNullOrWhiteSpace(instance.GrpcUri))
        {
            _logger.LogDebug("Skipped license push to AtherInstance {Id}: no gRPC URI configured.", instanceId);
            run.LastError = "the instance has no gRPC address configured";
            Interlocked.Increment(ref run.Skipped);
            return;
        }

        if (!_atherInstanceManager.IsOperable(instanceId))
        {
            _logger.LogDebug("Skipped license push to AtherInstance {Id}: core disabled (version mismatch).", instanceId);
            run.LastError = "the core is disabled (version mismatch)";
            Interlocked.Increment(ref run.Skipped);
            return;
        }

        // Counted only once the checks above pass, so skipped instances never count as attempted.
        Interlocked.Increment(ref run.Attempted);
        try
        {
            // Channels are keyed by URI ignoring case, so instances sharing an address reuse one
            // channel for the whole run.
            var channel = run.Channels.GetOrAdd(instance.GrpcUri!, CreateGrpcChannel);
            var client = new LicenseServiceClient(channel);

            var pushReq = new PushLicenseRequest
            {
                // The blob is already encrypted at rest: relay it to the component unchanged, together
                // with its license identifier and the quantities of this instance's assignment.
                LICENSEBLOB = Google.Protobuf.ByteString.CopyFrom(assignment.LICENSE_BLOB ?? []),
                LICENSEINFO = new LicenseInfo
                {
                    LICENSEID = assignment.LICENSE_ID ?? run.Master.LICENSE_ID ?? string.Empty,
                    DATETIMEOFEXPIRY = run.ExpiryText,
                    QUANTITIES = LicenseItems.ToProto(LicenseItems.Of(run.Master, assignment))
                }
            };

            // One deadline covers both signing and the call, so time spent signing shortens the
            // RPC's budget.
            var deadline = DateTime.UtcNow.Add(run.Timeout);
            await SignAsync(channel, pushReq, deadline, ct);
            await client.PushLicenseAsync(pushReq, deadline: deadline, cancellationToken: ct);
            // Reached only when the RPC returned without throwing.
            Interlocked.Increment(ref run.Delivered);
        }
        catch (Exception ex)
        {
            // Any exception, including a cancelled RPC or a signing error, counts as a failure.
            Interlocked.Increment(ref run.Failed);
            run.LastError = DescribeFailure(ex);
            _logger.LogDebug(ex, "Failed to push license to AtherInstance {Id}.", instanceId);
        }
    }

    private async Task<Dictionary<long, AtherInstanceModel>> LoadInstancesAsync(
        List<AssignedLicenseModel> batch, CancellationToken ct)
    {
        // Several assignments may name the same instance, so ids are de-duplicated before the
        // query.
        var ids = batch.Select(a => a.AtherInstanceModelId!.Value).Distinct().ToList();
        // Read-only lookup; no change tracking is needed for a push.
        var instances = await _context.AtherInstance.AsNoTracking()
            .Where(i => i.Id != null && ids.Contains(i.Id.Value))
            .ToListAsync(ct);

        return instances.ToDictionary(i => i.Id!.Value);
    }

    /// <summary>
    /// Shared state of one push run: the counters, the last error seen, and the gRPC channels opened.
    /// </summary>
    private sealed class PushRun
    {
        /// <summary>
        /// Counters are fields rather than properties so Interlocked.Increment can take them by ref
        /// from concurrent workers.
        /// </summary>
        public int Attempted;
        public int Delivered;
        public int Failed;
        public int Skipped;
        public string? LastError;

        public required MasterLicenseModel Master { get; init; }
        public required string ExpiryText { get; init; }
        public required TimeSpan Timeout { get; init; }

        public readonly ConcurrentDictionary<string, GrpcChannel> Channels =
            new(StringComparer.OrdinalIgnoreCase);
    }
}
