/*
 * Speech-model shapes for the web API: files, catalog entries, installed models with their users,
 * download requests, transfer progress and action results. Most are plain property bags. The only
 * conversion here is SpeechModelTransferDto.From, which copies a service-side transfer state into
 * the API shape. Enum fields use the proto types directly, so the API reports those enum values
 * unchanged.
 */
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Speech model DTOs; they mirror the corresponding proto messages.
    /// </summary>
    public class SpeechModelFileDto
    {
        public string Name { get; set; } = "";
        /// <summary>
        /// Null when the file has no download location; Sha256 is nullable in the same way.
        /// </summary>
        public string? Url { get; set; }
        public long SizeBytes { get; set; }
        public string? Sha256 { get; set; }
    }

    /// <summary>
    /// One catalog model, with whether it is installed.
    /// </summary>
    public class SpeechModelCatalogEntryDto
    {
        public string ModelId { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public SpeechEngine Engine { get; set; }
        public SpeechModelKind Kind { get; set; }
        /// <summary>
        /// Starts empty, so a model with no languages serializes an empty list rather than null.
        /// </summary>
        public List<string> Languages { get; set; } = new();
        public bool Streaming { get; set; }
        public bool SupportsTranslation { get; set; }
        public long DownloadSizeBytes { get; set; }
        public long MemoryBytes { get; set; }
        public float RelativeSpeed { get; set; }
        public string Description { get; set; } = "";
        public string License { get; set; } = "";
        /// <summary>
        /// Tells the caller whether this catalog model is already present locally.
        /// </summary>
        public bool Installed { get; set; }
    }

    /// <summary>
    /// A user of a speech model.
    /// </summary>
    public class SpeechModelUserDto
    {
        public uint SessionId { get; set; }
        public string? Name { get; set; }
    }

    /// <summary>
    /// A speech model with its state, origin, install time and users.
    /// </summary>
    public class SpeechModelDto
    {
        public string ModelId { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public SpeechEngine Engine { get; set; }
        public SpeechModelKind Kind { get; set; }
        public List<string> Languages { get; set; } = new();
        public bool Streaming { get; set; }
        public bool SupportsTranslation { get; set; }
        public long SizeBytes { get; set; }
        public long MemoryBytes { get; set; }
        public SpeechModelState State { get; set; }
        public string? Error { get; set; }
        public bool FromCatalog { get; set; }
        /// <summary>
        /// Null when the time of install is not known.
        /// </summary>
        public DateTimeOffset? InstalledAt { get; set; }
        /// <summary>
        /// Lists each session using the model; Name may be null when a session has no name.
        /// </summary>
        public List<SpeechModelUserDto> UsedBy { get; set; } = new();
    }

    public class SpeechModelsDto
    {
        public List<SpeechModelDto> Models { get; set; } = new();
        /// <summary>
        /// Reported alongside Models so a client can compare free space with a model's size.
        /// </summary>
        public long FreeDiskBytes { get; set; }
    }

    /// <summary>
    /// Metadata and files of a custom speech model.
    /// </summary>
    public class CustomSpeechModelDto
    {
        public string ModelId { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public SpeechEngine Engine { get; set; }
        public SpeechModelKind Kind { get; set; }
        public List<string> Languages { get; set; } = new();
        public bool Streaming { get; set; }
        public bool SupportsTranslation { get; set; }
        /// <summary>
        /// The files that make up a custom model, each with its optional URL and hash.
        /// </summary>
        public List<SpeechModelFileDto> Files { get; set; } = new();
    }

    /// <summary>
    /// Download request: a catalog model, a custom model, or a model taken from another instance;
    /// <see cref="Overwrite"/> replaces an installed model.
    /// </summary>
    public class DownloadSpeechModelDto
    {
        /// <summary>
        /// CatalogModelId, Custom and FromModelId are alternative sources; the DTO itself does not
        /// check that only one is set.
        /// </summary>
        public string? CatalogModelId { get; set; }
        public CustomSpeechModelDto? Custom { get; set; }
        public string? FromModelId { get; set; }
        /// <summary>
        /// Names the instance whose model FromModelId refers to.
        /// </summary>
        public long? FromInstanceId { get; set; }
        public bool Overwrite { get; set; }
    }

    public class SpeechModelTransferDto
    {
        public string Id { get; set; } = "";
        public string ModelId { get; set; } = "";
        public string Source { get; set; } = "";
        public string? StartedBy { get; set; }
        public DateTimeOffset StartedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
        public SpeechModelTransferPhase Phase { get; set; }
        public string? CurrentFile { get; set; }
        /// <summary>
        /// Progress counts toward BytesTotal; for example, 250 of 1000 bytes is a quarter done.
        /// </summary>
        public long BytesDone { get; set; }
        public long BytesTotal { get; set; }
        public string? Error { get; set; }
        public bool Finished { get; set; }

        /// <summary>
        /// Reads each field once at call time, so the DTO is a snapshot; later changes to the
        /// transfer state do not reach it.
        /// </summary>
        public static SpeechModelTransferDto From(
            ValbeLia.Services.SpeechModelTransferState s) =>
            new()
            {
                Id = s.Id,
                ModelId = s.ModelId,
                Source = s.Source,
                StartedBy = s.StartedBy,
                StartedAt = s.StartedAt,
                UpdatedAt = s.UpdatedAt,
                Phase = s.Phase,
                CurrentFile = s.CurrentFile,
                BytesDone = s.BytesDone,
                BytesTotal = s.BytesTotal,
                Error = s.Error,
                Finished = s.Finished,
            };
    }

    /// <summary>
    /// Upload reply: status plus the installed model or the error.
    /// </summary>
    public class SpeechModelUploadResultDto
    {
        /// <summary>
        /// Model is filled on success, and Error explains a failure.
        /// </summary>
        public AudioActionStatus Status { get; set; }
        public string? Error { get; set; }
        public SpeechModelDto? Model { get; set; }
    }

    public class SpeechModelActionResultDto
    {
        /// <summary>
        /// Status of an action on the model identified by ModelId.
        /// </summary>
        public AudioActionStatus Status { get; set; }
        public string ModelId { get; set; } = "";
    }

    public class TranscriberSessionIdsDto
    {
        /// <summary>
        /// Starts empty, so a reply with no sessions carries an empty list.
        /// </summary>
        public List<uint> SessionIds { get; set; } = new();
    }
}
