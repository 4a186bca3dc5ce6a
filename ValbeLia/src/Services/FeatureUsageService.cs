using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;

namespace ValbeLia.Services
{
    /// <summary>
    /// Counts the configured items behind each major feature (the "usage" half of the
    /// hidden-feature evaluation). A count of zero means the feature is unused by this
    /// configuration and is safe to hide; any non-zero count means hiding it is blocked so an
    /// existing configuration can never break.
    ///
    /// Most counts deliberately IGNORE query filters: a soft-deleted leftover must never let a
    /// feature be hidden out from under something the customer can still see on other screens.
    /// </summary>
    public static class FeatureUsageService
    {
        public static async Task<Dictionary<string, int>> CountAsync(AppDbContext context,
            CancellationToken ct = default)
        {
            // Partition, license-profile and directory-server counts do not call
            // IgnoreQueryFilters, so rows hidden by a query filter are not counted here. Both
            // counts are taken first because the seed discount below needs them.
            int partitions        = await context.Partition.CountAsync(ct);
            int profiles          = await context.LicenseProfile.CountAsync(ct);

            // The initializer awaits one query at a time. A single DbContext does not allow
            // concurrent operations, so running these counts in parallel on it would throw.
            // VideoRecording feeds both "video" and "recording", so one recording blocks hiding
            // either feature.
            return new Dictionary<string, int>
            {
                // ---- live streaming ----
                ["routing"] = await context.StreamRoutingIncomingStream.IgnoreQueryFilters().CountAsync(ct)
                            + await context.StreamRoutingOutgoingStream.IgnoreQueryFilters().CountAsync(ct),
                ["forwarding"] = await context.PacketForwardingStream.IgnoreQueryFilters().CountAsync(ct),
                ["io"] = await context.InputDeviceAudioStream.IgnoreQueryFilters().CountAsync(ct)
                       + await context.OutputDeviceAudio.IgnoreQueryFilters().CountAsync(ct),
                ["video"] = await context.VideoInboundStream.IgnoreQueryFilters().CountAsync(ct)
                          + await context.VideoOutboundStream.IgnoreQueryFilters().CountAsync(ct)
                          + await context.VideoFile.IgnoreQueryFilters().CountAsync(ct)
                          + await context.VideoRecording.IgnoreQueryFilters().CountAsync(ct)
                          + await context.Webcam.IgnoreQueryFilters().CountAsync(ct),

                // ---- media I/O ----
                ["playback"] = await context.AudioFile.IgnoreQueryFilters().CountAsync(ct)
                             + await context.ToneChannel.IgnoreQueryFilters().CountAsync(ct),
                ["recording"] = await context.AudioRecording.IgnoreQueryFilters().CountAsync(ct)
                              + await context.VideoRecording.IgnoreQueryFilters().CountAsync(ct),
                ["transcription"] = await context.Transcriber.IgnoreQueryFilters().CountAsync(ct),

                // ---- communications ----
                ["intercom"] = await context.PartyLine.IgnoreQueryFilters().CountAsync(ct)
                             + await context.ConfigurationPanelUser.IgnoreQueryFilters().CountAsync(ct),
                ["sip"] = await context.SipAccount.IgnoreQueryFilters().CountAsync(ct),

                // ---- integration ----
                ["automation"] = await context.AutomationRule.IgnoreQueryFilters().CountAsync(ct)
                               + await context.HttpAuthProfile.IgnoreQueryFilters().CountAsync(ct),
                ["intramesh"] = await context.IntrameshCluster.IgnoreQueryFilters().CountAsync(ct)
                              + await context.AudioNetworkConfiguration.IgnoreQueryFilters()
                                    .CountAsync(c => c.IntrameshEnabled, ct),
                ["nmos"] = await context.NmosEndpoint.IgnoreQueryFilters().CountAsync(ct),
                ["scheduler"] = await context.SchedulerEvent.IgnoreQueryFilters().CountAsync(ct)
                              + await context.SchedulerSite.IgnoreQueryFilters().CountAsync(ct),

                // ---- infrastructure ----
                // Each deployment is seeded with one "default" partition / license profile, so a
                // stock install already has one of each. Discount that seed so hiding Partitions
                // is NOT blocked on day one. (We discount by the seed rather than checking for a
                // row literally named "default" so a user rename can't defeat the rule.)
                ["partitions"] = partitions > 1 ? partitions - 1 : 0,
                ["licenseProfiles"] = profiles > 1 ? profiles - 1 : 0,
                ["ldap"] = await DirectoryCountAsync(context, entra: false, ct),
                ["entra"] = await DirectoryCountAsync(context, entra: true, ct)
            };
        }

        /// <summary>The subset of <paramref name="newlyHidden"/> whose feature is currently in
        /// use and so must stay visible until the configuration is changed.</summary>
        public static async Task<List<string>> BlockedAsync(AppDbContext context,
            IEnumerable<string> newlyHidden, CancellationToken ct = default)
        {
            // Materialised once, so the caller's sequence is enumerated a single time.
            var wanted = newlyHidden.ToList();
            // An empty request returns before running any query.
            if (wanted.Count == 0) return new List<string>();

            var usage = await CountAsync(context, ct);
            // Names with no usage entry are never blocked, and lookup uses the default
            // case-sensitive comparer, so "Routing" does not match "routing". Duplicate names in
            // the input stay duplicated in the result.
            return wanted.Where(f => usage.TryGetValue(f, out int n) && n > 0).ToList();
        }

        private static async Task<int> DirectoryCountAsync(AppDbContext context, bool entra,
            CancellationToken ct)
        {
            // Every kind other than Entra counts toward "ldap", so a server of any future kind
            // also blocks hiding LDAP.
            return entra
                ? await context.DirectoryServer.CountAsync(s => s.Kind == DirectoryServerKind.Entra, ct)
                : await context.DirectoryServer.CountAsync(s => s.Kind != DirectoryServerKind.Entra, ct);
        }
    }
}
