using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Services
{
    /// <summary>
    /// How a "load configuration" request came out of the server-capacity licence check, with the required
    /// counts, the licensed capacity and a per-item breakdown of any shortfall.
    /// </summary>
    public sealed class LicenseCapacityResult
    {
        /// <summary>
        /// Where the capacity figure came from. Decides the wording of the messages.
        /// </summary>
        public LicenseCapacitySource Source { get; init; }
        /// <summary>
        /// Whether <see cref="Capacity"/> is the maximum to check against. When <c>false</c>,
        /// <see cref="Shortfalls"/> is empty because nothing was checked.
        /// </summary>
        public bool CapacityKnown { get; init; }
        /// <summary>
        /// Whether the instance has no licence and only its demo allowance applies.
        /// </summary>
        public bool IsDemo { get; init; }
        /// <summary>
        /// The core's own reported capacity figures (keyed by <see cref="LicenseItems"/>), or <c>null</c> when
        /// it reported nothing.
        /// </summary>
        public IReadOnlyDictionary<string, int>? CoreReported { get; init; }
        /// <summary>
        /// Admin's own record of the licence currently assigned to this instance (keyed by
        /// <see cref="LicenseItems"/>), or <c>null</c> when it has none.
        /// </summary>
        public IReadOnlyDictionary<string, int>? AdminAssigned { get; init; }
        /// <summary>
        /// Per-core items on which a licenced instance's core and Admin disagree, in
        /// <see cref="LicenseItems.PerCore"/> order.
        /// </summary>
        public IReadOnlyList<string> MismatchedItems => CoreReported is null || AdminAssigned is null || IsDemo
            ? Array.Empty<string>()
            : LicenseItems.PerCore.Where(k => LicenseItems.Get(CoreReported, k) != LicenseItems.Get(AdminAssigned, k)).ToArray();
        /// <summary>True when a licenced instance's core and Admin disagree on any per-core item.</summary>
        public bool CapacityMismatch => MismatchedItems.Count > 0;

        /// <summary>
        /// What the instance needs, per licence item.
        /// </summary>
        public IReadOnlyDictionary<string, int> Required { get; init; } = new Dictionary<string, int>();
        /// <summary>
        /// What the instance is licensed for, per licence item. See <see cref="Source"/> for where it came from.
        /// </summary>
        public IReadOnlyDictionary<string, int> Capacity { get; init; } = new Dictionary<string, int>();
        /// <summary>
        /// Each shortfall as a structured record rather than a pre-formatted string.
        /// <para/>
        /// Empty when the capacity isn't known (<see cref="CapacityKnown"/> false) —
        /// "wasn't checked" and "checked, passed" are not the same thing, and an empty list must not be read
        /// as fine.
        /// </summary>
        public IReadOnlyList<LicenseItemOverage> Shortfalls => CapacityKnown ? LicenseItems.Over(Capacity, Required) : Array.Empty<LicenseItemOverage>();
        /// <summary>
        /// The licence doesn't cover this instance's full configuration.
        /// <para/>
        /// Only meaningful when <see cref="CapacityKnown"/> is true.
        /// </summary>
        public bool IsInsufficient => Shortfalls.Count > 0;

        /// <summary>Name of where <see cref="Source"/> says the capacity came from, for messages.</summary>
        public string SourceDescription => Source switch
        {
            LicenseCapacitySource.Core              => "reported by the instance",
            LicenseCapacitySource.AdminAssignedLicense => "from the license Admin assigned to this instance",
            _ => "unknown",
        };

        /// <summary>
        /// Warning about the instance's core and Admin reporting different capacities for the items in
        /// <see cref="MismatchedItems"/>.
        /// </summary>
        public string BuildMismatchMessage()
            => $"This instance's licensed capacity is out of sync. The core reports " +
               $"{string.Join(", ", MismatchedItems.Select(k => $"{LicenseItems.Get(CoreReported, k)} {LicenseItems.Label(k)}"))}" +
               $" but Admin has {string.Join(", ", MismatchedItems.Select(k => $"{LicenseItems.Get(AdminAssigned, k)}"))} on record. " +
               $"Please re-push the license to this instance so they match, then load again.";

        /// <summary>
        /// Error for a licence that doesn't cover this instance, listing each shortfall.
        /// </summary>
        /// <returns>The user-facing error message.</returns>
        public string BuildErrorMessage()
        {
            // The demo case is tested first, so an unlicensed instance never names a capacity
            // source. For a licensed instance, SourceDescription names where the smaller figure
            // came from. That lets the user tell whether the core's own report or Admin's assigned
            // licence set the limit. An unrecognised Source falls back to "unknown" rather than
            // failing.
            var fix = IsDemo
                ? "it has no licence, so only its demo allowance applies"
                : $"its license ({SourceDescription}) is smaller";
            // Each shortfall reads as "needed, allowed", from Assigned then Licensed. With
            // Assigned 12 and Licensed 10 on an item, this gives "12 <label> needed, 10 allowed".
            // Shortfalls is empty when CapacityKnown is false, so the message then lists nothing.
            // Callers should build it only after IsInsufficient has been checked against a known
            // capacity.
            var shortfalls = string.Join(", ", Shortfalls.Select(s => $"{s.Assigned} {LicenseItems.Label(s.Item)} needed, {s.Licensed} allowed"));
            // The reason clause follows the list of shortfalls. The message then ends with both
            // remedies: shrink the configuration or enlarge the licence. Either one clears every
            // listed item once the load is retried.
            return $"Not enough license capacity: {shortfalls}, because {fix}. " +
                   "Disable or remove items from the configuration, " +
                   "or assign a larger license to the instance, then load again.";
        }
    }
}
