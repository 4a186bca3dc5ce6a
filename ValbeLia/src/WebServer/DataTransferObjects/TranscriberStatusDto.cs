using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Live state of one transcription job, streamed off
    /// <c>GET /api/transcriber/{id}/events</c>. Mirrors the proto
    /// <c>TranscriberStatus</c>. Empty strings map to nulls so the client doesn't
    /// have to distinguish "" from absent.
    /// </summary>
    public class TranscriberStatusDto
    {
        public uint SessionId { get; set; }

        public TranscriberState State { get; set; }

        public string? Error { get; set; }

        public float RealTimeFactor { get; set; }

        public long QueuedMs { get; set; }

        public bool FallingBehind { get; set; }

        public long DroppedMs { get; set; }

        public long Segments { get; set; }

        public long KeywordHits { get; set; }

        public string? CurrentFilePath { get; set; }

        public string? DetectedLanguage { get; set; }

        /// <summary>
        /// Copies the proto field for field. Error, CurrentFilePath and DetectedLanguage turn ""
        /// into null, so a status with no error serializes Error as null rather than as an empty
        /// string.
        /// </summary>
        public static TranscriberStatusDto From(TranscriberStatus s) => new()
        {
            SessionId = s.SessionId,
            State = s.State,
            Error = string.IsNullOrEmpty(s.Error) ? null : s.Error,
            RealTimeFactor = s.RealTimeFactor,
            QueuedMs = s.QueuedMs,
            FallingBehind = s.FallingBehind,
            DroppedMs = s.DroppedMs,
            Segments = s.Segments,
            KeywordHits = s.KeywordHits,
            CurrentFilePath = string.IsNullOrEmpty(s.CurrentFilePath) ? null : s.CurrentFilePath,
            DetectedLanguage = string.IsNullOrEmpty(s.DetectedLanguage) ? null : s.DetectedLanguage,
        };
    }

    /// <summary>
    /// The core's STT settings + what was detected about the host at startup.
    /// <c>UseGpu</c> is the admin's toggle — the GPU chips are used only when it's on and
    /// QuameniaSilverfish was built with CUDA. The limits are read-only, pushed by LicenseSpring.
    /// </summary>
    public class SpeechToTextSettingsDto
    {
        /// <summary>
        /// The limit fields are only carried here; nothing in this DTO checks or enforces them.
        /// </summary>
        public int MaxRunningTranscribers { get; set; }

        public int MaxThreads { get; set; }

        public int MaxQueueMs { get; set; }

        public bool UseGpu { get; set; }

        public bool GpuAvailable { get; set; }

        /// <summary>
        /// Starts empty rather than null, so a host that reports no engines still serializes as an
        /// empty list.
        /// </summary>
        public List<SpeechEngine> EnginesAvailable { get; set; } = new();
    }
}
