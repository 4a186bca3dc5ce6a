/*
 * Describes what activated audio: its entity type, dB level and seconds active, plus three
 * optional detail objects for party line, panel key and system activators.
 */
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AudioActivatorDto
{
    public EntityType Type { get; set; }
    public int DbLevel { get; set; }
    public int SecondsActive { get; set; }
    public PartyLineActivatorDto? PartyLineActivator { get; set; }
    public PanelKeyActivatorDto? PanelKeyActivator { get; set; }
    public SystemActivatorDto? SystemActivator { get; set; }
}

public class PartyLineActivatorDto
{
    public uint PartyLineId { get; set; }
}

public class PanelKeyActivatorDto
{
    public int PanelId { get; set; }
    public int KeyPosition { get; set; }
}

public class SystemActivatorDto
{
    public int StreamKey { get; set; }
}
