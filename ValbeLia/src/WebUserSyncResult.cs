using System.Collections.Generic;

namespace ValbeLia
{
    /// <summary>
    /// Outcome of propagating a web user (re)activation notification to the set of
    /// connected Core instances.
    /// </summary>
    public class WebUserSyncResult
    {
        /// <summary>
        /// Number of connected Core instances the notification was sent to.
        /// </summary>
        public int Attempted { get; set; }

        /// <summary>
        /// Instance ids whose notification could not be delivered.
        /// </summary>
        public List<long> FailedInstanceIds { get; } = new List<long>();

        /// <summary>
        /// True when every connected Core instance was notified (vacuously true when no
        /// instance is connected).
        /// </summary>
        public bool FullySynced => FailedInstanceIds.Count == 0;

        /// <summary>
        /// A user-facing warning describing the partial sync, or null when fully synced.
        /// </summary>
        public string Warning()
        {
            // Returns null, not an empty string, when nothing failed, including when Attempted is
            // 0.
            if (FullySynced)
                return null;

            // Failed ids are counted out of Attempted. E.g. Attempted 4 with ids 7 and 9 failed
            // gives 2 of 4 and the list "7, 9".
            var synced = Attempted - FailedInstanceIds.Count;
            return $"Saved, but the change reached only {synced} of {Attempted} connected " +
                   $"Core instance(s). Instance id(s) not yet updated: {string.Join(", ", FailedInstanceIds)}. " +
                   "They will catch up automatically on the next sync.";
        }
    }
}
