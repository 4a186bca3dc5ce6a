/*
 * Data shapes for the update features: release summaries, the admin host's update capability,
 * per-instance update progress, an overview that nests all of these, start requests and results,
 * bundle import results, and uploads of a signed payload and of a public key. The types hold no
 * logic, and their only behaviour is their initial values. Strings set to "" and lists set to
 * empty lists start non-null, while reference properties without an initializer start null.
 */
using ValbeLia.Services.Updates;
using System.Text.Json;

namespace ValbeLia.WebServer.DataTransferObjects;

public class ReleaseSummaryDto
{
    public string Version { get; set; } = "";
    public string Channel { get; set; } = "";
    public string? Released { get; set; }
    public string? NotesUrl { get; set; }
}

public class AdminUpdateCapabilityDto
{
    public string Kind { get; set; }
    public bool CanSelfUpdate { get; set; }
    public bool InDocker { get; set; }
    public string Reason { get; set; }
    public string Platform { get; set; } = "";
}

public class UpdateProgressDto
{
    public long? InstanceId { get; set; }
    public CoreUpdateState State { get; set; }
    public bool Active { get; set; }
    public string Message { get; set; }
    public string TargetVersion { get; set; }
    /// <summary>
    /// Byte counts are long, so totals above the int range of about 2 GB still fit.
    /// </summary>
    public long BytesDone { get; set; }
    public long BytesTotal { get; set; }
    public string DockerImage { get; set; }
    public DateTimeOffset StartedAt { get; set; }
    public DateTimeOffset? FinishedAt { get; set; }
}

public class UpdatesOverviewDto
{
    public string AdminVersion { get; set; } = "";
    /// <summary>
    /// Built eagerly so a new overview always has a capability object, unlike LatestAdmin,
    /// AdminProgress and CoreRelease, which start null.
    /// </summary>
    public AdminUpdateCapabilityDto AdminCapability { get; set; } = new AdminUpdateCapabilityDto();
    public string Channel { get; set; } = "";
    public string ManifestBaseUrl { get; set; } = "";
    public string ExpectedCoreVersion { get; set; }
    public DateTimeOffset? LastChecked { get; set; }
    public string LastError { get; set; }
    public string LastSource { get; set; }
    public ReleaseSummaryDto LatestAdmin { get; set; }
    public bool AdminUpdateAvailable { get; set; }
    public UpdateProgressDto AdminProgress { get; set; }
    public List<long> CoresBehind { get; set; } = new List<long>();
    public List<UpdateProgressDto> Cores { get; set; } = new List<UpdateProgressDto>();
    public ReleaseSummaryDto CoreRelease { get; set; }
    public string CoreDockerImage { get; set; }
    public string AdminDockerImage { get; set; }
}

public class UpdateCoreRequestDto
{
    public string? Version { get; set; }
    public bool AllowDowngrade { get; set; }
}

public class UpdateAdminRequestDto
{
    public string? Version { get; set; }
}

public class UpdateStartResultDto
{
    public long? InstanceId { get; set; }
    public string Error { get; set; }
}

public class BundleImportResultDto
{
    public List<string> Manifests { get; set; } = new();
    public List<string> Packages { get; set; } = new();
    public List<string> Skipped { get; set; } = new();
}

public class UploadMasterDto
{
    /// <summary>
    /// Payload is held as a JsonElement, which keeps the JSON as received instead of binding it to
    /// a typed class, while the signature travels as Base64 text.
    /// </summary>
    public JsonElement Payload { get; set; }
    public string SignatureBase64 { get; set; }
    public string KeyVersion { get; set; }
}

public class UploadPublicKeyDto
{
    public string? KeyVersion { get; set; }
    public string? PublicKeyPem { get; set; }
    public string? Algorithm { get; set; }
}

public class UpsertMasterRequest
{
    /// <summary>
    /// IFormFile carries a multipart form upload.
    /// </summary>
    public Microsoft.AspNetCore.Http.IFormFile File { get; set; }
}
