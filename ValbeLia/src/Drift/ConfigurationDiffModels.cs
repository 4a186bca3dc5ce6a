using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.Drift
{
    /// <summary>
    /// Comparison outcome of one configuration field (one setting) in both environments.
    /// </summary>
    /// <param name="Field">Name of the field/setting.</param>
    /// <param name="Admin">Value in the Admin environment.</param>
    /// <param name="Core">Value in the Core environment (<see langword="null"/> when missing).</param>
    public sealed record FieldChange(string Field, string? Admin, string? Core);

    /// <summary>
    /// Comparison outcome of one configuration section (shown as a change card).
    /// </summary>
    /// <param name="Id">Stable section identifier (grouping key).</param>
    /// <param name="Section">Technical section name (for example <c>custom-mail.properties</c>).</param>
    /// <param name="SectionTitle">Localized title of the section for display purposes.</param>
    /// <param name="Item">The concrete item (for example a URL pattern) when more specific than <paramref name="Section"/> itself; may be empty.</param>
    /// <param name="Kind">Comparison result.</param>
    /// <param name="Fields">Changed fields (empty for additions and removals).</param>
    /// <param name="AlsoChangedOnCore">True when this change has been carried out on the Core too and should no longer count as pending.</param>
    public sealed record ConfigurationChange(
        string Id,
        string Section,
        string SectionTitle,
        string Item,
        ConfigurationChangeKind Kind,
        IReadOnlyList<FieldChange> Fields,
        bool AlsoChangedOnCore = false);

    /// <summary>
    /// Result of comparing two configuration inventories.
    /// </summary>
    /// <param name="Changes">All per-section differences.</param>
    /// <param name="SkippedSections">Localized titles of sections that could be fetched on only one side (no complete comparison).</param>
    /// <param name="ComparedAgainstSnapshot">True when the Core side came from the locally stored snapshot instead of a live Core.</param>
    public sealed record ConfigurationDiffResult(
        IReadOnlyList<ConfigurationChange> Changes,
        IReadOnlyList<string> SkippedSections,
        bool ComparedAgainstSnapshot)
    {
        /// <summary>Number of changes still pending — not yet carried out on the Core.</summary>
        public int PendingCount => Changes.Count(c => !c.AlsoChangedOnCore && c.Kind is ConfigurationChangeKind.Added or ConfigurationChangeKind.Changed or ConfigurationChangeKind.Removed);

        /// <summary>Number of changes already carried out on the Core.</summary>
        public int CoreChangeCount => Changes.Count - PendingCount;
    }
}
