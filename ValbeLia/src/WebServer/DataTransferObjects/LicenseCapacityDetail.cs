namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Why a core's license capacity refused a configuration load: what the configuration needs,
    /// what the core is licensed for, and by how much each short item falls short (per item code).
    /// </summary>
    public class LicenseCapacityDetail
    {
        public IReadOnlyDictionary<string, int> Required { get; set; } = new Dictionary<string, int>();
        public IReadOnlyDictionary<string, int> Capacity { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> Shortfall { get; set; } = new();

        /// <summary>True when the core has no license and only the demo allowance applies.</summary>
        public bool IsDemo { get; set; }
    }
}
