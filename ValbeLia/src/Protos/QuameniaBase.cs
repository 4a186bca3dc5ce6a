/*
 * Protobuf enums shared across the contract: audio action results, codecs, audio direction and
 * entity types. Each member's OriginalName keeps the proto name for text and JSON forms, and each
 * number is the value carried on the wire, so changing one breaks peers that still send the old
 * number. Unknown is zero in all four enums, which is what an unset field decodes to.
 */
using global::System.Diagnostics;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

#region Designer generated code
namespace ValbeLia.Protos {
  #region Enums
  /// <summary>
  /// Values 0 to 4 match ChannelActionStatus name for name; PortInUse (5) has no counterpart there,
  /// so mapping between the two needs a case for it.
  /// </summary>
  public enum AudioActionStatus {
    [pbr::OriginalName("AUDIO_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("AUDIO_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("AUDIO_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("AUDIO_ACTION_STATUS_INVALID")] Invalid = 3,
    [pbr::OriginalName("AUDIO_ACTION_STATUS_UNLICENSED")] Unlicensed = 4,
    [pbr::OriginalName("AUDIO_ACTION_STATUS_PORT_IN_USE")] PortInUse = 5,
  }

  public enum Codec {
    [pbr::OriginalName("CODEC_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("CODEC_L16")] L16 = 1,
    [pbr::OriginalName("CODEC_L24")] L24 = 2,
    [pbr::OriginalName("CODEC_OPUS")] Opus = 3,
    [pbr::OriginalName("CODEC_CODEC2")] Codec2 = 4,
    [pbr::OriginalName("CODEC_G711U")] G711U = 5,
    [pbr::OriginalName("CODEC_G711A")] G711A = 6,
    /// <summary>
    /// Wavpack is 7 here but 4 in AudioRecordingFormat, so the two enums cannot be converted into
    /// each other by number.
    /// </summary>
    [pbr::OriginalName("CODEC_WAVPACK")] Wavpack = 7,
  }

  public enum AudioDirection {
    [pbr::OriginalName("AUDIODIRECTION_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("AUDIODIRECTION_INBOUND")] Inbound = 1,
    [pbr::OriginalName("AUDIODIRECTION_OUTBOUND")] Outbound = 2,
  }

  public enum EntityType {
    [pbr::OriginalName("ENTITYTYPE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("ENTITYTYPE_SYSTEM")] System = 1,
    [pbr::OriginalName("ENTITYTYPE_PANEL")] Panel = 2,
    [pbr::OriginalName("ENTITYTYPE_PANEL_KEY")] PanelKey = 3,
    [pbr::OriginalName("ENTITYTYPE_PARTYLINE")] Partyline = 4,
    [pbr::OriginalName("ENTITYTYPE_AUDIOCHANNEL")] Audiochannel = 5,
    [pbr::OriginalName("ENTITYTYPE_INPUT_DEVICE")] InputDevice = 6,
    [pbr::OriginalName("ENTITYTYPE_OUTPUT_DEVICE")] OutputDevice = 7,
    [pbr::OriginalName("ENTITYTYPE_OUTBOUND_CHANNEL")] OutboundChannel = 8,
    [pbr::OriginalName("ENTITYTYPE_INBOUND_CHANNEL")] InboundChannel = 9,
    [pbr::OriginalName("ENTITYTYPE_AUDIO_FILE_CHANNEL")] AudioFileChannel = 10,
    [pbr::OriginalName("ENTITYTYPE_TONE_CHANNEL")] ToneChannel = 11,
    [pbr::OriginalName("ENTITYTYPE_AUDIO_RECORDING")] AudioRecording = 12,
    [pbr::OriginalName("ENTITYTYPE_SIP_CHANNEL")] SipChannel = 13,
    [pbr::OriginalName("ENTITYTYPE_WEBRTC_CHANNEL")] WebrtcChannel = 14,
    [pbr::OriginalName("ENTITYTYPE_STREAM_ROUTING_CHANNEL")] StreamRoutingChannel = 15,
    [pbr::OriginalName("ENTITYTYPE_PACKET_FORWARDING_CHANNEL")] PacketForwardingChannel = 16,
    /// <summary>
    /// Number 17 is not assigned, so values from Nmos onward are not contiguous with those before
    /// it; match them by constant, not by position.
    /// </summary>
    [pbr::OriginalName("ENTITYTYPE_NMOS")] Nmos = 18,
    [pbr::OriginalName("ENTITYTYPE_DUPLEX_STREAM")] DuplexStream = 19,
    [pbr::OriginalName("ENTITYTYPE_EVENT")] Event = 20,
    [pbr::OriginalName("ENTITYTYPE_VIDEO_INBOUND")] VideoInbound = 21,
    [pbr::OriginalName("ENTITYTYPE_VIDEO_OUTBOUND")] VideoOutbound = 22,
    [pbr::OriginalName("ENTITYTYPE_VIDEO_FILE")] VideoFile = 23,
    [pbr::OriginalName("ENTITYTYPE_VIDEO_RECORDING")] VideoRecording = 24,
    [pbr::OriginalName("ENTITYTYPE_WEBCAM")] Webcam = 25,
  }

  #endregion

}

#endregion Designer generated code
