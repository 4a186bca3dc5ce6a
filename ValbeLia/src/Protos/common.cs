#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ValbeLia.Protos {
  /// <summary>
  /// The numbers are positions, not durations. For example, _1Ms is 3 and _20Ms is 6, so code that
  /// needs the interval must map each member to its own length rather than use the value. The
  /// identifiers begin with an underscore because a C# name can't start with a digit, and Custom=7
  /// carries no length of its own.
  /// </summary>
  public enum PacketTime {
    [pbr::OriginalName("PACKETTIME_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("PACKETTIME_125US")] _125Us = 1,
    [pbr::OriginalName("PACKETTIME_250US")] _250Us = 2,
    [pbr::OriginalName("PACKETTIME_1MS")] _1Ms = 3,
    [pbr::OriginalName("PACKETTIME_4MS")] _4Ms = 4,
    [pbr::OriginalName("PACKETTIME_10MS")] _10Ms = 5,
    [pbr::OriginalName("PACKETTIME_20MS")] _20Ms = 6,
    [pbr::OriginalName("PACKETTIME_CUSTOM")] Custom = 7,
  }

  /// <summary>
  /// Zero is Idle rather than an unknown marker, so a message whose field was never set reads as
  /// idle and can't be told apart from one that reported idle. Receiving=1, Staged=2 and
  /// Installing=3 come before the two end results, Failed=4 and Succeeded=5.
  /// </summary>
  public enum UpdateState {
    [pbr::OriginalName("UPDATE_STATE_IDLE")] Idle = 0,
    [pbr::OriginalName("UPDATE_STATE_RECEIVING")] Receiving = 1,
    [pbr::OriginalName("UPDATE_STATE_STAGED")] Staged = 2,
    [pbr::OriginalName("UPDATE_STATE_INSTALLING")] Installing = 3,
    [pbr::OriginalName("UPDATE_STATE_FAILED")] Failed = 4,
    [pbr::OriginalName("UPDATE_STATE_SUCCEEDED")] Succeeded = 5,
  }

  /// <summary>
  /// Unknown=0 is what an omitted field reads as. The four modes take 1–4 as single values, not
  /// flags, so one field holds exactly one mode.
  /// </summary>
  public enum UpdateRunMode {
    [pbr::OriginalName("UPDATE_RUN_MODE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("UPDATE_RUN_MODE_CONSOLE")] Console = 1,
    [pbr::OriginalName("UPDATE_RUN_MODE_SERVICE")] Service = 2,
    [pbr::OriginalName("UPDATE_RUN_MODE_LAUNCHER")] Launcher = 3,
    [pbr::OriginalName("UPDATE_RUN_MODE_CONTAINER")] Container = 4,
  }

  /// <summary>
  /// Unspecified=0 covers an unset field. The four kinds take 1–4 as single values, not flags, so a
  /// field tags a stream with one kind at a time.
  /// </summary>
  public enum StreamKind {
    [pbr::OriginalName("STREAM_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("STREAM_KIND_INBOUND")] Inbound = 1,
    [pbr::OriginalName("STREAM_KIND_OUTBOUND")] Outbound = 2,
    [pbr::OriginalName("STREAM_KIND_PACKET_FORWARDING")] PacketForwarding = 3,
    [pbr::OriginalName("STREAM_KIND_STREAM_ROUTING")] StreamRouting = 4,
  }

  #region Enums
  /// <summary>
  /// Pending=1, Attached=2, Missing=3 and Failed=4 sit above Unknown=0, which is also the value
  /// decoded when the sender left the field out.
  /// </summary>
  public enum ResourceAttachState {
    [pbr::OriginalName("RESOURCE_ATTACH_STATE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("RESOURCE_ATTACH_STATE_PENDING")] Pending = 1,
    [pbr::OriginalName("RESOURCE_ATTACH_STATE_ATTACHED")] Attached = 2,
    [pbr::OriginalName("RESOURCE_ATTACH_STATE_MISSING")] Missing = 3,
    [pbr::OriginalName("RESOURCE_ATTACH_STATE_FAILED")] Failed = 4,
  }

  /// <summary>
  /// None=0 means an omitted field decodes as no fault, so a fault must be sent explicitly as a
  /// value from 1 to 6. Only one fault fits in a field of this type at a time.
  /// </summary>
  public enum PtpFault {
    [pbr::OriginalName("PTP_FAULT_NONE")] None = 0,
    [pbr::OriginalName("PTP_FAULT_NO_TRAFFIC")] NoTraffic = 1,
    [pbr::OriginalName("PTP_FAULT_DOMAIN_MISMATCH")] DomainMismatch = 2,
    [pbr::OriginalName("PTP_FAULT_NO_DELAY_RESPONSE")] NoDelayResponse = 3,
    [pbr::OriginalName("PTP_FAULT_TX_FAILING")] TxFailing = 4,
    [pbr::OriginalName("PTP_FAULT_SOCKETS_DOWN")] SocketsDown = 5,
    [pbr::OriginalName("PTP_FAULT_WRONG_VERSION")] WrongVersion = 6,
  }

  /// <summary>
  /// Unknown=0 is the omitted-field value. Audio, Video and Data take 1–3 and exclude each other
  /// within one field.
  /// </summary>
  public enum PacketForwardingKind {
    [pbr::OriginalName("PACKET_FORWARDING_KIND_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("PACKET_FORWARDING_KIND_AUDIO")] Audio = 1,
    [pbr::OriginalName("PACKET_FORWARDING_KIND_VIDEO")] Video = 2,
    [pbr::OriginalName("PACKET_FORWARDING_KIND_DATA")] Data = 3,
  }

  /// <summary>
  /// None=0 is both the default and a listed choice, so a message can't distinguish an explicit
  /// None from an omitted field.
  /// </summary>
  public enum TcpRole {
    [pbr::OriginalName("TCP_ROLE_NONE")] None = 0,
    [pbr::OriginalName("TCP_ROLE_CONNECT")] Connect = 1,
    [pbr::OriginalName("TCP_ROLE_LISTEN")] Listen = 2,
  }

  /// <summary>
  /// The numbers rise Info=1, Warning=2, Error=3, Fatal=4. A threshold test such as severity &gt;=
  /// Warning therefore keeps Warning, Error and Fatal and drops Info and Unspecified=0.
  /// </summary>
  public enum LogSeverity {
    [pbr::OriginalName("LOG_SEVERITY_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LOG_SEVERITY_INFO")] Info = 1,
    [pbr::OriginalName("LOG_SEVERITY_WARNING")] Warning = 2,
    [pbr::OriginalName("LOG_SEVERITY_ERROR")] Error = 3,
    [pbr::OriginalName("LOG_SEVERITY_FATAL")] Fatal = 4,
  }

  /// <summary>
  /// Udp=1 and Tcp=2 match LinkTestProtocol, but Srt is 6 here and 3 there. Converting between the
  /// two by integer cast would therefore turn Srt into a different member.
  /// </summary>
  public enum TransportProtocol {
    [pbr::OriginalName("TRANSPORT_PROTOCOL_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("TRANSPORT_PROTOCOL_UDP")] Udp = 1,
    [pbr::OriginalName("TRANSPORT_PROTOCOL_TCP")] Tcp = 2,
    [pbr::OriginalName("TRANSPORT_PROTOCOL_TLS")] Tls = 3,
    [pbr::OriginalName("TRANSPORT_PROTOCOL_DTLS")] Dtls = 4,
    [pbr::OriginalName("TRANSPORT_PROTOCOL_TURN")] Turn = 5,
    [pbr::OriginalName("TRANSPORT_PROTOCOL_SRT")] Srt = 6,
  }

  /// <summary>
  /// NotRunning=1 and Error=2 sit below Ready=3. Listening=4, Connecting=5 and Connected=6 follow,
  /// so ordering by number puts Connected last.
  /// </summary>
  public enum RemoteConnectionStatus {
    [pbr::OriginalName("REMOTE_CONNECTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("REMOTE_CONNECTION_STATUS_NOT_RUNNING")] NotRunning = 1,
    [pbr::OriginalName("REMOTE_CONNECTION_STATUS_ERROR")] Error = 2,
    [pbr::OriginalName("REMOTE_CONNECTION_STATUS_READY")] Ready = 3,
    [pbr::OriginalName("REMOTE_CONNECTION_STATUS_LISTENING")] Listening = 4,
    [pbr::OriginalName("REMOTE_CONNECTION_STATUS_CONNECTING")] Connecting = 5,
    [pbr::OriginalName("REMOTE_CONNECTION_STATUS_CONNECTED")] Connected = 6,
  }

  /// <summary>
  /// Unknown=0 doubles as the value of an omitted field. The specific causes take 1–11 without
  /// gaps, so keeping existing numbers fixed means the next cause added takes 12.
  /// </summary>
  public enum RemoteConnectionError {
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_PORT_IN_USE")] PortInUse = 1,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_INTERFACE_NOT_FOUND")] InterfaceNotFound = 2,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_MULTICAST_JOIN_FAILED")] MulticastJoinFailed = 3,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_ADDRESS_UNRESOLVED")] AddressUnresolved = 4,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_CONNECT_FAILED")] ConnectFailed = 5,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_HANDSHAKE_FAILED")] HandshakeFailed = 6,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_SOCKET_ERROR")] SocketError = 7,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_LATENCY_SPREAD_EXCEEDS_BUFFER")] LatencySpreadExceedsBuffer = 8,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_SOURCE_CLOCK_UNKNOWN")] SourceClockUnknown = 9,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_HANDSHAKE_INCOMPLETE")] HandshakeIncomplete = 10,
    [pbr::OriginalName("REMOTE_CONNECTION_ERROR_RETURN_ROUTE_MISMATCH")] ReturnRouteMismatch = 11,
  }

  /// <summary>
  /// Srt is 3 here. See TransportProtocol for why the two types can't be cast into each other for
  /// that member.
  /// </summary>
  public enum LinkTestProtocol {
    [pbr::OriginalName("LINK_TEST_PROTOCOL_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LINK_TEST_PROTOCOL_UDP")] Udp = 1,
    [pbr::OriginalName("LINK_TEST_PROTOCOL_TCP")] Tcp = 2,
    [pbr::OriginalName("LINK_TEST_PROTOCOL_SRT")] Srt = 3,
  }

  /// <summary>
  /// Unspecified=0 is what an omitted role decodes to, and it is distinct from both Source=1 and
  /// Destination=2.
  /// </summary>
  public enum LinkTestRole {
    [pbr::OriginalName("LINK_TEST_ROLE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LINK_TEST_ROLE_SOURCE")] Source = 1,
    [pbr::OriginalName("LINK_TEST_ROLE_DESTINATION")] Destination = 2,
  }

  /// <summary>
  /// Each member is one exclusive choice. Unspecified=0 is the omitted-field value, separate from
  /// Mbps=1, ShareOfCapacity=2 and Audio=3.
  /// </summary>
  public enum LinkTestRateMode {
    [pbr::OriginalName("LINK_TEST_RATE_MODE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LINK_TEST_RATE_MODE_MBPS")] Mbps = 1,
    [pbr::OriginalName("LINK_TEST_RATE_MODE_SHARE_OF_CAPACITY")] ShareOfCapacity = 2,
    [pbr::OriginalName("LINK_TEST_RATE_MODE_AUDIO")] Audio = 3,
  }

  /// <summary>
  /// Unspecified=0 and None=1 are separate values. An omitted field reads as Unspecified, so a
  /// sender that means none must set None explicitly.
  /// </summary>
  public enum LinkTestUdpPath {
    [pbr::OriginalName("LINK_TEST_UDP_PATH_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LINK_TEST_UDP_PATH_NONE")] None = 1,
    [pbr::OriginalName("LINK_TEST_UDP_PATH_DIRECT")] Direct = 2,
    [pbr::OriginalName("LINK_TEST_UDP_PATH_REPLY_ONLY")] ReplyOnly = 3,
  }

  /// <summary>
  /// There is no unknown member: zero is Alive, so a field that was never set decodes as alive, and
  /// only Dead=1 has to be sent explicitly. The member names keep the full prefix that appears in
  /// their OriginalName.
  /// </summary>
  public enum OutboundAudioStreamsActivityStatus {
    [pbr::OriginalName("OUTBOUND_AUDIO_STREAM_ACTIVITY_ALIVE")] OutboundAudioStreamActivityAlive = 0,
    [pbr::OriginalName("OUTBOUND_AUDIO_STREAM_ACTIVITY_DEAD")] OutboundAudioStreamActivityDead = 1,
  }

  /// <summary>
  /// Default=0 is the omitted-field value, separate from the explicit choices OnRequest=1, Always=2
  /// and Never=3.
  /// </summary>
  public enum SrtFecArq {
    [pbr::OriginalName("SRT_FEC_ARQ_DEFAULT")] Default = 0,
    [pbr::OriginalName("SRT_FEC_ARQ_ON_REQUEST")] OnRequest = 1,
    [pbr::OriginalName("SRT_FEC_ARQ_ALWAYS")] Always = 2,
    [pbr::OriginalName("SRT_FEC_ARQ_NEVER")] Never = 3,
  }

  /// <summary>
  /// Default=0 is what an omitted layout decodes to, distinct from the explicit Even=1 and
  /// Staircase=2.
  /// </summary>
  public enum SrtFecLayout {
    [pbr::OriginalName("SRT_FEC_LAYOUT_DEFAULT")] Default = 0,
    [pbr::OriginalName("SRT_FEC_LAYOUT_EVEN")] Even = 1,
    [pbr::OriginalName("SRT_FEC_LAYOUT_STAIRCASE")] Staircase = 2,
  }

  /// <summary>
  /// Unknown=0 covers an unset source. Cgroup=1 and Host=2 are the only named sources.
  /// </summary>
  public enum LoadSource {
    [pbr::OriginalName("LOAD_SOURCE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("LOAD_SOURCE_CGROUP")] Cgroup = 1,
    [pbr::OriginalName("LOAD_SOURCE_HOST")] Host = 2,
  }

  /// <summary>
  /// Unknown=0 is the omitted-field value. The four shapes take 1–4 and exclude each other.
  /// </summary>
  public enum ToneShape {
    [pbr::OriginalName("TONE_SHAPE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("TONE_SHAPE_SINE_WAVE")] SineWave = 1,
    [pbr::OriginalName("TONE_SHAPE_SQUARE_WAVE")] SquareWave = 2,
    [pbr::OriginalName("TONE_SHAPE_TRIANGLE")] Triangle = 3,
    [pbr::OriginalName("TONE_SHAPE_SAWTOOTH")] Sawtooth = 4,
  }

  /// <summary>
  /// Off=1 is distinct from Unknown=0, so an omitted state does not read as off.
  /// </summary>
  public enum PartyLineTranscriptionState {
    [pbr::OriginalName("PARTY_LINE_TRANSCRIPTION_STATE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("PARTY_LINE_TRANSCRIPTION_STATE_OFF")] Off = 1,
    [pbr::OriginalName("PARTY_LINE_TRANSCRIPTION_STATE_READY")] Ready = 2,
    [pbr::OriginalName("PARTY_LINE_TRANSCRIPTION_STATE_TRANSCRIBING")] Transcribing = 3,
    [pbr::OriginalName("PARTY_LINE_TRANSCRIPTION_STATE_ERROR")] Error = 4,
  }

  /// <summary>
  /// The numbers follow the listed order up to Unregistering=5. ActiveNoRegistrar=6 sits after it,
  /// so ordering by number places it last.
  /// </summary>
  public enum SipRegistrationStatus {
    [pbr::OriginalName("SIP_REGISTRATION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("SIP_REGISTRATION_STATUS_NOT_REGISTERED")] NotRegistered = 1,
    [pbr::OriginalName("SIP_REGISTRATION_STATUS_REGISTERING")] Registering = 2,
    [pbr::OriginalName("SIP_REGISTRATION_STATUS_REGISTERED")] Registered = 3,
    [pbr::OriginalName("SIP_REGISTRATION_STATUS_REGISTRATION_FAILED")] RegistrationFailed = 4,
    [pbr::OriginalName("SIP_REGISTRATION_STATUS_UNREGISTERING")] Unregistering = 5,
    [pbr::OriginalName("SIP_REGISTRATION_STATUS_ACTIVE_NO_REGISTRAR")] ActiveNoRegistrar = 6,
  }

  /// <summary>
  /// The twelve values run from 0 to 11 without gaps. Each event field holds one category, with
  /// Unspecified=0 for an omitted one.
  /// </summary>
  public enum SystemEventCategory {
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_SYSTEM")] System = 1,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_PTP")] Ptp = 2,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_STREAMS")] Streams = 3,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_SIP")] Sip = 4,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_HOST")] Host = 5,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_AUTOMATION")] Automation = 6,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_LICENSE")] License = 7,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_BROWSER")] Browser = 8,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_CONFIGURATION")] Configuration = 9,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_INTERMESH")] Intermesh = 10,
    [pbr::OriginalName("SYSTEM_EVENT_CATEGORY_AUTOSCALE")] Autoscale = 11,
  }

  /// <summary>
  /// SnapshotComplete=5 shares one field with Event=1, Raised=2, Cleared=3 and Active=4, so a
  /// single value can't mark both a state and the end of a snapshot.
  /// </summary>
  public enum SystemEventKind {
    [pbr::OriginalName("SYSTEM_EVENT_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SYSTEM_EVENT_KIND_EVENT")] Event = 1,
    [pbr::OriginalName("SYSTEM_EVENT_KIND_RAISED")] Raised = 2,
    [pbr::OriginalName("SYSTEM_EVENT_KIND_CLEARED")] Cleared = 3,
    [pbr::OriginalName("SYSTEM_EVENT_KIND_ACTIVE")] Active = 4,
    [pbr::OriginalName("SYSTEM_EVENT_KIND_SNAPSHOT_COMPLETE")] SnapshotComplete = 5,
  }

  /// <summary>
  /// Alarm=3 is the highest value. The numbers match LogSeverity only up to 3, the names differ at
  /// that point, and nothing here corresponds to LogSeverity.Fatal=4.
  /// </summary>
  public enum SystemEventSeverity {
    [pbr::OriginalName("SYSTEM_EVENT_SEVERITY_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SYSTEM_EVENT_SEVERITY_INFO")] Info = 1,
    [pbr::OriginalName("SYSTEM_EVENT_SEVERITY_WARNING")] Warning = 2,
    [pbr::OriginalName("SYSTEM_EVENT_SEVERITY_ALARM")] Alarm = 3,
  }

  /// <summary>
  /// Values 0–4 have the same names and numbers as SystemActionStatus.
  /// </summary>
  public enum OutputDeviceActionStatus {
    [pbr::OriginalName("OUTPUT_DEVICE_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("OUTPUT_DEVICE_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("OUTPUT_DEVICE_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("OUTPUT_DEVICE_ACTION_STATUS_INVALID")] Invalid = 3,
    [pbr::OriginalName("OUTPUT_DEVICE_ACTION_STATUS_UNLICENSED")] Unlicensed = 4,
  }

  /// <summary>
  /// PortInUse=5 exists only here. Casting a SystemActionStatus of 5 into OutputDeviceActionStatus
  /// yields a value with no named member.
  /// </summary>
  public enum SystemActionStatus {
    [pbr::OriginalName("SYSTEM_ACTION_STATUS_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("SYSTEM_ACTION_STATUS_SUCCESS")] Success = 1,
    [pbr::OriginalName("SYSTEM_ACTION_STATUS_FAIL")] Fail = 2,
    [pbr::OriginalName("SYSTEM_ACTION_STATUS_INVALID")] Invalid = 3,
    [pbr::OriginalName("SYSTEM_ACTION_STATUS_UNLICENSED")] Unlicensed = 4,
    [pbr::OriginalName("SYSTEM_ACTION_STATUS_PORT_IN_USE")] PortInUse = 5,
  }

  /// <summary>
  /// Unknown=0 is the omitted-field value. The four model kinds take 1–4.
  /// </summary>
  public enum SpeechModelKind {
    [pbr::OriginalName("SPEECH_MODEL_KIND_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("SPEECH_MODEL_KIND_TRANSCRIPTION")] Transcription = 1,
    [pbr::OriginalName("SPEECH_MODEL_KIND_KEYWORD_SPOTTING")] KeywordSpotting = 2,
    [pbr::OriginalName("SPEECH_MODEL_KIND_VAD")] Vad = 3,
    [pbr::OriginalName("SPEECH_MODEL_KIND_PUNCTUATION")] Punctuation = 4,
  }

  /// <summary>
  /// Unknown=0 covers an unset engine. The three named engines take 1–3.
  /// </summary>
  public enum SpeechEngine {
    [pbr::OriginalName("SPEECH_ENGINE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("SPEECH_ENGINE_SHERPA_ONNX")] SherpaOnnx = 1,
    [pbr::OriginalName("SPEECH_ENGINE_WHISPER")] Whisper = 2,
    [pbr::OriginalName("SPEECH_ENGINE_KEYWORDS_ONLY")] KeywordsOnly = 3,
  }

  /// <summary>
  /// Stopped=1 is separate from Unknown=0, so an omitted state doesn't read as stopped. Error=6 is
  /// numbered last.
  /// </summary>
  public enum TranscriberState {
    [pbr::OriginalName("TRANSCRIBER_STATE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("TRANSCRIBER_STATE_STOPPED")] Stopped = 1,
    [pbr::OriginalName("TRANSCRIBER_STATE_LOADING")] Loading = 2,
    [pbr::OriginalName("TRANSCRIBER_STATE_LISTENING")] Listening = 3,
    [pbr::OriginalName("TRANSCRIBER_STATE_TRANSCRIBING")] Transcribing = 4,
    [pbr::OriginalName("TRANSCRIBER_STATE_WAITING")] Waiting = 5,
    [pbr::OriginalName("TRANSCRIBER_STATE_ERROR")] Error = 6,
  }

  /// <summary>
  /// Ready=1 sits below Transferring=2, Failed=3 and Incompatible=4, so the numbers don't order
  /// states from worse to better.
  /// </summary>
  public enum SpeechModelState {
    [pbr::OriginalName("SPEECH_MODEL_STATE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("SPEECH_MODEL_STATE_READY")] Ready = 1,
    [pbr::OriginalName("SPEECH_MODEL_STATE_TRANSFERRING")] Transferring = 2,
    [pbr::OriginalName("SPEECH_MODEL_STATE_FAILED")] Failed = 3,
    [pbr::OriginalName("SPEECH_MODEL_STATE_INCOMPATIBLE")] Incompatible = 4,
  }

  /// <summary>
  /// The working phases run 1–4 in listed order, followed by the end results Done=5, Failed=6 and
  /// Cancelled=7. Any value of 5 or more is therefore one of those three end results.
  /// </summary>
  public enum SpeechModelTransferPhase {
    [pbr::OriginalName("SPEECH_MODEL_TRANSFER_PHASE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("SPEECH_MODEL_TRANSFER_PHASE_CHECKING")] Checking = 1,
    [pbr::OriginalName("SPEECH_MODEL_TRANSFER_PHASE_TRANSFERRING")] Transferring = 2,
    [pbr::OriginalName("SPEECH_MODEL_TRANSFER_PHASE_VERIFYING")] Verifying = 3,
    [pbr::OriginalName("SPEECH_MODEL_TRANSFER_PHASE_LOADING_TEST")] LoadingTest = 4,
    [pbr::OriginalName("SPEECH_MODEL_TRANSFER_PHASE_DONE")] Done = 5,
    [pbr::OriginalName("SPEECH_MODEL_TRANSFER_PHASE_FAILED")] Failed = 6,
    [pbr::OriginalName("SPEECH_MODEL_TRANSFER_PHASE_CANCELLED")] Cancelled = 7,
  }

  /// <summary>
  /// Keep is zero, so an omitted field means keep. Remove=1 must be sent explicitly.
  /// </summary>
  public enum SpeechModelsOnRestore {
    [pbr::OriginalName("SPEECH_MODELS_ON_RESTORE_KEEP")] Keep = 0,
    [pbr::OriginalName("SPEECH_MODELS_ON_RESTORE_REMOVE")] Remove = 1,
  }

  /// <summary>
  /// Srt=3 here belongs to a separate type from TransportProtocol.Srt=6 and LinkTestProtocol.Srt=3,
  /// so only names, not numbers, connect them.
  /// </summary>
  public enum TranscriptFileFormat {
    [pbr::OriginalName("TRANSCRIPT_FILE_FORMAT_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("TRANSCRIPT_FILE_FORMAT_TEXT")] Text = 1,
    [pbr::OriginalName("TRANSCRIPT_FILE_FORMAT_JSONL")] Jsonl = 2,
    [pbr::OriginalName("TRANSCRIPT_FILE_FORMAT_SRT")] Srt = 3,
    [pbr::OriginalName("TRANSCRIPT_FILE_FORMAT_WEBVTT")] Webvtt = 4,
  }

  /// <summary>
  /// Unknown=0 is the omitted-field value. Create=1, Update=2 and Destroy=3 exclude each other
  /// within one field.
  /// </summary>
  public enum TypeOfChange {
    [pbr::OriginalName("TYPEOFCHANGE_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("TYPEOFCHANGE_CREATE")] Create = 1,
    [pbr::OriginalName("TYPEOFCHANGE_UPDATE")] Update = 2,
    [pbr::OriginalName("TYPEOFCHANGE_DESTROY")] Destroy = 3,
  }

  /// <summary>
  /// The numbers rise from View=1 to Administer=4, but Peer=5 and Public=6 come after it. A numeric
  /// comparison such as permission &gt;= Configure therefore also accepts Peer and Public.
  /// </summary>
  public enum Permission {
    [pbr::OriginalName("PERMISSION_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("PERMISSION_VIEW")] View = 1,
    [pbr::OriginalName("PERMISSION_OPERATE")] Operate = 2,
    [pbr::OriginalName("PERMISSION_CONFIGURE")] Configure = 3,
    [pbr::OriginalName("PERMISSION_ADMINISTER")] Administer = 4,
    [pbr::OriginalName("PERMISSION_PEER")] Peer = 5,
    [pbr::OriginalName("PERMISSION_PUBLIC")] Public = 6,
  }

  /// <summary>
  /// The three streaming shapes take 1–3. No member names a non-streaming call, which leaves
  /// Unspecified=0 as the only value not tied to streaming.
  /// </summary>
  public enum RpcStreamType {
    [pbr::OriginalName("RPC_STREAM_TYPE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("RPC_STREAM_TYPE_CLIENT_STREAMING")] ClientStreaming = 1,
    [pbr::OriginalName("RPC_STREAM_TYPE_SERVER_STREAMING")] ServerStreaming = 2,
    [pbr::OriginalName("RPC_STREAM_TYPE_BIDI_STREAMING")] BidiStreaming = 3,
  }
  #endregion

}

#endregion Designer generated code
