namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Response DTO for configuration load operations, providing fine-grained status information
    /// </summary>
    public class LoadConfigurationResponseDto
    {
        /// <summary>
        /// Overall success status of the load operation.
        /// True if load completed (even with warnings), false if failed completely.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Indicates if this was a partial load (some instances offline/unreachable)
        /// </summary>
        public bool PartialLoad { get; set; }

        /// <summary>
        /// Human-readable message about what happened during load
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Per-instance load status with detailed failure information
        /// </summary>
        public List<InstanceLoadStatus> InstanceStatuses { get; set; } = new();

        /// <summary>
        /// Verification notes drawn from the configuration's `intermeshes` section.
        /// </summary>
        public List<string> MeshNotes { get; set; } = new();

        /// <summary>
        /// The problems the validation found in the configuration before the load.
        /// </summary>
        public List<ConfigurationProblemDto> Validation { get; set; } = new();
    }

    /// <summary>
    /// Status of an individual instance during configuration load operation
    /// </summary>
    public class InstanceLoadStatus
    {
        /// <summary>
        /// The instance ID that was processed
        /// </summary>
        public long InstanceId { get; set; }

        /// <summary>
        /// Name of the instance (if available)
        /// </summary>
        public string InstanceName { get; set; } = string.Empty;

        /// <summary>
        /// Whether the instance was online and reachable
        /// </summary>
        public bool IsOnline { get; set; }

        /// <summary>
        /// Whether configuration load was attempted on this instance
        /// </summary>
        public bool LoadAttempted { get; set; }

        /// <summary>
        /// Whether configuration load succeeded on this instance
        /// </summary>
        public bool LoadSuccessful { get; set; }

        /// <summary>
        /// Human-readable error message if load failed
        /// </summary>
        public string ErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// Categorized reason for failure (if applicable)
        /// </summary>
        public LoadFailureReason FailureReason { get; set; } = LoadFailureReason.None;

        /// <summary>
        /// License capacity check detail; null when no capacity check rejected the load.
        /// </summary>
        public LicenseCapacityDetail? LicenseCapacity { get; set; }

        /// <summary>
        /// What the snapshot left out and what the core reported on the load.
        /// </summary>
        public List<string> Problems { get; set; } = new();
    }
}
