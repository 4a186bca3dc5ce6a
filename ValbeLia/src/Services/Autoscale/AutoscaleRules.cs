using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.Services.Autoscale
{
    public static class AutoscaleRules
    {
        /// <summary>
        /// More than this between two samples, or between the newest
        /// sample and now, and the run of points proves nothing.
        /// </summary>
        public static readonly TimeSpan MaxGap = TimeSpan.FromSeconds(2.5);

        /// <summary>
        /// How long after the window opens the first sample of a run may
        /// land, because samples rarely fall exactly on the window's edge.
        /// </summary>
        public static readonly TimeSpan Slack = TimeSpan.FromSeconds(1.1);

        /// <summary>
        /// True only if the core has provided unbroken evidence for the
        /// whole window: at least one sample inside it, every sample at
        /// most MaxGap apart from the next, the earliest one within Slack
        /// of the window's start and the latest one within MaxGap of now,
        /// and every sample meeting the condition.
        /// </summary>
        public static bool Sustained(IReadOnlyList<LoadPoint> points, DateTimeOffset now, TimeSpan sustain, Func<LoadPoint, bool> condition)
        {
            var from = now - sustain;

            var run = points
                .Where(p => p.At >= from && p.At <= now)
                .OrderBy(p => p.At)
                .ToList();

            if (run.Count == 0) return false;
            // With a 30 s Sustain, a first sample at now minus 29.5 s passes, while one at now
            // minus 28 s fails.
            if (run[0].At > from + Slack) return false;
            // A core that stopped reporting cannot prove it is still busy or still calm.
            if (now - run[^1].At > MaxGap) return false;

            // One missed stretch longer than MaxGap breaks the run, even if every sample meets the
            // condition.
            for (var i = 1; i < run.Count; i++)
                if (run[i].At - run[i - 1].At > MaxGap)
                    return false;

            // Only checked after the timing rules, so an empty or broken run is false for every
            // condition, including Calm.
            return run.All(condition);
        }

        /// <summary>
        /// Either resource alone, held over the whole window, makes a core busy.
        /// </summary>
        public static bool Busy(AutoscaleThresholds t, IReadOnlyList<LoadPoint> points, DateTimeOffset now)
            => Sustained(points, now, t.Sustain, p => p.Cpu >= t.CpuPercent)
            || Sustained(points, now, t.Sustain, p => p.Memory >= t.MemoryPercent);

        /// <summary>
        /// Both resources must sit under the margin on every sample, so Calm and Busy can both be
        /// false for a core in between.
        /// </summary>
        public static bool Calm(AutoscaleThresholds t, IReadOnlyList<LoadPoint> points, DateTimeOffset now)
            => Sustained(points, now, t.Sustain, p =>
                p.Cpu < t.CpuPercent - t.CalmMargin && p.Memory < t.MemoryPercent - t.CalmMargin);

        /// <summary>
        /// Busy cores stop taking new clients and are not preferred while
        /// they stay busy. A core that was not already taking clients has
        /// to be Calm before it is offered anything, so it does not flap.
        /// A core that was already taking clients and is not busy keeps them.
        /// </summary>
        public static AutoscaleDecision Decide(AutoscaleThresholds t, IReadOnlyList<CoreLoad> cores, DateTimeOffset now)
        {
            var accepting = new Dictionary<long, bool>();
            var busy = new List<long>();

            foreach (var core in cores)
            {
                var isBusy = Busy(t, core.Points, now);
                if (isBusy) busy.Add(core.InstanceId);

                // An accepting core with patchy samples is never Busy and keeps accepting; a
                // non-accepting one with patchy samples is never Calm and stays out.
                accepting[core.InstanceId] = core.WasAccepting ? !isBusy : Calm(t, core.Points, now);
            }

            var latest = cores
                .Where(c => accepting[c.InstanceId])
                .Select(c => new { Core = c, Last = LatestOrNull(c) })
                .Where(x => x.Last is not null);

            // Score is the worse of the two loads as a share of its threshold, e.g. CPU 60 of 80
            // gives 0.75 and memory 45 of 90 gives 0.5, so 0.75. Math.Max(1, ...) avoids dividing
            // by a zero threshold. Ties go to the lowest InstanceId.
            long? preferred = latest
                .OrderBy(x => Math.Max(x.Last!.Cpu  / Math.Max(1, t.CpuPercent),
                                        x.Last!.Memory / Math.Max(1, t.MemoryPercent)))
                .ThenBy(x => x.Core.InstanceId)
                .Select(x => (long?)x.Core.InstanceId)
                .FirstOrDefault();

            // No cores means nothing to scale, so an empty list never asks for capacity.
            var scaleUp = cores.Count > 0 && accepting.Values.All(a => !a);

            var reason = scaleUp
                ? $"every core is over {t.CpuPercent:0}% CPU or {t.MemoryPercent:0}% memory for {t.Sustain.TotalSeconds:0} s: " +
                  string.Join(", ", cores.Select(c => c.Name))
                : busy.Count > 0
                    ? string.Join(", ", cores.Where(c => busy.Contains(c.InstanceId)).Select(c => c.Name)) + " busy, new users go elsewhere"
                    : "load is normal";

            return new AutoscaleDecision(accepting, preferred, scaleUp, busy, reason);

            LoadPoint? LatestOrNull(CoreLoad core)
            {
                // Sorted here because Points is not assumed to be in time order.
                var last = core.Points.OrderBy(p => p.At).LastOrDefault();
                if (last is null) return null;
                // A core that has fallen silent for twice the longest allowed gap
                // is saying nothing, and must not be left showing a stale reading
                // dressed up as a current one.
                return now - last.At <= MaxGap * 2 ? last : null;
            }
        }
    }
}
