/*
 * Plain data carriers for panel audio and video media settings, with no behavior. Profile fields
 * are nullable, so any setting may be left unset. InstancePanelMediaDto adds the instance,
 * optional junction and cluster ids, and flags for whether audio or video was customized. The save
 * result pairs that media with a list of warning strings.
 */
using System.Collections.Generic;
using ValbeLia.Models;
using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

public class PanelAudioProfileDto
{
    public PanelAudioCodecDto? Codec { get; set; }

    public PanelOpusApplicationDto? Application { get; set; }
    public int? BitrateKbps { get; set; }
    public int? Complexity { get; set; }
    public int? PacketTimeMs { get; set; }
    public bool? Fec { get; set; }
    public bool? Dtx { get; set; }

    public int? PacketLossPercent { get; set; }
}

public class PanelVideoProfileDto
{
    public PanelVideoCodecDto? Codec { get; set; }

    public int? MaxKbps { get; set; }
    public int? MaxHeight { get; set; }
    public int? MaxFps { get; set; }
}

public class PanelMediaProfileDto
{
    public PanelAudioProfileDto? Audio { get; set; }
    public PanelVideoProfileDto? Video { get; set; }
}

public class InstancePanelMediaDto
{
    public long InstanceId { get; set; }
    public string InstanceName { get; set; } = "";

    public long? JunctionId { get; set; }
    public long? ClusterId { get; set; }

    /// <summary>
    /// Both profiles start out empty rather than null, so they stay non-null unless a caller sets
    /// them to null.
    /// </summary>
    public PanelAudioProfileDto Audio { get; set; } = new();
    public PanelVideoProfileDto Video { get; set; } = new();

    public bool AudioCustomized { get; set; }
    public bool VideoCustomized { get; set; }
}

public class InstancePanelMediaSaveResultDto
{
    public InstancePanelMediaDto Media { get; set; } = new();

    public List<string> Warnings { get; set; } = [];
}

public class PanelSessionMediaDto
{
    public PanelMediaSourceDto? AudioFrom { get; set; }
    public PanelMediaSourceDto? VideoFrom { get; set; }

    public PanelAudioProfileDto Audio { get; set; } = new();
    public PanelVideoProfileDto Video { get; set; } = new();
}
