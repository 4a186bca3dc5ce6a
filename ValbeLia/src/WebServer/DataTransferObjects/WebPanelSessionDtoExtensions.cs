/*
 * Shapes live panel session data from the protobuf WebPanelSession into DTOs for the web server.
 * ToDto copies identity and relay fields straight across, turns each optional measurement into
 * null when the proto has not set it, and hands the media profiles to MediaDto. LivePanelUserDto
 * is the container that groups those session DTOs under one account.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services.WebPanel;

namespace ValbeLia.WebServer.DataTransferObjects;

// A single connected panel session's own numbers - never aggregated across sessions.
public class WebPanelSessionDto
{
    public uint   ConnectionId        { get; set; }
    public uint   TalkSessionId        { get; set; }
    public uint   ListenSessionId      { get; set; }
    public uint   RoleId             { get; set; }
    // Distinguishes one browser/account session from another.
    public string WebUserId          { get; set; } = "";
    // Whether the session goes through a relay, and by which protocol.
    public bool   Relayed            { get; set; }
    public string RelayProtocol      { get; set; } = "";
    public PanelSessionMediaDto? Media { get; set; }
    /// <summary>
    /// Each measurement is null when the session has not reported it, so a missing value is not
    /// confused with a real 0 ms reading.
    /// </summary>
    public double? RoundTripMs           { get; set; }
    public double? JitterBufferMs         { get; set; }
    public double? JitterBufferTargetMs   { get; set; }
    public double? JitterBufferMinimumMs  { get; set; }
    public double? OutputLatencyMs        { get; set; }
    public double? CoreReceiveMs          { get; set; }
    public bool?   LowLatency             { get; set; }
}

// Active live sessions grouped under the account that owns them. A user may have several sessions,
// and legacy duplicate Web accounts with the same login are listed here under their actual Id.
public class LivePanelUserDto
{
    public string WebUserId { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public List<WebPanelSessionDto> Sessions { get; set; } = [];
    /// <summary>
    /// Counted in seconds since the Unix epoch, unlike the millisecond timestamps used by the
    /// status DTOs.
    /// </summary>
    public long LastLoginUnixSeconds { get; set; }
}

public static class WebPanelSessionDtoExtensions
{
    /// <summary>
    /// Plain proto scalars are copied directly. Only the fields that carry Has* presence flags go
    /// through the null check.
    /// </summary>
    public static WebPanelSessionDto ToDto(this WebPanelSession session) => new()
    {
        WebUserId = session.WebUserId,
        ConnectionId = session.ConnectionId,
        TalkSessionId = session.TalkSessionId,
        ListenSessionId = session.ListenSessionId,
        RoleId = session.RoleId,
        Relayed = session.Relayed,
        RelayProtocol = session.RelayProtocol,
        RoundTripMs = session.HasRoundTripMs ? session.RoundTripMs : null,
        JitterBufferMs = session.HasJitterBufferMs ? session.JitterBufferMs : null,
        JitterBufferTargetMs = session.HasJitterBufferTargetMs ? session.JitterBufferTargetMs : null,
        JitterBufferMinimumMs = session.HasJitterBufferMinimumMs ? session.JitterBufferMinimumMs : null,
        OutputLatencyMs = session.HasOutputLatencyMs ? session.OutputLatencyMs : null,
        CoreReceiveMs = session.HasCoreReceiveMs ? session.CoreReceiveMs : null,
        LowLatency = session.HasLowLatency ? session.LowLatency : null,
        Media = MediaDto(session)
    };

    /// <summary>
    /// Returns null only when the session carries neither profile. If just one is present, the
    /// other becomes a default-constructed DTO rather than null, so readers of Media can use Audio
    /// and Video without null checks. AudioFrom and VideoFrom are mapped by
    /// PanelMediaProfiles.Source in both cases.
    /// </summary>
    public static PanelSessionMediaDto? MediaDto(this WebPanelSession session) =>
        session.AudioProfile == null && session.VideoProfile == null
            ? null
            : new()
            {
                Audio = session.AudioProfile == null
                    ? new PanelAudioProfileDto()
                    : PanelMediaProfiles.FromProto(session.AudioProfile),
                Video = session.VideoProfile == null
                    ? new PanelVideoProfileDto()
                    : PanelMediaProfiles.FromProto(session.VideoProfile),
                AudioFrom = PanelMediaProfiles.Source(session.AudioFrom),
                VideoFrom = PanelMediaProfiles.Source(session.VideoFrom)
            };
}
