using System;
using System.IO;
using Microsoft.Extensions.Logging;

namespace ValbeLia.Services.Licensing;

/// <summary>Where the hardware id in use came from.</summary>
public enum HardwareIdSource { Override, Pinned, SeededFromLastGood, SeededFromDevice }

/// <summary>
/// The installation's hardware identity and where it came from.
/// </summary>
public readonly record struct ResolvedHardwareId(string Id, HardwareIdSource Source)
{
    /// <summary>Write the pin when this identity was seeded rather than read from the pin or an override.</summary>
    public bool NeedsWrite => Source is HardwareIdSource.SeededFromLastGood or HardwareIdSource.SeededFromDevice;
}

/// <summary>
/// Owns the hardware-ID pin file and the precedence that decides which identity is used.
/// </summary>
public sealed class HardwareIdPin
{
    public const string FileName = "hardware-id";

    private readonly ILogger? _logger;

    public HardwareIdPin(string dataDirectory, ILogger? logger = null)
    {
        DataDirectory = dataDirectory;
        FilePath = Path.Combine(dataDirectory, FileName);
        _logger = logger;
    }

    public string DataDirectory { get; }

    public string FilePath { get; }

    /// <summary>
    /// A missing, blank or unreadable file all give null. Read errors are logged, not thrown, so
    /// resolution falls through to the last good ID.
    /// </summary>
    public string? Read()
    {
        try
        {
            if (!File.Exists(FilePath))
                return null;

            var value = File.ReadAllText(FilePath).Trim();
            return value.Length == 0 ? null : value;
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Could not read the pinned hardware ID from {Path}.", FilePath);
            return null;
        }
    }

    public void Write(string id)
    {
        if (string.IsNullOrWhiteSpace(id))
            throw new ArgumentException("A hardware ID is required.", nameof(id));

        // The directory is created first so the write also works on a new install.
        Directory.CreateDirectory(DataDirectory);

        // Writing to a temp file and then moving it means the pin is replaced whole and never left
        // half-written. The trailing newline is removed again by Read.
        var temp = FilePath + ".tmp";
        File.WriteAllText(temp, id.Trim() + Environment.NewLine);
        File.Move(temp, FilePath, overwrite: true);
    }

    /// <summary>The precedence: override, pinned, last good, then the device.</summary>
    public static ResolvedHardwareId? Resolve(
        string? configuredOverride,
        string? pinned,
        string? lastGood,
        Func<string?> computeDeviceId)
    {
        // Whitespace-only inputs count as absent, and every accepted value is trimmed.
        if (!string.IsNullOrWhiteSpace(configuredOverride))
            return new ResolvedHardwareId(configuredOverride.Trim(), HardwareIdSource.Override);

        if (!string.IsNullOrWhiteSpace(pinned))
            return new ResolvedHardwareId(pinned.Trim(), HardwareIdSource.Pinned);

        if (!string.IsNullOrWhiteSpace(lastGood))
            return new ResolvedHardwareId(lastGood.Trim(), HardwareIdSource.SeededFromLastGood);

        // The device ID is computed only when no other source exists. A blank result gives null,
        // meaning no identity could be found.
        var device = computeDeviceId();
        return string.IsNullOrWhiteSpace(device)
            ? null
            : new ResolvedHardwareId(device.Trim(), HardwareIdSource.SeededFromDevice);
    }
}

/// <summary>
/// Hardware identity captured per licence row.
/// </summary>
public sealed class DeviceInfo
{
    public string? HardwareId { get; init; }

    public string? DeviceIdAlgorithm { get; init; }

    public bool VmDetectionEnabled { get; init; }

    public bool? IsVirtualMachine { get; init; }

    public string? HypervisorName { get; init; }

    public VmPolicy ConfiguredVmPolicy { get; init; }

    /// <summary>An install with nothing configured yet but the VM policy.</summary>
    public static DeviceInfo Unconfigured(VmPolicy policy = VmPolicy.Allow) => new() { ConfiguredVmPolicy = policy };
}
