using Google.Protobuf.Collections;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// The event id and party-line key of a stream's event activator, absent for ordinary streams.
    /// </summary>
    public class ScheduledEventOriginDto
    {
        /// <summary>
        /// Only set through Of, which copies the fields from the first event-activator branch it
        /// finds.
        /// </summary>
        public string EventId { get; set; } = string.Empty;

        public string PartyLineKey { get; set; } = string.Empty;

        /// <summary>
        /// The event-activator branch of an activator list, or null when no branch is one.
        /// </summary>
        public static ScheduledEventOriginDto? Of(RepeatedField<StreamActivator>? activators)
        {
            // Takes only the first event activator; a null list or one without such a branch gives
            // null.
            var origin = activators?.FirstOrDefault(a => a.ActivationCase == StreamActivator.ActivationOneofCase.EventActivator)?.EventActivator;
            return origin == null
                ? null
                : new ScheduledEventOriginDto
                {
                    EventId = origin.EventId,
                    PartyLineKey = origin.PartyLineKey
                };
        }
    }
}
