/*
 * Copies one disk's mount point, filesystem type and space figures from the Protos.DiskInfo
 * message into a plain object with settable properties.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class DiskInfoWebSocketDto
{
    public string MountPoint { get; set; } = "";
    public string FilesystemType { get; set; } = "";
    public ulong TotalBytes { get; set; }
    public ulong FreeBytes { get; set; }
    public ulong UsedBytes { get; set; }
    public double UsedPercent { get; set; }

    /// <summary>
    /// Fields are copied straight across, with null strings turned into empty ones; UsedPercent is
    /// taken as given, not recomputed from UsedBytes and TotalBytes.
    /// </summary>
    public static DiskInfoWebSocketDto FromProto(Protos.DiskInfo d) => new()
    {
        MountPoint = d.MountPoint ?? "",
        FilesystemType = d.FilesystemType ?? "",
        TotalBytes = d.TotalBytes,
        FreeBytes = d.FreeBytes,
        UsedBytes = d.UsedBytes,
        UsedPercent = d.UsedPercent
    };
}
