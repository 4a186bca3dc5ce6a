/*
 * Data shapes for the Archer endpoints: device facts, GPIO line state and commands, analog
 * settings, network port state and reconfiguration, and firmware releases and install progress.
 * All are mutable classes whose strings and lists start non-null, so a JSON body that omits a
 * field keeps the initializer value instead of null. Only ArcherAnalogStateDto draws a default
 * from the services, seeding Stored from ArcherAnalog.Default().
 */
using ValbeLia.Services;
using ValbeLia.Services.Archer;

namespace ValbeLia.WebServer.Controllers;

public sealed class ArcherDeviceDto
{
    public string Serial { get; set; } = "";
    public string Model { get; set; } = "";
    public string Board { get; set; } = "";
    public string HardwareRevision { get; set; } = "";
    public string OsName { get; set; } = "";
    public string OsVersion { get; set; } = "";
    /// <summary>
    /// Left at 0 unless set.
    /// </summary>
    public int ActiveSlot { get; set; }
}

public sealed class ArcherGpioLineDto
{
    public string Name { get; set; } = "";
    public bool Output { get; set; }
    public bool Value { get; set; }
    public bool Available { get; set; }
    /// <summary>
    /// Error is nullable and independent of Available; nothing here ties the two together.
    /// </summary>
    public string? Error { get; set; }
}

public sealed class ArcherGpioSetDto
{
    public string Line { get; set; } = "";
    public bool Value { get; set; }
}

public sealed class ArcherGpioPulseDto
{
    public string Line { get; set; } = "";
    /// <summary>
    /// Defaults to 500 when the body omits it. Because the type is unsigned, a negative duration
    /// cannot be represented.
    /// </summary>
    public uint DurationMs { get; set; } = 500;
}

public sealed class ArcherActionResultDto
{
    public bool Ok { get; set; }
    public string? Error { get; set; }
}

public sealed class ArcherAnalogStateDto
{
    /// <summary>
    /// Seeded from ArcherAnalog.Default(), so Stored is never null, while Live and LiveError stay
    /// null until assigned.
    /// </summary>
    public ArcherAnalogSettingsDto Stored { get; set; } = ArcherAnalog.Default();
    public bool StoredInAdmin { get; set; }
    public ArcherAnalogSettingsDto? Live { get; set; }
    public string? LiveError { get; set; }
    /// <summary>
    /// Starts as an empty list, so a state with no differences serializes as [] rather than null.
    /// </summary>
    public List<string> Differences { get; set; } = new();
    public string? ApplyError { get; set; }
}

public sealed class ArcherNetworkStateDto
{
    public List<ArcherNetworkPortDto> Ports { get; set; } = new();
    public bool Persistent { get; set; }
    /// <summary>
    /// Nullable, unlike Ports, which starts as an empty list.
    /// </summary>
    public ArcherNetworkChangeDto? Change { get; set; }
}

public sealed class ArcherNetworkChangeDto
{
    public string Interface { get; set; } = "";
    public bool Active { get; set; }
    public string Phase { get; set; } = "";
    public string Message { get; set; } = "";
    public string? OldGrpcUri { get; set; }
    public string? NewGrpcUri { get; set; }
    public DateTimeOffset StartedAt { get; set; }
    public DateTimeOffset? FinishedAt { get; set; }
}

public sealed class ArcherNetworkSetDto
{
    public string Interface { get; set; } = "";
    public ArcherNetworkConfigDto Config { get; set; } = new();
    /// <summary>
    /// Defaults to 120 when the body omits it; the S suffix marks the unit as seconds.
    /// </summary>
    public int RevertAfterS { get; set; } = 120;
}

public sealed class ArcherInterfaceDto
{
    public string Interface { get; set; } = "";
}

public sealed class ArcherFirmwareReleaseDto
{
    public string Version { get; set; } = "";
    public string File { get; set; } = "";
    public long Size { get; set; }
}

public sealed class ArcherFirmwareProgressDto
{
    public string State { get; set; } = "";
    public bool Active { get; set; }
    public string? Source { get; set; }
    /// <summary>
    /// Percent is stored separately from BytesDone and BytesTotal, and nothing here keeps the three
    /// consistent.
    /// </summary>
    public int Percent { get; set; }
    public long BytesDone { get; set; }
    public long BytesTotal { get; set; }
    public string? FromVersion { get; set; }
    public string? ToVersion { get; set; }
    public string Message { get; set; } = "";
    public DateTimeOffset StartedAt { get; set; }
    public DateTimeOffset? FinishedAt { get; set; }
}

public sealed class ArcherFirmwareStateDto
{
    public List<ArcherFirmwareReleaseDto> Releases { get; set; } = new();
    public string? OsVersion { get; set; }
    public int ActiveSlot { get; set; }
    /// <summary>
    /// Sizes are longs, like Size on releases, so values above the int range fit.
    /// </summary>
    public long MaxBytes { get; set; }
    public long FreeBytes { get; set; }
    public string? UnitError { get; set; }
    public ArcherFirmwareProgressDto? Progress { get; set; }
}

public sealed class ArcherFirmwareInstallDto
{
    public string Version { get; set; } = "";
}

public sealed class ArcherFirmwareStartResultDto
{
    /// <summary>
    /// Both InstanceId and Error can be set at once, since nothing here prevents it; InstanceId is
    /// 0 when unset.
    /// </summary>
    public long InstanceId { get; set; }
    public string? Error { get; set; }
}
