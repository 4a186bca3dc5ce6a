namespace ValbeLia.WebServer.DataTransferObjects
{
    /// <summary>
    /// WebSocket relay DTO for live party-line membership snapshots.
    /// Matches the client-side InstancePartyLineMembersLiveWebSocketEvent.
    /// </summary>
    public class PartyLineMembersEntryWebSocketDto
    {
        /// <summary>
        /// Party-line id as an unsigned value, matching the instance's numbering.
        /// </summary>
        public uint PartyLineId { get; set; }
        public List<AudioChannelDto> Listeners { get; set; } = new();
        public List<AudioChannelDto> Talkers { get; set; } = new();
    }

    /// <summary>
    /// Full membership snapshot; each message replaces the earlier one rather than adding to it.
    /// </summary>
    public class InstancePartyLineMembersLiveWebSocketDto
    {
        public int InstanceId { get; set; }
        public List<PartyLineMembersEntryWebSocketDto> Memberships { get; set; } = new();
    }
}
