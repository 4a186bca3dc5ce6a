/*
 * Request and response shapes for party lines: a create body, an update body, and the lists of
 * page and category strings. Only the create body carries an intramesh cluster id. Its
 * IntrameshGlobal is a plain bool, while the update body's is nullable.
 */
using System.Collections.Generic;
using ValbeLia.Services;


namespace ValbeLia.WebServer.Controllers;


public class PartyLineCreateDto
{
    public required string Label { get; set; }
    public string? Page { get; set; }
    public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    public long? IntrameshClusterModelId { get; set; }
    public List<string>? Categories { get; set; }
    public bool IntrameshGlobal { get; set; }
    public bool? Enabled { get; set; }
    /// <summary>Per-slot live-transcription settings.</summary>
    public PartyLineTranscriptionDto? Transcription { get; set; }
}

public class PartyLineUpdateDto
{
    public required string Label { get; set; }
    public string? Page { get; set; }
    public List<string>? Categories { get; set; }
    public bool? IntrameshGlobal { get; set; }
    public long? AtherInstanceAudioNetworkConfigurationModelId { get; set; }
    public bool? Enabled { get; set; }
    /// <summary>Per-slot live-transcription settings.</summary>
    public PartyLineTranscriptionDto? Transcription { get; set; }
}

/// <summary>Page and category strings of the party lines.</summary>
public class PartyLineSpecifiersResponse
{
    /// <summary>
    /// Both lists start empty, so a response built without setting them serializes empty arrays
    /// rather than null.
    /// </summary>
    public List<string> Pages { get; set; } = new();
    public List<string> Categories { get; set; } = new();
}
