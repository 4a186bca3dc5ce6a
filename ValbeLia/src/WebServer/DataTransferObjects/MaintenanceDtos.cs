using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Request for the first step of a two-step reset; the result carries a token that must be sent
/// back to confirm.
/// </summary>
public class RequestResetToDefaultDto
{
    public string? Reason { get; set; }
    public bool IncludeLicense { get; set; }
}

/// <summary>
/// Token and ExpiresUnixMs are the values a confirmation needs; Error explains a failed Status.
/// </summary>
public class RequestResetToDefaultResultDto
{
    public SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
    public string? Token { get; set; }
    public long ExpiresUnixMs { get; set; }
}

/// <summary>
/// Carries the token from the reset request result; an empty token is the default when none is
/// sent.
/// </summary>
public class ConfirmResetToDefaultDto
{
    public string Token { get; set; } = "";
}

public class CoreActionResultDto
{
    public SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
}

/// <summary>
/// Counts describe what a restore wrote: Files and FileBytes for restored entries, Skipped for
/// entries left out.
/// </summary>
public class UploadDataFolderResultDto
{
    public SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
    public int Files { get; set; }
    public long FileBytes { get; set; }
    public int Skipped { get; set; }
    public bool RestartRequired { get; set; }

    /// <summary>
    /// True when the archive no longer contained speech model directories
    /// and they were removed instead of restored.
    /// </summary>
    public bool SpeechModelsRemoved { get; set; }

    /// <summary>
    /// The models checked into the backup, so a panel can still download
    /// them for a target core whose archive does not ship them.
    /// </summary>
    public List<BackupSpeechModelDto> BackupSpeechModels { get; set; } = new();
}

/// <summary>One speech model checked into a backup's data folder.</summary>
public class BackupSpeechModelDto
{
    /// <summary>
    /// Identifies the model inside the backup and is the key used when fetching it again.
    /// </summary>
    public string ModelId { get; set; } = "";
    public SpeechEngine Engine { get; set; }
    public string DisplayName { get; set; } = "";
    public long SizeBytes { get; set; }

    /// <summary>
    /// Whether the model is in the public catalog, so the target core can
    /// fetch it from the download page instead of needing the archive.
    /// </summary>
    public bool FromCatalog { get; set; }
}
