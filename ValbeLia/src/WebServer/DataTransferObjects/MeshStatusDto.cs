namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Aggregated mesh status snapshot: one `MeshCoreStatusDto` per
    /// configured instance, plus the failover pairs (`Groups`) collected
    /// across all of them. `Members` is the global mesh-member total.
    /// </summary>
    public class MeshStatusDto
    {
        /// <summary>
        /// A mesh-wide total, not the sum of the per-core Members counts.
        /// </summary>
        public uint Members { get; set; }
        public List<MeshCoreStatusDto> Cores { get; set; } = new();
        public List<FailoverGroupDto> Groups { get; set; } = new();
    }
}
