using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.Services.Autoscale
{
    /// <summary>
    /// What one core looked like when a sample landed: its share of the
    /// host, and how many clients it was holding at that moment.
    /// </summary>
    public sealed record LoadPoint(DateTimeOffset At, double Cpu, double Memory, int Connections);

    /// <summary>
    /// History of one core's load, trimmed to the last two minutes as
    /// new samples are added.
    /// </summary>
    public sealed class LoadWindow
    {
        /// <summary>
        /// Must stay at least as long as any Sustain it is judged against, or a sustained check can
        /// never find a sample near its window's start.
        /// </summary>
        public static readonly TimeSpan Keep = TimeSpan.FromMinutes(2);

        private readonly object _lock = new();
        private readonly Queue<LoadPoint> _points = new();

        public void Add(LoadPoint point)
        {
            lock (_lock)
            {
                _points.Enqueue(point);
                // Age is measured against the newest sample's time, not the clock, so a core that
                // stops reporting keeps its last two minutes.
                while (_points.Count > 0 && _points.Peek().At < point.At - Keep)
                    _points.Dequeue();
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while other threads
        /// keep adding.
        /// </summary>
        public IReadOnlyList<LoadPoint> Snapshot()
        {
            lock (_lock)
                return _points.ToList();
        }
    }

    /// <summary>
    /// What makes a core count as busy, and how far under those numbers a
    /// core has to be before it is allowed back in the pool. The margin
    /// defaults to 10 points.
    /// </summary>
    public sealed record AutoscaleThresholds(double CpuPercent, double MemoryPercent, TimeSpan Sustain)
    {
        /// <summary>
        /// A calm core must sit at least this far under the busy threshold,
        /// on both resources, or a core hovering one or two points above
        /// what counted as busy would flap every time a sample flickered.
        /// </summary>
        public double CalmMargin { get; init; } = 10;
    }

    /// <summary>
    /// WasAccepting is last decision's state for this core, and selects which rule Decide applies.
    /// </summary>
    public sealed record CoreLoad(
        long InstanceId,
        string Name,
        IReadOnlyList<LoadPoint> Points,
        bool WasAccepting);

    /// <summary>
    /// Accepting has one entry per core; Preferred is null when no accepting core has a recent
    /// sample.
    /// </summary>
    public sealed record AutoscaleDecision(
        IReadOnlyDictionary<long, bool> Accepting,
        long? Preferred,
        bool ScaleUp,
        IReadOnlyList<long> Busy,
        string Reason);
}
