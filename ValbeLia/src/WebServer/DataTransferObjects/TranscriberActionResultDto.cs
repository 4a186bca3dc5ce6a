using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// Outcome of a transcriber action (START / PAUSE / RESUME / RESTART / STOP / CONFIGURE).
    /// Mirrors <c>AudioActionResult</c>.
    /// </summary>
    public class TranscriberActionResultDto
    {
        /// <summary>
        /// Session the action applied to; read it together with Status, which says whether the
        /// action took effect.
        /// </summary>
        public uint SessionId { get; set; }

        public AudioActionStatus Status { get; set; }
    }
}
