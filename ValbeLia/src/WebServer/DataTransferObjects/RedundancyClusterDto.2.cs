/*
 * Redundancy cluster settings: each cluster links an active, a standby and a witness instance by
 * id to a virtual IP. The wrapper carries the configuration id, its clusters and a Remaining
 * count.
 */
namespace ValbeLia.WebServer.DataTransferObjects
{
    public class RedundancyClusterDto
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long ActiveInstanceId { get; set; }
        public long StandbyInstanceId { get; set; }
        public long WitnessInstanceId { get; set; }
        public string VirtualIp { get; set; }
        /// <summary>
        /// The hold time defaults to 2000 ms whenever it is not set.
        /// </summary>
        public int HoldMs { get; set; } = 2000;
    }

    public class RedundancyClustersDto
    {
        public long ConfigurationId { get; set; }
        public List<RedundancyClusterDto> Clusters { get; set; } = new List<RedundancyClusterDto>();
        public int Remaining { get; set; }
    }
}
