/*
 * Request and response shapes for party lines. Create and update bodies carry a label, optional
 * page, categories, IntrameshGlobal, transcription settings and an optional enabled flag. Only the
 * create body carries AtherInstanceAudioNetworkConfigurationModelId, and it is required there.
 */
using ValbeLia.Services;

namespace ValbeLia.WebServer.Controllers;

public class PartyLineCreateDto
{
    public required string Label { get; set; }
    public string? Page { get; set; }
    public List<string> Categories { get; set; }
    public required long AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    public bool IntrameshGlobal { get; set; }
    public PartyLineTranscriptionDto Transcription { get; set; }
    public bool? Enabled { get; set; }
}

public class PartyLineUpdateDto
{
    public required string Label { get; set; }
    public string? Page { get; set; }
    public List<string> Categories { get; set; }
    public bool IntrameshGlobal { get; set; }
    public PartyLineTranscriptionDto Transcription { get; set; }
    public bool? Enabled { get; set; }
}

public class PartyLineCategoryAddDto
{
    public required string Category { get; set; }
}

public class PartyLineSpecifiersResponse
{
    /// <summary>
    /// Both lists start empty, so a response with nothing to report serializes empty arrays rather
    /// than null.
    /// </summary>
    public List<string> Pages { get; set; } = [];
    public List<string> Categories { get; set; } = [];
}
