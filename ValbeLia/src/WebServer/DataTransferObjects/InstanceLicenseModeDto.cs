/*
 * Holds an instance's license state as queried, beside the quantities assigned to it. Only keys
 * present in AssignedQuantities are compared, so extra reported keys never count as a mismatch.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class InstanceLicenseModeDto
    {
        public long? InstanceId { get; set; }
        public string? Name { get; set; }
        /// <summary>
        /// Mode starts as "unknown"; CapacityMismatch needs exactly "licensed" (case-sensitive).
        /// Example: assigned {k: 4}, reported {} gives 0 vs 4, a mismatch.
        /// </summary>
        public string Mode { get; set; } = "unknown";
        public bool Reachable { get; set; }
        public IReadOnlyDictionary<string, int>? Quantities { get; set; }
        public string? ExpiresAt { get; set; }
        public string? LicenseId { get; set; }
        public IReadOnlyDictionary<string, int>? AssignedQuantities { get; set; }

        /// <summary>
        /// True when a reachable licensed instance reports quantities that
        /// differ from the ones assigned to it.
        /// </summary>
        public bool CapacityMismatch =>
            Reachable
            && Mode == "licensed"
            && AssignedQuantities != null
            && Quantities != null
            && AssignedQuantities.Any(q =>
                (Quantities.TryGetValue(q.Key, out var actual) ? actual : 0) != q.Value);
    }
}
