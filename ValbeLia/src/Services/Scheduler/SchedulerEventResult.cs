using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// Result envelope returned by scheduler create endpoints.
    /// </summary>
    public sealed class SchedulerEventResult
    {
        /// <summary>
        /// Indicates whether creation request was accepted.
        /// </summary>
        [Required]
        public bool Success { get; init; }

        /// <summary>
        /// Local scheduler event identifier when creation succeeds.
        /// </summary>
        public long? EventId { get; init; }

        /// <summary>
        /// Optional user-facing status or validation message.
        /// </summary>
        [Required]
        public string Message { get; init; } = string.Empty;

        /// <summary>
        /// Creates a successful result envelope.
        /// </summary>
        public static SchedulerEventResult Ok(long? eventId = null) 
            => new() { Success = true, EventId = eventId };

        /// <summary>
        /// Creates a failed result envelope.
        /// </summary>
        public static SchedulerEventResult Fail(string message)
            => new() { Success = false, Message = message };

    }
}
