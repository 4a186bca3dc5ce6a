#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {

  /// <summary>
  /// Start and stop actions sit on adjacent numbers with the start first, for example
  /// RecordingStart 6 and RecordingStop 7, or SipDial 2 and SipHangup 3. HttpRequest 1 stands
  /// alone.
  /// </summary>
  public enum ActionType {
    [pbr::OriginalName("ACTION_TYPE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("ACTION_TYPE_HTTP_REQUEST")] HttpRequest = 1,
    [pbr::OriginalName("ACTION_TYPE_SIP_DIAL")] SipDial = 2,
    [pbr::OriginalName("ACTION_TYPE_SIP_HANGUP")] SipHangup = 3,
    [pbr::OriginalName("ACTION_TYPE_AUDIO_FILE_PLAY")] AudioFilePlay = 4,
    [pbr::OriginalName("ACTION_TYPE_AUDIO_FILE_STOP")] AudioFileStop = 5,
    [pbr::OriginalName("ACTION_TYPE_RECORDING_START")] RecordingStart = 6,
    [pbr::OriginalName("ACTION_TYPE_RECORDING_STOP")] RecordingStop = 7,
    [pbr::OriginalName("ACTION_TYPE_PANEL_KEY_ACTIVATE")] PanelKeyActivate = 8,
    [pbr::OriginalName("ACTION_TYPE_PANEL_KEY_DEACTIVATE")] PanelKeyDeactivate = 9,
    [pbr::OriginalName("ACTION_TYPE_PARTYLINE_JOIN")] PartylineJoin = 10,
    [pbr::OriginalName("ACTION_TYPE_PARTYLINE_LEAVE")] PartylineLeave = 11,
    [pbr::OriginalName("ACTION_TYPE_TONE_START")] ToneStart = 12,
    [pbr::OriginalName("ACTION_TYPE_TONE_STOP")] ToneStop = 13,
    [pbr::OriginalName("ACTION_TYPE_TRANSCRIBER_START")] TranscriberStart = 14,
    [pbr::OriginalName("ACTION_TYPE_TRANSCRIBER_STOP")] TranscriberStop = 15,
  }

  /// <summary>
  /// Unknown is 0, so a message that omits this field decodes as Unknown rather than as Talk or
  /// Listen.
  /// </summary>
  public enum Activation {
    [pbr::OriginalName("ACTIVATION_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("ACTIVATION_TALK")] Talk = 1,
    [pbr::OriginalName("ACTIVATION_LISTEN")] Listen = 2,
  }

  /// <summary>
  /// Talk and listen each have their own start and stop, so the four actions cover the two
  /// directions independently.
  /// </summary>
  public enum ActivationAction {
    [pbr::OriginalName("ACTIVATION_ACTION_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("ACTIVATION_ACTION_START_TALK")] StartTalk = 1,
    [pbr::OriginalName("ACTIVATION_ACTION_STOP_TALK")] StopTalk = 2,
    [pbr::OriginalName("ACTIVATION_ACTION_START_LISTEN")] StartListen = 3,
    [pbr::OriginalName("ACTIVATION_ACTION_STOP_LISTEN")] StopListen = 4,
  }

  /// <summary>
  /// Unknown (0, field absent) is kept apart from None (1), which names an explicit idle state.
  /// TalkingAndListening is a single value of 4, not a flag combination, since Talking 2 OR
  /// Listening 3 gives 3, not 4.
  /// </summary>
  public enum ActivationState {
    [pbr::OriginalName("ACTIVATION_STATE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("ACTIVATION_STATE_NONE")] None = 1,
    [pbr::OriginalName("ACTIVATION_STATE_TALKING")] Talking = 2,
    [pbr::OriginalName("ACTIVATION_STATE_LISTENING")] Listening = 3,
    [pbr::OriginalName("ACTIVATION_STATE_TALKING_AND_LISTENING")] TalkingAndListening = 4,
  }

  /// <summary>
  /// Numbers 0 to 4 match AutomationActionStatus and ChannelActionStatus, and PortInUse adds 5.
  /// They are still distinct types, so a conversion by number only lines up for 0 to 4.
  /// </summary>
  public enum AudioActionStatus {
    [pbr::OriginalName("AUDIO_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("AUDIO_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("AUDIO_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("AUDIO_ACTION_STATUS_INVALID")] Invalid = 3,
    [pbr::OriginalName("AUDIO_ACTION_STATUS_UNLICENSED")] Unlicensed = 4,
    [pbr::OriginalName("AUDIO_ACTION_STATUS_PORT_IN_USE")] PortInUse = 5,
  }

  public enum AudioDirection {
    [pbr::OriginalName("AUDIODIRECTION_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("AUDIODIRECTION_INBOUND")] Inbound = 1,
    [pbr::OriginalName("AUDIODIRECTION_OUTBOUND")] Outbound = 2,
  }

  /// <summary>
  /// Error is a state of its own at 4 rather than a flag, so a recording reported as Error is not
  /// also Recording or Paused.
  /// </summary>
  public enum AudioRecordingActivityStatus {
    [pbr::OriginalName("AUDIO_RECORDING_ACTIVITY_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("AUDIO_RECORDING_ACTIVITY_STATUS_STOPPED")] Stopped = 1,
    [pbr::OriginalName("AUDIO_RECORDING_ACTIVITY_STATUS_RECORDING")] Recording = 2,
    [pbr::OriginalName("AUDIO_RECORDING_ACTIVITY_STATUS_PAUSED")] Paused = 3,
    [pbr::OriginalName("AUDIO_RECORDING_ACTIVITY_STATUS_ERROR")] Error = 4,
  }

  /// <summary>
  /// Wav is the only named format, so any other number received stays an unnamed value of this
  /// enum.
  /// </summary>
  public enum AudioRecordingFormat {
    [pbr::OriginalName("AUDIO_RECORDING_FORMAT_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("AUDIO_RECORDING_FORMAT_WAV")] Wav = 1,
  }

  /// <summary>
  /// Anonymous is 0 and there is no separate unknown member, so a message with this field unset
  /// reads as an anonymous principal.
  /// </summary>
  public enum AuthPrincipalKind {
    [pbr::OriginalName("AUTH_PRINCIPAL_KIND_ANONYMOUS")] Anonymous = 0,
    [pbr::OriginalName("AUTH_PRINCIPAL_KIND_API_KEY")] ApiKey = 1,
    [pbr::OriginalName("AUTH_PRINCIPAL_KIND_LOCAL")] Local = 2,
    [pbr::OriginalName("AUTH_PRINCIPAL_KIND_CERTIFICATE")] Certificate = 3,
  }

  /// <summary>
  /// Unspecified 0 is what an absent role field decodes to, so it is distinct from every named
  /// role.
  /// </summary>
  public enum AuthRole {
    [pbr::OriginalName("AUTH_ROLE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("AUTH_ROLE_VIEWER")] Viewer = 1,
    [pbr::OriginalName("AUTH_ROLE_OPERATOR")] Operator = 2,
    [pbr::OriginalName("AUTH_ROLE_ENGINEER")] Engineer = 3,
    [pbr::OriginalName("AUTH_ROLE_ADMIN")] Admin = 4,
    [pbr::OriginalName("AUTH_ROLE_PEER")] Peer = 5,
  }

  /// <summary>
  /// AsIs is 0, so a message that omits this field selects AsIs.
  /// </summary>
  public enum AuthorizationValueMode {
    [pbr::OriginalName("AUTHORIZATION_VALUE_MODE_AS_IS")] AsIs = 0,
    [pbr::OriginalName("AUTHORIZATION_VALUE_MODE_BEARER_PREFIX")] BearerPrefix = 1,
  }

  /// <summary>
  /// Shares numbers 0 to 4 with ChannelActionStatus, but the two stay separate types.
  /// </summary>
  public enum AutomationActionStatus {
    [pbr::OriginalName("AUTOMATION_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("AUTOMATION_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("AUTOMATION_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("AUTOMATION_ACTION_STATUS_INVALID")] Invalid = 3,
    [pbr::OriginalName("AUTOMATION_ACTION_STATUS_UNLICENSED")] Unlicensed = 4,
  }

  /// <summary>
  /// None is 0, so an unset field reads as no certificate source.
  /// </summary>
  public enum CertificateSource {
    [pbr::OriginalName("CERTIFICATE_SOURCE_NONE")] None = 0,
    [pbr::OriginalName("CERTIFICATE_SOURCE_EXTERNAL")] External = 1,
    [pbr::OriginalName("CERTIFICATE_SOURCE_UPLOADED")] Uploaded = 2,
    [pbr::OriginalName("CERTIFICATE_SOURCE_GENERATED")] Generated = 3,
  }

  public enum ChannelActionStatus {
    [pbr::OriginalName("CHANNEL_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("CHANNEL_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("CHANNEL_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("CHANNEL_ACTION_STATUS_INVALID")] Invalid = 3,
    [pbr::OriginalName("CHANNEL_ACTION_STATUS_UNLICENSED")] Unlicensed = 4,
  }

  /// <summary>
  /// Unknown 0 is the absent-field value, which keeps it distinct from NeverReceived 1, an explicit
  /// report.
  /// </summary>
  public enum ChannelActivity {
    [pbr::OriginalName("CHANNEL_ACTIVITY_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("CHANNEL_ACTIVITY_NEVER_RECEIVED")] NeverReceived = 1,
    [pbr::OriginalName("CHANNEL_ACTIVITY_ACTIVE")] Active = 2,
    [pbr::OriginalName("CHANNEL_ACTIVITY_LOST")] Lost = 3,
  }

  /// <summary>
  /// Auto is 0, so an unset field selects Auto, and CommonPtp or Independent must be set
  /// explicitly.
  /// </summary>
  public enum ClockReference {
    [pbr::OriginalName("CLOCK_REFERENCE_AUTO")] Auto = 0,
    [pbr::OriginalName("CLOCK_REFERENCE_COMMON_PTP")] CommonPtp = 1,
    [pbr::OriginalName("CLOCK_REFERENCE_INDEPENDENT")] Independent = 2,
  }

  /// <summary>
  /// Unknown 0 lets an unset codec be told apart from a chosen one. G711U is 5 and G711A is 6 on
  /// the wire, so the two cannot be told apart by name text in binary messages.
  /// </summary>
  public enum Codec {
    [pbr::OriginalName("CODEC_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("CODEC_L16")] L16 = 1,
    [pbr::OriginalName("CODEC_L24")] L24 = 2,
    [pbr::OriginalName("CODEC_OPUS")] Opus = 3,
    [pbr::OriginalName("CODEC_CODEC2")] Codec2 = 4,
    [pbr::OriginalName("CODEC_G711U")] G711U = 5,
    [pbr::OriginalName("CODEC_G711A")] G711A = 6,
  }

  /// <summary>
  /// Most conditions come in opposite pairs on consecutive numbers, odd then even, for example
  /// StreamAlive 3 and StreamDead 4, or SipCallConnected 11 and SipCallDisconnected 12.
  /// KeywordDetected 15 has no partner.
  /// </summary>
  public enum ConditionType {
    [pbr::OriginalName("CONDITION_TYPE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("CONDITION_TYPE_CHANNEL_ROUTED")] ChannelRouted = 1,
    [pbr::OriginalName("CONDITION_TYPE_CHANNEL_UNROUTED")] ChannelUnrouted = 2,
    [pbr::OriginalName("CONDITION_TYPE_STREAM_ALIVE")] StreamAlive = 3,
    [pbr::OriginalName("CONDITION_TYPE_STREAM_DEAD")] StreamDead = 4,
    [pbr::OriginalName("CONDITION_TYPE_PANEL_KEY_PRESSED")] PanelKeyPressed = 5,
    [pbr::OriginalName("CONDITION_TYPE_PANEL_KEY_RELEASED")] PanelKeyReleased = 6,
    [pbr::OriginalName("CONDITION_TYPE_PARTYLINE_JOINED")] PartylineJoined = 7,
    [pbr::OriginalName("CONDITION_TYPE_PARTYLINE_LEFT")] PartylineLeft = 8,
    [pbr::OriginalName("CONDITION_TYPE_AUDIO_LEVEL_ABOVE")] AudioLevelAbove = 9,
    [pbr::OriginalName("CONDITION_TYPE_AUDIO_LEVEL_BELOW")] AudioLevelBelow = 10,
    [pbr::OriginalName("CONDITION_TYPE_SIP_CALL_CONNECTED")] SipCallConnected = 11,
    [pbr::OriginalName("CONDITION_TYPE_SIP_CALL_DISCONNECTED")] SipCallDisconnected = 12,
    [pbr::OriginalName("CONDITION_TYPE_RECORDING_STARTED")] RecordingStarted = 13,
    [pbr::OriginalName("CONDITION_TYPE_RECORDING_STOPPED")] RecordingStopped = 14,
    [pbr::OriginalName("CONDITION_TYPE_KEYWORD_DETECTED")] KeywordDetected = 15,
  }

  /// <summary>
  /// ActiveDirectory is 0, so an unset kind reads as ActiveDirectory rather than Ldap.
  /// </summary>
  public enum DirectoryKind {
    [pbr::OriginalName("DIRECTORY_KIND_ACTIVE_DIRECTORY")] ActiveDirectory = 0,
    [pbr::OriginalName("DIRECTORY_KIND_LDAP")] Ldap = 1,
  }

  /// <summary>
  /// Ldaps is 0, so a message that omits the transport selects Ldaps, and StartTls has to be sent
  /// explicitly.
  /// </summary>
  public enum DirectoryTransport {
    [pbr::OriginalName("DIRECTORY_TRANSPORT_LDAPS")] Ldaps = 0,
    [pbr::OriginalName("DIRECTORY_TRANSPORT_START_TLS")] StartTls = 1,
  }

  /// <summary>
  /// EncryptionNone is 0, so a sender must set the field explicitly to request EncryptionMlkem or
  /// EncryptionSrtAes. Member names keep the Encryption prefix, as in
  /// EncryptionMethod.EncryptionNone.
  /// </summary>
  public enum EncryptionMethod {
    [pbr::OriginalName("ENCRYPTION_NONE")] EncryptionNone = 0,
    [pbr::OriginalName("ENCRYPTION_MLKEM")] EncryptionMlkem = 1,
    [pbr::OriginalName("ENCRYPTION_SRT_AES")] EncryptionSrtAes = 2,
  }

  /// <summary>
  /// Numbers run 0 to 16 and then continue at 18, so no member has 17. A 17 received from a peer is
  /// held as an unnamed numeric value of this enum.
  /// </summary>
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
    [pbr::OriginalName("ENTITYTYPE_NMOS")] Nmos = 18,
    [pbr::OriginalName("ENTITYTYPE_DUPLEX_STREAM")] DuplexStream = 19,
    [pbr::OriginalName("ENTITYTYPE_EVENT")] Event = 20,
  }

  /// <summary>
  /// Numbers match the other action statuses only up to 3. Here 4 is Expired, whereas in
  /// ChannelActionStatus it means Unlicensed, and the licensing case is NotLicensed at 6, so values
  /// cannot be copied across by number.
  /// </summary>
  public enum EventActionStatus {
    [pbr::OriginalName("EVENT_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("EVENT_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("EVENT_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("EVENT_ACTION_STATUS_INVALID")] Invalid = 3,
    [pbr::OriginalName("EVENT_ACTION_STATUS_EXPIRED")] Expired = 4,
    [pbr::OriginalName("EVENT_ACTION_STATUS_UNKNOWN_EVENT")] UnknownEvent = 5,
    [pbr::OriginalName("EVENT_ACTION_STATUS_NOT_LICENSED")] NotLicensed = 6,
  }

  /// <summary>
  /// Unknown 0 marks an absent state. Ended 3 and Failed 4 are separate terminal values rather than
  /// one value with a reason.
  /// </summary>
  public enum EventState {
    [pbr::OriginalName("EVENT_STATE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("EVENT_STATE_SCHEDULED")] Scheduled = 1,
    [pbr::OriginalName("EVENT_STATE_LOADED")] Loaded = 2,
    [pbr::OriginalName("EVENT_STATE_ENDED")] Ended = 3,
    [pbr::OriginalName("EVENT_STATE_FAILED")] Failed = 4,
  }

  /// <summary>
  /// Off is 0, so a message that omits the mode selects Off. Permissive and Required have to be
  /// sent explicitly.
  /// </summary>
  public enum GrpcAuthMode {
    [pbr::OriginalName("GRPC_AUTH_MODE_OFF")] Off = 0,
    [pbr::OriginalName("GRPC_AUTH_MODE_PERMISSIVE")] Permissive = 1,
    [pbr::OriginalName("GRPC_AUTH_MODE_REQUIRED")] Required = 2,
  }

  /// <summary>
  /// Get is 0, so an unset method field reads as Get.
  /// </summary>
  public enum HttpMethod {
    [pbr::OriginalName("HTTP_METHOD_GET")] Get = 0,
    [pbr::OriginalName("HTTP_METHOD_POST")] Post = 1,
    [pbr::OriginalName("HTTP_METHOD_PUT")] Put = 2,
    [pbr::OriginalName("HTTP_METHOD_DELETE")] Delete = 3,
    [pbr::OriginalName("HTTP_METHOD_PATCH")] Patch = 4,
  }

  /// <summary>
  /// Alive is 0, so a message that omits the status reads as alive, and only an explicit 1 marks a
  /// stream as dead. Member names keep the full InboundAudioStreamActivity prefix.
  /// </summary>
  public enum InboundAudioStreamsActivityStatus {
    [pbr::OriginalName("INBOUND_AUDIO_STREAM_ACTIVITY_ALIVE")] InboundAudioStreamActivityAlive = 0,
    [pbr::OriginalName("INBOUND_AUDIO_STREAM_ACTIVITY_DEAD")] InboundAudioStreamActivityDead = 1,
  }

  /// <summary>
  /// Unicast is 0 and is the value an unset field decodes to. Member names keep the
  /// IntermeshDelivery prefix.
  /// </summary>
  public enum IntermeshDeliveryMethod {
    [pbr::OriginalName("INTERMESH_DELIVERY_UNICAST")] IntermeshDeliveryUnicast = 0,
    [pbr::OriginalName("INTERMESH_DELIVERY_MULTICAST")] IntermeshDeliveryMulticast = 1,
  }

  /// <summary>
  /// Unknown 0 is kept apart from Disabled 1 and Unavailable 4, so an absent state is not mistaken
  /// for a reported one.
  /// </summary>
  public enum IntermeshNodeState {
    [pbr::OriginalName("INTERMESH_NODE_STATE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("INTERMESH_NODE_STATE_DISABLED")] Disabled = 1,
    [pbr::OriginalName("INTERMESH_NODE_STATE_RUNNING")] Running = 2,
    [pbr::OriginalName("INTERMESH_NODE_STATE_FAILED")] Failed = 3,
    [pbr::OriginalName("INTERMESH_NODE_STATE_UNAVAILABLE")] Unavailable = 4,
  }

  /// <summary>
  /// Both is 3, which equals Transcript 1 OR Spotter 2 numerically. The enum has no Flags
  /// attribute, though, so it is compared as a single value.
  /// </summary>
  public enum KeywordDetectionMode {
    [pbr::OriginalName("KEYWORD_DETECTION_MODE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("KEYWORD_DETECTION_MODE_TRANSCRIPT")] Transcript = 1,
    [pbr::OriginalName("KEYWORD_DETECTION_MODE_SPOTTER")] Spotter = 2,
    [pbr::OriginalName("KEYWORD_DETECTION_MODE_BOTH")] Both = 3,
  }

  /// <summary>
  /// Has only Transcript and Spotter, with no Both member, so a value of this enum names exactly
  /// one of the two.
  /// </summary>
  public enum KeywordSource {
    [pbr::OriginalName("KEYWORD_SOURCE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("KEYWORD_SOURCE_TRANSCRIPT")] Transcript = 1,
    [pbr::OriginalName("KEYWORD_SOURCE_SPOTTER")] Spotter = 2,
  }

  /// <summary>
  /// Demo is 0, so an unset field reads as demo mode, not as licensed. Expired is a separate value
  /// at 2.
  /// </summary>
  public enum LicenseMode {
    [pbr::OriginalName("LICENSE_MODE_DEMO")] Demo = 0,
    [pbr::OriginalName("LICENSE_MODE_LICENSED")] Licensed = 1,
    [pbr::OriginalName("LICENSE_MODE_EXPIRED")] Expired = 2,
  }

  /// <summary>
  /// Unspecified 0 is the absent-field value. Sequential 3 and BothAtOnce 4 are distinct values,
  /// not combinations of ToDestination 1 and ToSource 2.
  /// </summary>
  public enum LinkTestDirections {
    [pbr::OriginalName("LINK_TEST_DIRECTIONS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LINK_TEST_DIRECTIONS_TO_DESTINATION")] ToDestination = 1,
    [pbr::OriginalName("LINK_TEST_DIRECTIONS_TO_SOURCE")] ToSource = 2,
    [pbr::OriginalName("LINK_TEST_DIRECTIONS_SEQUENTIAL")] Sequential = 3,
    [pbr::OriginalName("LINK_TEST_DIRECTIONS_BOTH_AT_ONCE")] BothAtOnce = 4,
  }

  /// <summary>
  /// Unspecified 0 means no outcome was set. Every failure kind has its own number, from Refused 2
  /// to Error 9, with Skipped added at 10.
  /// </summary>
  public enum LinkTestOutcome {
    [pbr::OriginalName("LINK_TEST_OUTCOME_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LINK_TEST_OUTCOME_CONNECTED")] Connected = 1,
    [pbr::OriginalName("LINK_TEST_OUTCOME_REFUSED")] Refused = 2,
    [pbr::OriginalName("LINK_TEST_OUTCOME_TIMED_OUT")] TimedOut = 3,
    [pbr::OriginalName("LINK_TEST_OUTCOME_HANDSHAKE_FAILED")] HandshakeFailed = 4,
    [pbr::OriginalName("LINK_TEST_OUTCOME_ONE_WAY")] OneWay = 5,
    [pbr::OriginalName("LINK_TEST_OUTCOME_BIND_FAILED")] BindFailed = 6,
    [pbr::OriginalName("LINK_TEST_OUTCOME_PEER_NOT_RESPONDING")] PeerNotResponding = 7,
    [pbr::OriginalName("LINK_TEST_OUTCOME_CANCELLED")] Cancelled = 8,
    [pbr::OriginalName("LINK_TEST_OUTCOME_ERROR")] Error = 9,
    [pbr::OriginalName("LINK_TEST_OUTCOME_SKIPPED")] Skipped = 10,
  }

  /// <summary>
  /// Member names keep the full LinkTestPhase prefix, so code writes
  /// LinkTestPhaseKind.LinkTestPhaseIdle, while the OriginalName values stay LINK_TEST_PHASE_*.
  /// CapacityBoth 4 is a value of its own, not a combination of 2 and 3.
  /// </summary>
  public enum LinkTestPhaseKind {
    [pbr::OriginalName("LINK_TEST_PHASE_UNSPECIFIED")] LinkTestPhaseUnspecified = 0,
    [pbr::OriginalName("LINK_TEST_PHASE_IDLE")] LinkTestPhaseIdle = 1,
    [pbr::OriginalName("LINK_TEST_PHASE_CAPACITY_TO_DESTINATION")] LinkTestPhaseCapacityToDestination = 2,
    [pbr::OriginalName("LINK_TEST_PHASE_CAPACITY_TO_SOURCE")] LinkTestPhaseCapacityToSource = 3,
    [pbr::OriginalName("LINK_TEST_PHASE_CAPACITY_BOTH")] LinkTestPhaseCapacityBoth = 4,
    [pbr::OriginalName("LINK_TEST_PHASE_SUSTAINED")] LinkTestPhaseSustained = 5,
  }
}

#endregion Designer generated code
