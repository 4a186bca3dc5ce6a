using System.Collections.Concurrent;
using Grpc.Core;
using ValbeLia.Protos;

namespace ValbeLia.Services
{
    /// <summary>
    /// Remembers the transfers this service has started, so more than one browser can follow them.
    /// </summary>
    /// <remarks>
    /// A transfer outlives the browser that started it, so the admin service starts the core's
    /// <c>TransferModel</c> call and follows it in a background task. This class is where the
    /// running tasks, and the snapshot each one keeps up to date, live: a poll never has to talk to
    /// the core at all, and more than one viewer shows the same progress.
    /// </remarks>
    public sealed class SpeechModelTransferTracker
    {
        private ILogger<SpeechModelTransferTracker> _logger;
        /// <summary>
        /// The dictionary is concurrent so that Cancel can look up an entry without taking the
        /// lock. Every other read or write of an entry's state happens under _lock.
        /// </summary>
        private readonly ConcurrentDictionary<string, Entry> _entries = new();
        private readonly object _lock = new();

        public SpeechModelTransferTracker(ILogger<SpeechModelTransferTracker> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Starts following a transfer in the background.
        /// </summary>
        /// <param name="instanceId">The instance receiving the model.</param>
        /// <param name="modelId">The model being received.</param>
        /// <param name="source">Where the files came from - a zoo model id or "upload".</param>
        /// <param name="startedBy">Who asked for it, so the UI can say so.</param>
        /// <param name="start">Starts the core's transfer and returns its response stream.</param>
        /// <param name="cancelOnCore">
        /// Asks the core to cancel a transfer by the core's own id. Optional: without it the tracker
        /// still stops following the transfer, but can no longer stop the one on the core.
        /// </param>
        /// <param name="refused">Why the transfer could not start, if it could not.</param>
        /// <returns>The snapshot the transfer starts from, for the endpoint to return.</returns>
        public SpeechModelTransferState? Start(long instanceId, string modelId, string source, string? startedBy,
            StartCall start, Func<string, Task>? cancelOnCore, out string? refused)
        {
            refused = null;
            Entry entry;
            lock (_lock)
            {
                // Old finished entries are dropped first, so a transfer that failed recently does
                // not block a retry once its state is final.
                Prune();
                // Only one unfinished transfer per instance and model is allowed. The check and
                // the insert share the lock, so two requests that arrive together cannot both
                // start.
                if (_entries.Values.Any(e => e.State.InstanceId == instanceId && e.State.ModelId == modelId && !e.State.Finished))
                {
                    refused = $"{modelId} is already being transferred to this core.";
                    return null;
                }

                entry = new Entry
                {
                    State = new SpeechModelTransferState
                    {
                        Id = Guid.NewGuid().ToString("N"),
                        InstanceId = instanceId,
                        ModelId = modelId,
                        Source = source,
                        StartedBy = startedBy,
                    },
                    Cancellation = new CancellationTokenSource(),
                    CancelOnCore = cancelOnCore,
                };
                _entries[entry.State.Id] = entry;
            }

            // The task is started and not awaited, so the transfer keeps going after the request
            // that started it has ended. Follow catches every exception, so no fault is left
            // unobserved.
            _ = Task.Run(() => Follow(entry, start));
            // The caller gets a copy, since Follow may already be changing the live state on
            // another thread.
            return entry.State.Copy();
        }

        /// <summary>
        /// The transfers this tracker remembers for an instance, newest first.
        /// </summary>
        public IReadOnlyList<SpeechModelTransferState> List(long instanceId)
        {
            lock (_lock)
            {
                Prune();
                // The copies are made under the lock, so each one is a consistent snapshot.
                return _entries.Values
                    .Where(e => e.State.InstanceId == instanceId)
                    .Select(e => e.State.Copy())
                    .OrderByDescending(s => s.StartedAt)
                    .ToList();
            }
        }

        /// <summary>
        /// Asks a transfer to stop. Returns false if this tracker does not know it.
        /// </summary>
        /// <remarks>
        /// Cancelling is: tell the core to stop (so it deletes the partial files and frees the
        /// connection), then cancel the background task here, which marks the transfer cancelled.
        /// The core needs the core's own transfer id, which only exists once the transfer has started
        /// on it, so a cancel that arrives before then only cancels the background task.
        /// </remarks>
        public async Task<bool> Cancel(long instanceId, string id)
        {
            if (!_entries.TryGetValue(id, out var entry) || entry.State.InstanceId != instanceId)
            {
                return false;
            }

            string? coreTransferId;
            lock (_lock)
            {
                // A transfer that has already finished counts as a successful cancel, and nothing
                // is sent to the core.
                if (entry.State.Finished)
                {
                    return true;
                }
                coreTransferId = entry.State.CoreTransferId;
            }

            // The call to the core happens outside the lock, because awaiting inside a lock
            // statement is not allowed, and holding the lock there would stall the Follow updates.
            if (coreTransferId != null && entry.CancelOnCore != null)
            {
                try
                {
                    await entry.CancelOnCore(coreTransferId);
                }
                catch (Exception ex)
                {
                    // A failed remote cancel is only logged. The local token is still cancelled
                    // below, so the transfer ends here either way.
                    _logger.LogWarning(ex, "Couldn't ask instance {InstanceId} to cancel transfer {TransferId}", instanceId, coreTransferId);
                }
            }

            entry.Cancellation.Cancel();
            return true;
        }

        private async Task Follow(Entry entry, StartCall start)
        {
            var state = entry.State;
            try
            {
                // The same token goes to the start call and to the read loop, so Cancel stops both
                // the call and the reading.
                using var call = start(entry.Cancellation.Token);
                await foreach (var progress in call.ResponseStream.ReadAllAsync(entry.Cancellation.Token))
                {
                    lock (_lock)
                    {
                        // Each field in progress replaces the stored value only when it is set.
                        // Empty or unspecified values keep the last known value, except BytesDone,
                        // which is always copied.
                        if (!string.IsNullOrEmpty(progress.TransferId))
                        {
                            state.CoreTransferId = progress.TransferId;
                        }
                        if (progress.Phase != SpeechModelTransferPhase.Unknown)
                        {
                            state.Phase = progress.Phase;
                        }
                        if (!string.IsNullOrEmpty(progress.CurrentFile))
                        {
                            state.CurrentFile = progress.CurrentFile;
                        }
                        state.BytesDone = progress.BytesDone;
                        if (progress.BytesTotal > 0)
                        {
                            state.BytesTotal = progress.BytesTotal;
                        }
                        if (!string.IsNullOrEmpty(progress.Error))
                        {
                            state.Error = progress.Error;
                        }
                        state.UpdatedAt = DateTimeOffset.UtcNow;
                    }
                }

                lock (_lock)
                {
                    // If the stream ends without a Done, Failed or Cancelled phase, the transfer
                    // is marked Failed, so it never stays running forever.
                    if (!state.Finished)
                    {
                        // The core closed the stream without sending a terminal phase.
                        state.Phase = SpeechModelTransferPhase.Failed;
                        state.Error ??= "The core stopped reporting before the transfer finished.";
                    }
                    state.UpdatedAt = DateTimeOffset.UtcNow;
                }
            }
            catch (Exception ex) when (entry.Cancellation.IsCancellationRequested)
            {
                // Any exception raised after a cancel was requested counts as a cancellation, even
                // an RpcException. This filter is checked before the RpcException catch.
                _logger.LogInformation(ex, "Transfer of {ModelId} to instance {InstanceId} was cancelled", state.ModelId, state.InstanceId);
                Finish(state, SpeechModelTransferPhase.Cancelled, null);
            }
            catch (RpcException ex)
            {
                _logger.LogWarning(ex, "Transfer of {ModelId} to instance {InstanceId} failed", state.ModelId, state.InstanceId);
                Finish(state, SpeechModelTransferPhase.Failed,
                    ex.StatusCode is StatusCode.Unavailable
                        ? "Lost the connection to the core."
                        : $"The core returned an error ({ex.StatusCode}: {ex.Status.Detail}).");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Transfer of {ModelId} to instance {InstanceId} failed", state.ModelId, state.InstanceId);
                Finish(state, SpeechModelTransferPhase.Failed, ex.Message);
            }
        }

        private void Finish(SpeechModelTransferState state, SpeechModelTransferPhase phase, string? error)
        {
            lock (_lock)
            {
                // Finish changes only the first final phase and keeps any error the core sent
                // before its own message.
                if (state.Finished)
                {
                    return;
                }
                state.Phase = phase;
                state.Error ??= error;
                state.UpdatedAt = DateTimeOffset.UtcNow;
            }
        }

        private void Prune()
        {
            var cutoff = DateTimeOffset.UtcNow - KeepFinished;
            foreach (var (entryId, entry) in _entries)
            {
                if (entry.State.Finished && entry.State.UpdatedAt < cutoff)
                {
                    // Removing from a ConcurrentDictionary while looping over it is allowed, and
                    // the loop does not throw.
                    _entries.TryRemove(entryId, out _);
                }
            }
        }

        /// <summary>
        /// Finished transfers stay listed for 15 minutes after their last update. For example, one
        /// that failed at 10:00 is pruned by the first List or Start after 10:15.
        /// </summary>
        private static readonly TimeSpan KeepFinished = TimeSpan.FromMinutes(15);

        private sealed class Entry
        {
            public required SpeechModelTransferState State { get; init; }
            public required CancellationTokenSource Cancellation { get; init; }
            /// <summary>
            /// The cancel callback may be null, and then only the local follow is stopped.
            /// </summary>
            public Func<string, Task>? CancelOnCore { get; set; }
        }

        /// <summary>Starts the core's <c>TransferModel</c> call.</summary>
        public delegate AsyncServerStreamingCall<SpeechModelTransferProgress> StartCall(CancellationToken cancellationToken);
    }

    /// <summary>
    /// One file for an upload. <see cref="Open"/> returns the file's content as a stream, so the
    /// content does not have to be held in memory while it is being read and sent.
    /// </summary>
    public sealed record SpeechModelUploadFile(string Name, Func<Stream> Open);

    /// <summary>
    /// One transfer as the tracker knows it, and as the admin API returns it.
    /// </summary>
    /// <remarks>
    /// A copy of this is what is shared out: the tracker reads and writes its own instance under
    /// its lock, so handing out a copy keeps a poll from seeing a half-updated transfer.
    /// </remarks>
    public sealed class SpeechModelTransferState
    {
        public required string Id { get; init; }
        public required long InstanceId { get; init; }
        public required string ModelId { get; init; }
        /// <summary>Where the transfer got the model from: a zoo model id, or "upload".</summary>
        public required string Source { get; init; }
        /// <summary>Who asked for this transfer.</summary>
        public string? StartedBy { get; init; }
        /// <summary>
        /// The start time is set once, when the state is created, and it orders the List results.
        /// </summary>
        public DateTimeOffset StartedAt { get; init; } = DateTimeOffset.UtcNow;

        /// <summary>The core's id for this transfer. Follow or cancel it on the core.</summary>
        public string? CoreTransferId { get; set; }

        public SpeechModelTransferPhase Phase { get; set; } = SpeechModelTransferPhase.Checking;
        public string? CurrentFile { get; set; }
        public long BytesDone { get; set; }
        public long BytesTotal { get; set; }
        public string? Error { get; set; }
        public DateTimeOffset UpdatedAt { get; set; } = DateTimeOffset.UtcNow;

        /// <summary>
        /// Done, Failed and Cancelled are the final phases. Once the phase is one of these, Finish
        /// changes nothing, and Prune can remove the entry.
        /// </summary>
        public bool Finished => Phase is SpeechModelTransferPhase.Done or SpeechModelTransferPhase.Failed
            or SpeechModelTransferPhase.Cancelled;

        /// <summary>
        /// MemberwiseClone makes a shallow copy. That is enough here because every field is a
        /// string, a number, an enum or a DateTimeOffset.
        /// </summary>
        public SpeechModelTransferState Copy() => (SpeechModelTransferState)MemberwiseClone();
    }
}
