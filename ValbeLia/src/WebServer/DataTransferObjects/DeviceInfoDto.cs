/*
 * Settable holder of a device's hardware id, id algorithm, and virtual-machine detection state and
 * policy.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public sealed class DeviceInfoDto
{
    public string? HardwareId { get; set; }
    public string? DeviceIdAlgorithm { get; set; }
    public bool VmDetectionEnabled { get; set; }
    /// <summary>
    /// Nullable, so no result stays distinct from false.
    /// </summary>
    public bool? IsVirtualMachine { get; set; }
    public string? HypervisorName { get; set; }
    public string ConfiguredVmPolicy { get; set; } = "Allow";
}
