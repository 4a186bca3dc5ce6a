/*
 * Pushes license expiry and per-item quantities to every Ather instance that holds an assignment,
 * and builds the over-allocation warning text. PushAssignmentsAsync drops unbound rows and walks
 * the rest in fixed-size batches. It loads each batch's instances in one query, then
 * PushBatchAsync starts a few workers that drain a shared queue through PushOneAsync. All workers
 * of a run share one PushRun, which pools gRPC channels by URI and keeps the attempted, delivered,
 * failed and skipped counts with Interlocked updates. Channels are disposed only when the whole
 * run ends, including when it ends by cancellation.
 */
using System.Collections.Concurrent;
using Grpc.Net.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Google.Protobuf;
using ValbeLia.Models;
using ValbeLia.Protos;

namespace ValbeLia.Services.Licensing;

public sealed partial class LicenseAllocationService
{
    private readonly AppDbContext _context;
    private readonly LicenseAllocationStateStore _store;
    private readonly AtherInstanceManager _atherInstanceManager;
    private readonly LicensingRuntimeStateStore _licensingState;
    private readonly LicensingOptions _options;
    private readonly ILogger<LicenseAllocationService> _logger;
    /// <summary>
    /// Optional; with no signer supplied, SignAsync does nothing and requests are sent exactly as
    /// built.
    /// </summary>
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
        // The options value is captured once here and reused for every push and grace calculation.
        _options = options.Value;
        _logger = logger;
    }

    /// <summary>
    /// Completes at once when there is no signer; otherwise signing gets the same channel, request
    /// and deadline that the push then uses.
    /// </summary>
    public Task SignAsync(GrpcChannel channel, PushLicenseRequest request,
        DateTime deadline, CancellationToken ct)
        => _signer?.SignAsync(channel, request, deadline, ct) ?? Task.CompletedTask;

    /// <summary>
    /// Negative configured minutes are clamped to zero, e.g. -5 gives a zero grace window rather
    /// than a negative span.
    /// </summary>
    private TimeSpan Grace => TimeSpan.FromMinutes(Math.Max(0, _options.OverAllocationGraceMinutes));

    /// <summary>Evaluate the current allocation state without changing anything.</summary>
    public async Task<LicenseAllocationState> EvaluateAsync(CancellationToken ct = default) =>
        await EvaluateAsync(enforce: false, ct);

    /// <summary>Evaluate the current allocation state and act on it.</summary>
    public async Task<LicenseAllocationState> EnforceAsync(CancellationToken ct = default) =>
        await EvaluateAsync(enforce: true, ct);

    internal static string BuildMessage(
        IReadOnlyList<LicenseItemOverage> over,int minutesRemaining,bool instancesMarkedExpired)
    {
        string what = LicenseItems.Describe(over);
        string head =
            "More is assigned to Ather instances than the license holds: " + what +
            ". Reduce the allocations to fit the license.";

        // An expired push outranks the countdown: with instancesMarkedExpired true this text is
        // used even if minutesRemaining is still positive.
        if (instancesMarkedExpired)
        {
            return head +
                   " The grace period has passed and the affected instances were sent an expired license.";
        }

        // For example, minutesRemaining 7 appends " 7 minute(s) left ..."; zero or a negative
        // value falls through to the about-to-expire text.
        if (minutesRemaining > 0)
        {
            return head + $" {minutesRemaining} minute(s) left before they are sent an expired license.";
        }

        return head + " The grace period has passed; the affected instances are about to be sent an expired license.";
    }

    /// <summary>Timestamp placed in the (re)signed expiry.</summary>
    public static DateTimeOffset ExpiredPushTimestamp() =>
        DateTimeOffset.UtcNow.AddMinutes(-1);

    /// <summary>
    /// Push the given license expiry to every assigned Ather instance.
    /// </summary>
    /// <param name="master">Decrypted master license.</param>
    /// <param name="assigned">The current assignment rows.</param>
    /// <param name="expiryOverride">When set, push this expiry instead of the license's own expiry.</param>
    public async Task<LicensePushOutcome> PushAssignmentsAsync(
        MasterLicenseModel master,
        List<AssignedLicenseModel> assigned,
        DateTimeOffset? expiryOverride,
        CancellationToken ct,
        IProgress<LicensePushProgress>? progress = null)
    {
        // The override wins over the master's expiry; the value is converted to UTC in the
        // round-trip "o" format, and when both are null the pushed expiry text is empty.
        DateTimeOffset? expiryValue = expiryOverride ?? master.DATE_TIME_OF_EXPIRY;
        string expiryText = expiryValue?.ToUniversalTime().ToString("o") ?? string.Empty;
        
        // Only instances are targets; unbound (Unassigned) rows are never pushed.
        List<AssignedLicenseModel> targets =
            assigned.Where(a => a.AtherInstanceModelId is not null).ToList();
        // With no bound rows, no query runs and no channel is opened.
        if (targets.Count == 0)
        {
            return LicensePushOutcome.Empty;
        }

        // Settings below one are raised to one, so zero or negative values still give batches of
        // one item, a single worker and a one-second timeout.
        int batchSize = Math.Max(1, _options.PropagationBatchSize);
        int parallelism = Math.Max(1, _options.PropagationParallelism);
        TimeSpan timeout = TimeSpan.FromSeconds(Math.Max(1, _options.PropagationTimeoutSeconds));

        // Bounded concurrency, in batches. Each batch fans out to at most `parallelism` parallel
        // pushes to different destinations, so a large fleet streams through a small worker window
        // instead of hammering every instance at once. Connections are pooled per destination.
        var run = new PushRun
        {
            Master = master,
            ExpiryText = expiryText,
            Timeout = timeout
        };

        try
        {
            // Batches run one after another; e.g. 250 targets with batch size 100 give batches of
            // 100, 100 and 50, and progress reports done counts of 100, 200 and 250.
            for (int offset = 0; offset < targets.Count; offset += batchSize)
            {
                // Cancellation is checked before each batch and before each item; the exception
                // propagates after the finally block has disposed the pooled channels.
                ct.ThrowIfCancellationRequested();
                List<AssignedLicenseModel> batch = targets.Skip(offset).Take(batchSize).ToList();

                Dictionary<long, AtherInstanceModel> instances = await LoadInstancesAsync(batch, ct);
                await PushBatchAsync(batch, instances, run, parallelism, ct);

                int done = Math.Min(targets.Count, offset + batch.Count);
                progress?.Report(new LicensePushProgress(done, run.Delivered, run.Failed, run.Skipped));
            }
        }
        finally
        {
            // Dispose errors are swallowed so one bad channel cannot stop the rest being released
            // or mask an exception already in flight.
            foreach (GrpcChannel channel in run.Channels.Values)
            {
                try { channel.Dispose(); }
                catch
                {
                    /* ignore */
                }
            }
        }

        // Only runs with unreachable instances log at warning level; skips alone do not.
        if (run.Failed > 0)
        {
            _logger.LogWarning(
                "License push finished: {Delivered} delivered, {Failed} unreachable, {Skipped} skipped of {Total} assigned instance(s).",
                run.Delivered, run.Failed, run.Skipped, targets.Count);
        }

        // Total is the number of bound targets, so after a run that was not cancelled, Attempted
        // plus Skipped equals it.
        return new LicensePushOutcome(run.Attempted, run.Delivered, run.Failed, run.Skipped, targets.Count);
    }

    private async Task PushBatchAsync(
        List<AssignedLicenseModel> batch,
        Dictionary<long, AtherInstanceModel> instances,
        PushRun run,
        int parallelism,
        CancellationToken ct)
    {
        var queue = new ConcurrentQueue<AssignedLicenseModel>(batch);
        // There are never more workers than items: parallelism 8 with a 3-item batch starts 3
        // workers.
        int workers = Math.Max(1, Math.Min(parallelism, batch.Count));

        Task[] loops = new Task[workers];
        for (int w = 0; w < workers; w++)
        {
            loops[w] = DrainQueueAsync(queue, instances, run, ct);
        }

        // The next batch is not loaded until every worker of this one has finished.
        await Task.WhenAll(loops);
    }

    private async Task DrainQueueAsync(
        ConcurrentQueue<AssignedLicenseModel> queue,
        Dictionary<long, AtherInstanceModel> instances,
        PushRun run,
        CancellationToken ct)
    {
        // Workers share one queue, so each assignment is taken by exactly one worker.
        while (queue.TryDequeue(out AssignedLicenseModel? assignment))
        {
            ct.ThrowIfCancellationRequested();
            await PushOneAsync(assignment, instances, run, ct);
        }
    }

    private async Task PushOneAsync(
        AssignedLicenseModel assignment,
        Dictionary<long, AtherInstanceModel> instances,
        PushRun run,
        CancellationToken ct)
    {
        // Non-null because PushAssignmentsAsync keeps only bound rows.
        long instanceId = assignment.AtherInstanceModelId!.Value;
        // An instance id with no database row is counted as skipped, not failed.
        if (!instances.TryGetValue(instanceId, out AtherInstanceModel? instance))
        {
            Interlocked.Increment(ref run.Skipped);
            return;
        }

        if (string.IsNullOrWhiteSpace(instance.GrpcUri))
        {
            _logger.LogDebug("Skipped license push to AtherInstance {Id}: no gRPC URI configured.", instanceId);
            Interlocked.Increment(ref run.Skipped);
            return;
        }

        // Instances the manager reports as not operable are skipped before any connection is made.
        if (!_atherInstanceManager.IsOperable(instanceId))
        {
            _logger.LogDebug(
                    "Skipped license push to AtherInstance {Id}: core disabled (version mismatch).",
                instanceId);
            Interlocked.Increment(ref run.Skipped);
            return;
        }

        // Attempted counts only pushes that passed every skip check, and each one ends as exactly
        // one Delivered or Failed.
        Interlocked.Increment(ref run.Attempted);
        try
        {
            // Channels are keyed case-insensitively by URI, so instances sharing a URI reuse one
            // connection for the whole run.
            GrpcChannel channel = run.Channels.GetOrAdd(instance.GrpcUri, Utilities.CreateGrpcChannel);
            LicenseService.LicenseServiceClient client = new(channel);
            PushLicenseRequest pushReq = new()
            {
                LICENSEBLOB = ByteString.CopyFrom(assignment.LICENSE_BLOB ?? Array.Empty<byte>()),
                LICENSEINFO = new LicenseInfo
                {
                    LICENSEID = assignment.LICENSE_ID ?? run.Master.LICENSE_ID ?? string.Empty, 
                    DATETIMEOFEXPIRY = run.ExpiryText,
                    QUANTITIES = LicenseItems.ToProto(LicenseItems.Of(run.Master, assignment))
                }
            };
            // One deadline covers both signing and the push, so a slow signer shortens the time
            // left for delivery.
            DateTime deadline = DateTime.UtcNow.Add(run.Timeout);

            await SignAsync(channel, pushReq, deadline, ct);

            await client.PushLicenseAsync(
                pushReq,
                deadline: deadline,
                cancellationToken: ct);
            Interlocked.Increment(ref run.Delivered);
        }
        catch (Exception ex)
        {
            // Every exception, cancellation included, is counted as a failure and logged at debug
            // level without being rethrown; the worker's next cancellation check then stops its
            // loop.
            Interlocked.Increment(ref run.Failed);
            _logger.LogDebug(ex,
                "Failed to push license to AtherInstance {Id}.", instanceId);
        }
    }

    private async Task<Dictionary<long, AtherInstanceModel>> LoadInstancesAsync(
        List<AssignedLicenseModel> batch,
        CancellationToken ct)
    {
        // Distinct ids keep the query's id list short when several rows share an instance; one
        // untracked query runs per batch, since the rows are only read.
        List<long> ids = batch.Select(a => a.AtherInstanceModelId!.Value).Distinct().ToList();
        List<AtherInstanceModel> list = await _context.AtherInstance
            .AsNoTracking()
            .Where(i => i.Id != null && ids.Contains(i.Id.Value))
            .ToListAsync(ct);
        // The query excludes rows whose Id is null, which is why the key can be unwrapped here.
        return list.ToDictionary(i => i.Id!.Value);
    }
    
    /// <summary>Connections and result counters shared by every concurrent push.</summary>
    private sealed class PushRun
    {
        // Pooled gRPC channels, keyed by destination so each is reused across the roll-out.
        public readonly ConcurrentDictionary<string, GrpcChannel> Channels =
            new(StringComparer.OrdinalIgnoreCase);

        public required MasterLicenseModel Master { get; init; }
        public required string ExpiryText { get; init; }
        public required TimeSpan Timeout { get; init; }

        /// <summary>
        /// These counters are plain fields so they can be passed by ref to Interlocked.Increment
        /// from concurrent workers.
        /// </summary>
        public int Attempted;
        public int Delivered;
        public int Failed;
        public int Skipped;
    }
}
