using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// One row of the mesh status table: the read-only Raft/core view of a
    /// single configured instance.
    /// </summary>
    public class MeshCoreStatusDto
    {
        public long InstanceId { get; set; }
        public string Name { get; set; } = string.Empty;

        /// <summary>True when the configured instance was authenticated/reachable.</summary>
        public bool Online { get; set; }

        /// <summary>False when the instance doesn't expose the raft view at all.</summary>
        public bool Supported { get; set; }

        public string? Error { get; set; }

        /// <summary>
        /// Only meaningful when Supported is true; a row that reports no raft view keeps the
        /// default value.
        /// </summary>
        public IntermeshNodeState NodeState { get; set; }
        public string? NodeError { get; set; }

        public int RaftServerId { get; set; }
        public bool IsLeader { get; set; }
        public string? LeaderDeviceName { get; set; }
        public ulong Term { get; set; }

        public uint Members { get; set; }
        public uint ConnectedMembers { get; set; }
        public uint PendingDevices { get; set; }

        public string? Role { get; set; }
        public int ServedCoreId { get; set; }
        public int Exports { get; set; }
        public int Imports { get; set; }
        public int ItemsInConfiguration { get; set; }
    }

    /// <summary>
    /// One intermesh active/standby pair, as seen by a single instance.
    /// `PrimaryRaftId`/`StandbyRaftId`/`ActiveRaftId` are always populated;
    /// `*InstanceId` is `null` when the device can't be resolved to an instance.
    /// </summary>
    public class FailoverGroupDto
    {
        public int CoreId { get; set; }
        public int PrimaryRaftId { get; set; }
        public int StandbyRaftId { get; set; }
        public int ActiveRaftId { get; set; }

        /// <summary>
        /// These stay null when the raft id cannot be matched to an instance, while the raft ids
        /// above are still filled.
        /// </summary>
        public long? PrimaryInstanceId { get; set; }
        public long? StandbyInstanceId { get; set; }
        public long? ActiveInstanceId { get; set; }

        /// <summary>
        /// Sent as-is; SetFailoverGroupDto leaves it null when the caller gives no hold time.
        /// </summary>
        public uint HoldMs { get; set; }
        /// <summary>Virtual IPs configured on this pair (null when none are set).</summary>
        public string? VirtualIp { get; set; }
        public ulong Epoch { get; set; }
        public ulong ConfigurationRevision { get; set; }

        /// <summary>True when this group's standby is configuration-ready. Null
        /// reads as "unknown".</summary>
        public bool? StandbyReady { get; set; }

        /// <summary>Why the standby is not ready; empty when it is ready or unset.</summary>
        public string? StandbyReason { get; set; }
    }

    public class SetFailoverGroupDto
    {
        public long PrimaryInstanceId { get; set; }
        public long StandbyInstanceId { get; set; }
        /// <summary>
        /// Null means the request did not set a hold time.
        /// </summary>
        public uint? HoldMs { get; set; }
        public string? VirtualIp { get; set; }
    }

    public class RemoveFailoverGroupDto
    {
        public int CoreId { get; set; }
    }

    public class SwitchActiveDto
    {
        public int CoreId { get; set; }
        public long InstanceId { get; set; }
    }
}

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// What a failover action (set/remove a group, switch the active core) came to: the core's status,
    /// its error (null when blank) and any warnings.
    /// </summary>
    public class MeshActionResultDto
    {
        public AudioActionStatus Status { get; set; }
        public string? Error { get; set; }
        public List<string> Warnings { get; set; } = new();
    }
}
