/*
 * Carries channel-map data between the web server and its clients. A map response lists inputs,
 * outputs and the active routing entries, a request pairs a node base URL with the entries to
 * apply, and an event-state response lists sources. Each response pairs a Supported flag and an
 * optional Error with its lists, which start empty rather than null.
 */
using System.Collections.Generic;

namespace ValbeLia.WebServer.DataTransferObjects
{
    public class NmosChannelMapEntryDto
    {
        public string OutputId { get; set; } = "";
        public int OutputChannel { get; set; }

        /// <summary>
        /// Both input fields are nullable, so an entry can name an output and channel while its
        /// input stays unset.
        /// </summary>
        public string? InputId { get; set; }

        public int? InputChannel { get; set; }
    }

    public class NmosChannelMapDto
    {
        public bool Supported { get; set; }

        public string? Error { get; set; }
        public List<NmosChannelMapInputDto> Inputs { get; set; } = new List<NmosChannelMapInputDto>();
        public List<NmosChannelMapOutputDto> Outputs { get; set; } = new List<NmosChannelMapOutputDto>();
        public List<NmosChannelMapEntryDto> Active { get; set; } = new List<NmosChannelMapEntryDto>();
    }

    public class NmosChannelMapRequestDto
    {
        public string NodeBaseUrl { get; set; } = "";
        public List<NmosChannelMapEntryDto> Entries { get; set; } = new List<NmosChannelMapEntryDto>();
    }

    public class NmosEventStatesDto
    {
        public bool Supported { get; set; }

        public string? Error { get; set; }
        public List<NmosEventStateDto> Sources { get; set; } = new List<NmosEventStateDto>();
    }
}
