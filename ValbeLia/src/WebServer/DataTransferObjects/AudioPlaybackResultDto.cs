namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Outcome of a playback action on the core (play, pause, resume, stop, seek, repeat). Written
    /// from its caller, AudioPlaybackController: Error is null on success.
    /// </summary>
    public class AudioPlaybackResultDto
    {
        public bool Success { get; set; }

        public string? Error { get; set; }
    }
}
