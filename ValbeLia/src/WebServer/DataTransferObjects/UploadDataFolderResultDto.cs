/*
 * Reports the outcome of uploading a data folder to the core: file count, bytes and skipped
 * entries, whether a restart is needed, and the speech models listed for the backup, each as a
 * BackupSpeechModelDto.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class UploadDataFolderResultDto
{
    public SystemActionStatus Status { get; set; }

    /// <summary>The core's wording on failure.</summary>
    public string? Error { get; set; }
    public int Files { get; set; }
    public long FileBytes { get; set; }
    public int Skipped { get; set; }
    public bool RestartRequired { get; set; }

    public bool SpeechModelsRemoved { get; set; }

    /// <summary>
    /// Starts as an empty list, so it is never null by default.
    /// </summary>
    public List<BackupSpeechModelDto> BackupSpeechModels { get; set; } = new();
}

public class BackupSpeechModelDto
{
    public SpeechEngine Engine { get; set; }

    public string ModelId { get; set; } = "";

    public string DisplayName { get; set; } = "";

    public long SizeBytes { get; set; }

    public bool FromCatalog { get; set; }
}
